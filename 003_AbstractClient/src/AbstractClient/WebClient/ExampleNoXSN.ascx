<%@ Control Language="C#" AutoEventWireup="false" %>
<p>The XSN file is not registered. Register it first:
<a href="Index.aspx?content=example_register">Register an XSN</a>.</p>
