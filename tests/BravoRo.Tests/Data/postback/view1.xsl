<?xml version="1.0" encoding="UTF-8" standalone="no"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:my="http://schemas.microsoft.com/office/infopath/2003/myXSD/2010-06-01T09:30:00" xmlns:xd="http://schemas.microsoft.com/office/infopath/2003" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:msxsl="urn:schemas-microsoft-com:xslt" xmlns:x="urn:schemas-microsoft-com:office:excel" xmlns:xdExtension="http://schemas.microsoft.com/office/infopath/2003/xslt/extension" xmlns:xdXDocument="http://schemas.microsoft.com/office/infopath/2003/xslt/xDocument" xmlns:xdSolution="http://schemas.microsoft.com/office/infopath/2003/xslt/solution" xmlns:xdFormatting="http://schemas.microsoft.com/office/infopath/2003/xslt/formatting" xmlns:xdImage="http://schemas.microsoft.com/office/infopath/2003/xslt/xImage" xmlns:xdUtil="http://schemas.microsoft.com/office/infopath/2003/xslt/Util" xmlns:xdMath="http://schemas.microsoft.com/office/infopath/2003/xslt/Math" xmlns:xdDate="http://schemas.microsoft.com/office/infopath/2003/xslt/Date" xmlns:sig="http://www.w3.org/2000/09/xmldsig#" xmlns:xdSignatureProperties="http://schemas.microsoft.com/office/infopath/2003/SignatureProperties">
	<xsl:output method="html" indent="no"/>
	<xsl:template match="my:order">
		<html>
			<head>
				<meta http-equiv="Content-Type" content="text/html"></meta>
				<style controlStyle="controlStyle">@media screen { BODY{margin-left:21px;background-position:21px 0px;} } BODY{color:windowtext;background-color:window;layout-grid:none;} .xdListItem {display:inline-block;width:100%;vertical-align:text-top;} .xdTextBox{border:1pt solid #dcdcdc;color:windowtext;background-color:window;overflow:hidden;text-align:left;}</style>
				<style tableEditor="TableStyleRulesID">TABLE.xdLayout TD { BORDER-RIGHT: medium none; BORDER-TOP: medium none; BORDER-LEFT: medium none; BORDER-BOTTOM: medium none } TABLE.msoUcTable TD { BORDER-RIGHT: 1pt solid; BORDER-TOP: 1pt solid; BORDER-LEFT: 1pt solid; BORDER-BOTTOM: 1pt solid }</style>
			</head>
			<body>
				<div><strong>Order</strong></div>
				<div>Employee: <span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL1" xd:xctname="PlainText" tabIndex="0" xd:binding="my:employee" style="WIDTH: 130px">
						<xsl:value-of select="my:employee"/>
					</span>
				</div>
				<div>Status: <span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL2" xd:xctname="PlainText" tabIndex="0" xd:binding="my:status" style="WIDTH: 130px">
						<xsl:value-of select="my:status"/>
					</span>
				</div>
				<div>Quantity: <span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL3" xd:xctname="PlainText" tabIndex="0" xd:binding="my:quantity" xd:datafmt="&quot;number&quot;,&quot;numDigits:0;negativeOrder:1;&quot;" style="WIDTH: 130px">
						<xsl:attribute name="xd:num">
							<xsl:value-of select="my:quantity"/>
						</xsl:attribute>
						<xsl:choose>
							<xsl:when test="function-available('xdFormatting:formatString')">
								<xsl:value-of select="xdFormatting:formatString(my:quantity,&quot;number&quot;,&quot;numDigits:0;negativeOrder:1;&quot;)"/>
							</xsl:when>
							<xsl:otherwise>
								<xsl:value-of select="my:quantity"/>
							</xsl:otherwise>
						</xsl:choose>
					</span> Price: <span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL4" xd:xctname="PlainText" tabIndex="0" xd:binding="my:price" xd:datafmt="&quot;number&quot;,&quot;numDigits:auto;negativeOrder:1;&quot;" style="WIDTH: 130px">
						<xsl:value-of select="my:price"/>
					</span> Total: <span class="xdExpressionBox xdDataBindingUI" title="" tabIndex="-1" xd:CtrlId="CTRL5" xd:xctname="ExpressionBox" xd:binding="my:total" xd:disableEditing="yes" style="WIDTH: 130px">
						<xsl:value-of select="my:total"/>
					</span>
				</div>
				<div>
					<xsl:choose>
						<xsl:when test="my:notes">
							<xsl:apply-templates select="my:notes" mode="_1"/>
						</xsl:when>
						<xsl:otherwise>
							<div class="optionalPlaceholder" xd:xmlToEdit="notes_1" tabIndex="0" xd:action="xOptional::insert" align="left" style="WIDTH: 100%">Click here to insert</div>
						</xsl:otherwise>
					</xsl:choose>
				</div>
				<div>
					<table class="xdRepeatingTable msoUcTable" title="" style="TABLE-LAYOUT: fixed; WIDTH: 400px; BORDER-COLLAPSE: collapse; WORD-WRAP: break-word" border="1" xd:CtrlId="CTRL8">
						<colgroup>
							<col style="WIDTH: 250px"></col>
							<col style="WIDTH: 150px"></col>
						</colgroup>
						<tbody class="xdTableHeader">
							<tr>
								<td><div><strong>Description</strong></div></td>
								<td><div><strong>Amount</strong></div></td>
							</tr>
						</tbody>
						<tbody xd:xctname="RepeatingTable">
							<xsl:for-each select="my:items/my:item">
								<tr>
									<td><span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL9" xd:xctname="PlainText" tabIndex="0" xd:binding="my:desc" style="WIDTH: 100%">
											<xsl:value-of select="my:desc"/>
										</span>
									</td>
									<td><span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL10" xd:xctname="PlainText" tabIndex="0" xd:binding="my:amount" xd:datafmt="&quot;number&quot;,&quot;numDigits:auto;negativeOrder:1;&quot;" style="WIDTH: 100%">
											<xsl:value-of select="my:amount"/>
										</span>
									</td>
								</tr>
							</xsl:for-each>
						</tbody>
					</table>
					<div class="optionalPlaceholder" xd:xmlToEdit="item_2" tabIndex="0" xd:action="xCollection::insert" style="WIDTH: 400px">Insert item</div>
				</div>
				<div>Items total: <span class="xdExpressionBox xdDataBindingUI" title="" tabIndex="-1" xd:CtrlId="CTRL11" xd:xctname="ExpressionBox" xd:binding="my:itemsTotal" xd:disableEditing="yes" style="WIDTH: 130px">
						<xsl:value-of select="my:itemsTotal"/>
					</span>
				</div>
				<div>
					<xsl:apply-templates select="my:contacts/my:contact" mode="_3"/>
					<div class="optionalPlaceholder" xd:xmlToEdit="contact_3" tabIndex="0" xd:action="xCollection::insert" align="left" style="WIDTH: 100%">Insert contact</div>
				</div>
				<div>Tags:</div>
				<div class="xdBulletedList" title="" style="MARGIN-BOTTOM: 0px; WIDTH: 100%" xd:CtrlId="CTRL13" xd:xctname="BulletedList" tabIndex="-1">
					<ul style="MARGIN-TOP: 0px; MARGIN-BOTTOM: 0px">
						<xsl:for-each select="my:tags/my:tag">
							<li>
								<span class="xdListItem" hideFocus="1" xd:xctname="ListItem_Plain" tabIndex="0" xd:binding="." xd:xmlToEdit="tag_4">
									<xsl:value-of select="."/>
								</span>
							</li>
						</xsl:for-each>
					</ul>
				</div>
				<div>
					<xsl:apply-templates select="my:party" mode="_4"/>
				</div>
				<div>Attachment: <span class="xdFileAttachment" hideFocus="1" title="" xd:CtrlId="CTRL18" xd:xctname="FileAttachment" tabIndex="0" xd:boundProp="xd:inline" xd:binding="my:attachment" style="WIDTH: 100%">
						<xsl:if test="string-length(my:attachment) &gt; 0">
							<xsl:attribute name="xd:inline">
								<xsl:value-of select="my:attachment"/>
							</xsl:attribute>
						</xsl:if>
					</span>
				</div>
				<div>Picture: <img class="xdInlinePicture" hideFocus="1" title="" xd:CtrlId="CTRL19" xd:xctname="InlineImage" tabIndex="-1" xd:boundProp="xd:inline" xd:binding="my:picture" style="WIDTH: 100px; HEIGHT: 100px">
						<xsl:attribute name="xd:inline">
							<xsl:value-of select="my:picture"/>
						</xsl:attribute>
					</img>
				</div>
				<div>Signature: <span class="xdInkPicture" hideFocus="1" title="" xd:CtrlId="CTRL21" xd:xctname="inkpicture" tabIndex="0" xd:boundProp="xd:inline" xd:binding="my:signature" style="WIDTH: 200px; HEIGHT: 80px">
						<xsl:attribute name="xd:inline">
							<xsl:value-of select="my:signature"/>
						</xsl:attribute>
						<object classid="clsid:04a1e553-fe36-4fde-865e-344194e69424" style="WIDTH: 200px; HEIGHT: 80px"></object>
					</span>
				</div>
				<div>
					<input class="langFont" title="" style="WIDTH: 100px" type="button" value="Confirm" xd:CtrlId="CTRL20_5" xd:xctname="Button" tabIndex="0"/>
				</div>
			</body>
		</html>
	</xsl:template>
	<xsl:template match="my:notes" mode="_1">
		<div class="xdSection xdRepeating" title="" style="MARGIN-BOTTOM: 6px; WIDTH: 100%" align="left" xd:CtrlId="CTRL6" xd:xctname="Section" tabIndex="-1">
			<div>Note: <span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL7" xd:xctname="PlainText" tabIndex="0" xd:binding="my:note" style="WIDTH: 100%">
					<xsl:value-of select="my:note"/>
				</span>
			</div>
		</div>
	</xsl:template>
	<xsl:template match="my:contact" mode="_3">
		<div class="xdRepeatingSection xdRepeating" title="" style="MARGIN-BOTTOM: 6px; WIDTH: 100%" align="left" xd:CtrlId="CTRL12" xd:xctname="RepeatingSection" tabIndex="-1">
			<div>Name: <span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL14" xd:xctname="PlainText" tabIndex="0" xd:binding="my:name" style="WIDTH: 130px">
					<xsl:value-of select="my:name"/>
				</span>
				<input class="langFont" title="" style="WIDTH: 40px" type="button" value="Jr." xd:CtrlId="CTRL23_5" xd:xctname="Button" tabIndex="0"/>
			</div>
		</div>
	</xsl:template>
	<xsl:template match="my:party" mode="_4">
		<div class="xdSection xdRepeating" title="" style="MARGIN-BOTTOM: 6px; WIDTH: 100%" align="left" xd:CtrlId="CTRL15" xd:xctname="ChoiceGroup" tabIndex="-1">
			<xsl:apply-templates select="my:person" mode="_5"/>
			<xsl:apply-templates select="my:company" mode="_6"/>
		</div>
	</xsl:template>
	<xsl:template match="my:person" mode="_5">
		<div class="xdSection xdRepeating" title="" style="MARGIN-BOTTOM: 6px; WIDTH: 100%" align="left" xd:CtrlId="CTRL16" xd:xctname="choicesection" tabIndex="-1">
			<div>Person: <span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL16_1" xd:xctname="PlainText" tabIndex="0" xd:binding="." style="WIDTH: 130px">
					<xsl:value-of select="."/>
				</span>
			</div>
		</div>
	</xsl:template>
	<xsl:template match="my:company" mode="_6">
		<div class="xdSection xdRepeating" title="" style="MARGIN-BOTTOM: 6px; WIDTH: 100%" align="left" xd:CtrlId="CTRL17" xd:xctname="choicesection" tabIndex="-1">
			<div>Company: <span class="xdTextBox" hideFocus="1" title="" xd:CtrlId="CTRL17_1" xd:xctname="PlainText" tabIndex="0" xd:binding="." style="WIDTH: 130px">
					<xsl:value-of select="."/>
				</span>
			</div>
		</div>
	</xsl:template>
</xsl:stylesheet>
