<%@ Page Language="C#" Inherits="BravoRo.ServiceWebClient.Manager" AutoEventWireup="false" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head>
	<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
	<title>ObtaLio Service Manager</title>
</head>
<body>
	<h2>Registered XSN files</h2>
	<ul>
	<% foreach (string uri in BravoRo.ServiceClient.JetProxyHelper.getInstance().list()) { %>
		<li><%= HttpUtility.HtmlEncode(uri) %> <a href="Manager.aspx?DelURI=<%= HttpUtility.UrlEncode(uri) %>">Del</a></li>
	<% } %>
	</ul>

	<form id="ManagerForm" method="post" enctype="multipart/form-data" action="Manager.aspx" runat="server">
		<input type="hidden" id="Action" runat="server" />

		<h2>Add an XSN file</h2>
		URI: <input type="text" id="XSNURIInput" size="40" runat="server" /><br />
		XSN: <input type="file" id="XSNFile" runat="server" /><br />
		<input type="submit" value="Add" onclick="document.getElementById('Action').value = 'Add';" />

		<h2>Licence</h2>
		Licence key: <input type="text" name="LicenseKeyInput" size="40" />
		<input type="submit" value="Apply" onclick="document.getElementById('Action').value = 'License';" />
	</form>

	<p><a href="Index.aspx">Back to the web client</a></p>
</body>
</html>
