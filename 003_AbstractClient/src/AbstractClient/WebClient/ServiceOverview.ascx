<%@ Control Language="C#" AutoEventWireup="false" %>
<h2>ObtaLio Service</h2>
<p>ObtaLio Service shows InfoPath form templates (XSN files) as HTML forms in a web browser.</p>
<p>A template is registered once under a URI. The service then builds a form from the template's
default XML or from existing XML, renders the form's view as HTML, and keeps the form up to date as the
browser posts changes back. When the form is saved, the XML document is rebuilt from the posted fields.</p>
