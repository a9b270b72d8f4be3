#!/bin/bash
# Starts the web client on http://127.0.0.1:8090/ (fastcgi-mono-server4 on 127.0.0.1:9000 behind nginx).
# "start-webclient.sh stop" stops both.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
webroot="$here/src/AbstractClient/WebClient"
run=/tmp/bravoro-webclient        # the same folder as in nginx-webclient.conf
url=http://127.0.0.1:8090/Index.aspx

if [ "$1" = stop ]; then
	[ -f "$run/nginx.pid" ] && nginx -p "$here/" -c nginx-webclient.conf -e "$run/nginx-error.log" -s stop || true
	[ -f "$run/fastcgi.pid" ] && kill "$(cat "$run/fastcgi.pid")" 2>/dev/null || true
	rm -f "$run/fastcgi.pid"
	echo "stopped"
	exit 0
fi

dotnet build "$here/BravoRo.ServiceWebClient.csproj"

mkdir -p "$run"
export PATH="$here/../stubs:$PATH"    # extrac32.exe, the CAB extractor the service starts
nohup fastcgi-mono-server4 /applications=/:"$webroot" /socket=tcp:127.0.0.1:9000 >"$run/fastcgi.log" 2>&1 &
echo $! >"$run/fastcgi.pid"
nginx -p "$here/" -c nginx-webclient.conf -e "$run/nginx-error.log"

for i in $(seq 60); do
	code=$(curl -s -o /dev/null -w '%{http_code}' "$url" || true)
	if [ "$code" != 000 ] && [ "$code" != 502 ]; then
		echo "web client: $url (HTTP $code)"; exit 0
	fi
	sleep 1
done
echo "no answer from $url; see $run/fastcgi.log and $run/nginx-error.log" >&2
exit 1
