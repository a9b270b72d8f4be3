<%@ Page Language="C#" Inherits="BravoRo.ServiceWebClient.Index" AutoEventWireup="false" EnableViewState="false" %>
<!DOCTYPE html>
<html>
<head>
	<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
	<title>ObtaLio Service .NET Web Client</title>
	<script type="text/javascript" src="js/obtalio.js"></script>
</head>
<body>
	<table width="100%" cellpadding="8">
		<tr>
			<td valign="top" width="200">
				<b>Service</b><br />
				<a href="Index.aspx?content=service_overview">Overview</a><br />
				<a href="Index.aspx?content=service_features">Features</a><br />
				<a href="Index.aspx?content=service_coreapi">Core API</a><br />
				<a href="Index.aspx?content=service_clientapi">Client API</a><br />
				<a href="Index.aspx?content=service_files">Files</a><br />
				<a href="Index.aspx?content=service_sys">System</a><br />
				<br />
				<b>Example</b><br />
				<a href="Index.aspx?content=example_config">1. Configuration</a><br />
				<a href="Index.aspx?content=example_register">2. Register an XSN</a><br />
				<a href="Index.aspx?content=example_edit&amp;xdoc_param_xsn_uri=onlyone.xsn">3. Edit a form</a><br />
				<a href="Index.aspx?content=example_save">4. Save a form</a><br />
				<br />
				<a href="Manager.aspx">Manager</a><br />
				<a href="Index.aspx?content=contact">Contact</a>
			</td>
			<td valign="top">
				<form id="IndexForm" method="post" enctype="multipart/form-data" runat="server">
					<asp:PlaceHolder id="ContentPlaceHolder" runat="server"></asp:PlaceHolder>
				</form>
			</td>
		</tr>
	</table>
	<script type="text/javascript">
		ObtaLio_WebContext = '';
		if (typeof ObtaLio_Init == 'function') window.onload = ObtaLio_Init;
	</script>
</body>
</html>
