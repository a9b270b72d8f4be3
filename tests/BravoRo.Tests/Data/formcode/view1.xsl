<?xml version="1.0" encoding="UTF-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:my="http://schemas.microsoft.com/office/infopath/2003/myXSD/2010-01-01T00:00:00" xmlns:xd="http://schemas.microsoft.com/office/infopath/2003" xmlns:msxsl="urn:schemas-microsoft-com:xslt" xmlns:xdExtension="http://schemas.microsoft.com/office/infopath/2003/xslt/extension" xmlns:xdXDocument="http://schemas.microsoft.com/office/infopath/2003/xslt/xDocument" xmlns:xdSolution="http://schemas.microsoft.com/office/infopath/2003/xslt/solution" xmlns:xdFormatting="http://schemas.microsoft.com/office/infopath/2003/xslt/formatting" xmlns:xdImage="http://schemas.microsoft.com/office/infopath/2003/xslt/xImage" xmlns:xdUtil="http://schemas.microsoft.com/office/infopath/2003/xslt/Util" xmlns:xdMath="http://schemas.microsoft.com/office/infopath/2003/xslt/Math" xmlns:xdDate="http://schemas.microsoft.com/office/infopath/2003/xslt/Date">
	<xsl:output method="html" indent="no"/>
	<xsl:template match="my:myFields">
		<html>
			<head>
				<style controlStyle="controlStyle">BODY{margin-left:21px;}</style>
			</head>
			<body>
				<div>Field one: <span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL1" xd:xctname="PlainText" tabIndex="0" xd:binding="my:field1" style="WIDTH: 130px"><xsl:value-of select="my:field1"/></span></div>
				<div>Field two: <span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL2" xd:xctname="PlainText" tabIndex="0" xd:binding="my:field2" xd:datafmt="&quot;number&quot;,&quot;numDigits:0;negativeOrder:1;&quot;" style="WIDTH: 130px"><xsl:value-of select="my:field2"/></span></div>
				<div>Log: <span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL4" xd:xctname="PlainText" tabIndex="0" xd:binding="my:log" style="WIDTH: 130px"><xsl:value-of select="my:log"/></span></div>
				<div><input class="langFont" title="" type="button" value="Log a click" xd:CtrlId="CTRL3_5" xd:xctname="Button" tabIndex="0"/><input class="langFont" title="" type="button" value="Mail the form" xd:CtrlId="CTRL7_5" xd:xctname="Button" tabIndex="0"/></div>
			</body>
		</html>
	</xsl:template>
</xsl:stylesheet>
