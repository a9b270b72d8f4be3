<%@ Control Language="C#" AutoEventWireup="false" %>
<h2>Features</h2>
<ul>
	<li>New forms from a template's default XML; existing XML documents opened for editing, or several merged into one.</li>
	<li>Views rendered with the template's XSLT, including view switching, sections, optional sections and repeating tables.</li>
	<li>Rules, calculated fields, schema validation and error conditions.</li>
	<li>Data connections: XML files, web services, databases and SharePoint lists, queried and submitted.</li>
	<li>File attachments and pictures, printable versions and exports.</li>
</ul>
