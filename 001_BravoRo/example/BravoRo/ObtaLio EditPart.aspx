<%@ Page Language="C#" EnableViewState="false" %>
<%@ Register TagPrefix="BravoRo" Namespace="BravoRo.EditPart" Assembly="BravoRo.EditPart" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- The page SharePoint would serve for the EditPane web part (EditMenu opens it): a web part page whose form
     SharePoint names in MSOWebPartPageFormName, with its form digest; EditPane's buttons submit it back to this URL. --%>
<!DOCTYPE html>
<html>
<head>
	<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
	<title>ObtaLio EditPart</title>
	<script type="text/javascript">var MSOWebPartPageFormName = 'aspnetForm';</script>
</head>
<body>
	<form id="aspnetForm" name="aspnetForm" method="post">
		<SharePoint:FormDigest runat="server" />
		<BravoRo:EditPane ID="EditPane" Title="ObtaLio EditPart" runat="server" />
	</form>
</body>
</html>
