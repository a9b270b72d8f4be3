<%@ Control Language="C#" AutoEventWireup="false" %>
<h2>Client API</h2>
<p><code>BravoRo.ServiceClient.JetProxyHelper</code> (BravoRo.ServiceClient.dll) wraps the service for a web page:</p>
<ul>
	<li><code>getInstance()</code>: the single helper; <code>ServiceAction</code>: the page that receives post-backs (xdoc.aspx).</li>
	<li><code>license</code>, <code>register</code>, <code>list</code>, <code>remove</code>, <code>containsXSN</code>.</li>
	<li><code>buildFormByTemplate</code>, <code>buildFormByXML</code>, <code>reloadForm</code>, <code>updateForm</code>: each returns a
	<code>Form</code> with <code>Error</code>, <code>Message</code>, <code>Valid</code>, <code>Xhtml</code> and <code>Xml</code>.</li>
</ul>
