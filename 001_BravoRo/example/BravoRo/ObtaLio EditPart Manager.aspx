<%@ Page Language="C#" EnableViewState="false" %>
<%@ Register TagPrefix="BravoRo" Namespace="BravoRo.EditPart" Assembly="BravoRo.EditPart" %>
<%-- The page SharePoint would serve for the Manager web part: its Del links come back here with ?DelURI=. --%>
<!DOCTYPE html>
<html>
<head>
	<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
	<title>ObtaLio EditPart Manager</title>
</head>
<body>
	<form id="aspnetForm" name="aspnetForm" method="post">
		<BravoRo:Manager ID="Manager" Title="ObtaLio EditPart Manager" runat="server" />
	</form>
</body>
</html>
