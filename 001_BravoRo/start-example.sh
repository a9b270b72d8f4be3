#!/bin/bash
# Starts the SharePoint web parts' example on http://127.0.0.1:8091/ (fastcgi-mono-server4 on 127.0.0.1:9001 behind
# nginx): builds 001 into example/bin, puts the template (tests/BravoRo.Tests/Data/basic, packed with gcab) into the
# library "Shared Documents" and a form of it beside; serves stubs/SharePointWebServices at /_vti_bin.
# "start-example.sh stop" stops both.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/bravoro-editpart        # the same folder as in nginx-example.conf
lib="$here/example/Shared Documents"
url=http://127.0.0.1:8091

if [ "$1" = stop ]; then
	[ -f "$run/nginx.pid" ] && nginx -p "$here/" -c nginx-example.conf -e "$run/nginx-error.log" -s stop || true
	[ -f "$run/fastcgi.pid" ] && kill "$(cat "$run/fastcgi.pid")" 2>/dev/null || true
	rm -f "$run/fastcgi.pid"
	echo "stopped"
	exit 0
fi

dotnet build "$here/BravoRo.EditPart.csproj"

data="$here/../tests/BravoRo.Tests/Data/basic"
(cd "$data" && gcab -c -n "$lib/Forms/template.xsn" *)
[ -f "$lib/Sample.xml" ] || sed "s|href=\"basic.xsn\"|href=\"$url/Shared Documents/Forms/template.xsn\"|" "$data/template.xml" >"$lib/Sample.xml"

mkdir -p "$run"
export PATH="$here/../stubs:$PATH"    # extrac32.exe, the CAB extractor the service starts
# the site and, at /_vti_bin, the stand-in for SharePoint's Lists and People services
nohup fastcgi-mono-server4 /applications=/:"$here/example",/_vti_bin:"$here/../stubs/SharePointWebServices" /socket=tcp:127.0.0.1:9001 >"$run/fastcgi.log" 2>&1 &
echo $! >"$run/fastcgi.pid"
nginx -p "$here/" -c nginx-example.conf -e "$run/nginx-error.log"

for i in $(seq 60); do
	code=$(curl -s -o /dev/null -w '%{http_code}' "$url/BravoRo/ObtaLio%20EditPart.aspx" || true)
	if [ "$code" != 000 ] && [ "$code" != 502 ]; then
		echo "library: $url/Shared%20Documents/Forms/AllItems.aspx (HTTP $code)"
		echo "manager: $url/BravoRo/ObtaLio%20EditPart%20Manager.aspx"; exit 0
	fi
	sleep 1
done
echo "no answer from $url; see $run/fastcgi.log and $run/nginx-error.log" >&2
exit 1
