<?xml version="1.0" encoding="UTF-8" standalone="no"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:my="http://schemas.microsoft.com/office/infopath/2003/myXSD/2010-06-01T09:30:00" xmlns:xd="http://schemas.microsoft.com/office/infopath/2003" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:msxsl="urn:schemas-microsoft-com:xslt" xmlns:xdExtension="http://schemas.microsoft.com/office/infopath/2003/xslt/extension" xmlns:xdXDocument="http://schemas.microsoft.com/office/infopath/2003/xslt/xDocument" xmlns:xdSolution="http://schemas.microsoft.com/office/infopath/2003/xslt/solution" xmlns:xdFormatting="http://schemas.microsoft.com/office/infopath/2003/xslt/formatting" xmlns:xdImage="http://schemas.microsoft.com/office/infopath/2003/xslt/xImage" xmlns:xdUtil="http://schemas.microsoft.com/office/infopath/2003/xslt/Util" xmlns:xdMath="http://schemas.microsoft.com/office/infopath/2003/xslt/Math" xmlns:xdDate="http://schemas.microsoft.com/office/infopath/2003/xslt/Date">
	<xsl:output method="html" indent="no"/>
	<xsl:template match="my:order">
		<html>
			<head>
				<style controlStyle="controlStyle">@media screen { BODY{margin-left:21px;background-position:21px 0px;} } BODY{color:windowtext;background-color:window;layout-grid:none;}</style>
			</head>
			<body>
				<div><strong>Order summary</strong></div>
				<div>Message: <span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL30" xd:xctname="PlainText" tabIndex="0" xd:binding="my:message" style="WIDTH: 260px">
						<xsl:value-of select="my:message"/>
					</span>
				</div>
				<div>Total: <span class="xdExpressionBox xdDataBindingUI" title="" tabIndex="-1" xd:CtrlId="CTRL31" xd:xctname="ExpressionBox" xd:binding="my:total" xd:disableEditing="yes" style="WIDTH: 130px">
						<xsl:value-of select="my:total"/>
					</span>
				</div>
			</body>
		</html>
	</xsl:template>
</xsl:stylesheet>
