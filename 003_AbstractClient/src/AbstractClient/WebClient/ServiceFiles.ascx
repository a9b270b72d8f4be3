<%@ Control Language="C#" AutoEventWireup="false" %>
<h2>Files</h2>
<ul>
	<li><code>bin/BravoRo.Service.dll</code>: the service.</li>
	<li><code>bin/BravoRo.ServiceClient.dll</code>, <code>bin/BravoRo.ServiceWebClient.dll</code>: the client helper and this web client.</li>
	<li><code>js/obtalio.js</code>: the browser side of the forms.</li>
	<li><code>xdoc.aspx</code>: receives the forms' post-backs.</li>
	<li><code>Manager.aspx</code>: lists, adds and removes registered XSN files.</li>
	<li><code>Web.config</code>: the settings.</li>
</ul>
