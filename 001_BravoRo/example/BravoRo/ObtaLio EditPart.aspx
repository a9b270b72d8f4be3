<%@ Page Language="C#" EnableViewState="false" %>
<%@ Register TagPrefix="BravoRo" Namespace="BravoRo.EditPart" Assembly="BravoRo.EditPart" %>
<%-- The page SharePoint would serve for the EditPane web part (EditMenu opens it): a web part page whose form
     SharePoint names in MSOWebPartPageFormName; EditPane's buttons submit it back to this URL. --%>
<!DOCTYPE html>
<html>
<head>
	<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
	<title>ObtaLio EditPart</title>
	<script type="text/javascript">var MSOWebPartPageFormName = 'aspnetForm';</script>
</head>
<body>
	<form id="aspnetForm" name="aspnetForm" method="post">
		<BravoRo:EditPane ID="EditPane" Title="ObtaLio EditPart" runat="server" />
	</form>
</body>
</html>
