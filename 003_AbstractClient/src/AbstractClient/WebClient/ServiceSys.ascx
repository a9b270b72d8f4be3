<%@ Control Language="C#" AutoEventWireup="false" %>
<h2>System</h2>
<ul>
	<li>.NET Framework 4.8 with ASP.NET, or Mono 6.8 with an ASP.NET host (here mono-fastcgi-server4 behind nginx).</li>
	<li>Session state in process: forms keep data between post-backs in the session.</li>
	<li>A CAB extractor to unpack XSN files (extrac32 on Windows; cabextract on Linux).</li>
	<li>A browser with JavaScript.</li>
</ul>
