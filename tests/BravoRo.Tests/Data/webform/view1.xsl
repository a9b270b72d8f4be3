<?xml version="1.0" encoding="UTF-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:my="http://schemas.microsoft.com/office/infopath/2003/myXSD/2010-01-01T00:00:00" xmlns:xd="http://schemas.microsoft.com/office/infopath/2003" xmlns:msxsl="urn:schemas-microsoft-com:xslt" xmlns:xdExtension="http://schemas.microsoft.com/office/infopath/2003/xslt/extension" xmlns:xdXDocument="http://schemas.microsoft.com/office/infopath/2003/xslt/xDocument" xmlns:xdSolution="http://schemas.microsoft.com/office/infopath/2003/xslt/solution" xmlns:xdFormatting="http://schemas.microsoft.com/office/infopath/2003/xslt/formatting" xmlns:xdImage="http://schemas.microsoft.com/office/infopath/2003/xslt/xImage" xmlns:xdUtil="http://schemas.microsoft.com/office/infopath/2003/xslt/Util" xmlns:xdMath="http://schemas.microsoft.com/office/infopath/2003/xslt/Math" xmlns:xdDate="http://schemas.microsoft.com/office/infopath/2003/xslt/Date">
	<xsl:output method="html" indent="no"/>
	<xsl:template match="my:myFields">
		<html>
			<head>
				<style controlStyle="controlStyle">BODY{margin-left:21px;}</style>
			</head>
			<body>
				<div>Name: <span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL1" xd:xctname="PlainText" tabIndex="0" xd:binding="my:name" style="WIDTH: 130px"><xsl:value-of select="my:name"/></span></div>
				<div>Greeting: <span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL2" xd:xctname="PlainText" tabIndex="0" xd:binding="my:greeting" style="WIDTH: 130px"><xsl:value-of select="my:greeting"/></span></div>
				<div>Status: <span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL3" xd:xctname="PlainText" tabIndex="0" xd:binding="my:status" style="WIDTH: 130px"><xsl:value-of select="my:status"/></span></div>
				<div><input class="langFont" title="" type="button" value="Mark" xd:CtrlId="CTRL5" xd:xctname="Button" tabIndex="0"/></div>
				<table class="xdRepeatingTable" style="WIDTH: 300px; BORDER-COLLAPSE: collapse" border="1" xd:CtrlId="CTRL6" xd:widgetIndex="0">
					<tbody class="xdTableHeader"><tr><td>Description</td></tr></tbody>
					<tbody xd:xctname="RepeatingTable">
						<xsl:for-each select="my:items/my:item">
							<tr>
								<td><span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL7" xd:xctname="PlainText" tabIndex="0" xd:binding="my:desc" style="WIDTH: 100%"><xsl:value-of select="my:desc"/></span></td>
							</tr>
						</xsl:for-each>
					</tbody>
				</table>
				<div>Picture: <img class="xdInlinePicture" hideFocus="1" title="" xd:CtrlId="CTRL8" xd:xctname="InlineImage" tabIndex="-1" xd:boundProp="xd:inline" xd:binding="my:picture" style="WIDTH: 50px; HEIGHT: 50px"><xsl:attribute name="xd:inline"><xsl:value-of select="my:picture"/></xsl:attribute></img></div>
				<div class="optionalPlaceholder" xd:xmlToEdit="item_1" tabIndex="0" xd:action="xCollection::insert" style="WIDTH: 300px">Insert item</div>
			</body>
		</html>
	</xsl:template>
</xsl:stylesheet>
