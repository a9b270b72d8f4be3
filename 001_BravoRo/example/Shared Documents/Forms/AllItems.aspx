<%@ Page Language="C#" EnableViewState="false" %>
<%@ Import Namespace="System.IO" %>
<%@ Register TagPrefix="BravoRo" Namespace="BravoRo.EditPart" Assembly="BravoRo.EditPart" %>
<%-- The library's view page SharePoint would serve with the EditMenu web part on it, and the host's part of an item
     menu: each item is an itemTable holding the item's link; its menu asks Custom_AddDocLibMenuItems for entries. --%>
<!DOCTYPE html>
<html>
<head>
	<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
	<title>Shared Documents</title>
	<script type="text/javascript">
	var MSOWebPartPageFormName = 'aspnetForm'; // EditPane's "Save and Close" refreshes this list through it
	var itemTable;
	function CAMOpt(m, text, action) {
		var a = document.createElement('a');
		a.href = '#'; a.textContent = text;
		a.onclick = function () { eval(action); return false; };
		m.appendChild(a);
	}
	function CAMSep(m) { m.appendChild(document.createTextNode(' ')); }
	function OpenMenu(table) {
		itemTable = table;
		var m = table.querySelector('.menu');
		m.innerHTML = '';
		Custom_AddDocLibMenuItems(m, null);
	}
	</script>
</head>
<body>
	<form id="aspnetForm" method="post">
		<h3>Shared Documents</h3>
		<% foreach (string f in Directory.GetFiles(Server.MapPath(".."), "*.xml")) { %>
		<table class="item"><tr><td><a href="<%= Request.Url.GetLeftPart(UriPartial.Authority) + "/Shared Documents/" + Path.GetFileName(f) %>"><%= Path.GetFileName(f) %></a></td>
			<td><a href="#" onclick="OpenMenu(this.closest('table')); return false;">&#9662;</a> <span class="menu"></span></td></tr></table>
		<% } %>
		<BravoRo:EditMenu ID="EditMenu" runat="server" />
	</form>
</body>
</html>
