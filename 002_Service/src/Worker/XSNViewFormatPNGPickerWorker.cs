/*
 * Rewrites person-picker controls in a view document. Each object element with the picker's class
 * id gets a PNGInfo entry in the manifest. When it has a binding, it is replaced by markup built
 * from templateXml that lists the bound Person entries. That markup carries the picker's id, so
 * PNGAddPrincipalsWorker can find the same PNGInfo later.
 */
using System;
using System.Xml;
using System.Collections;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// process controls
    /// </summary>
    internal class XSNViewFormatPNGPickerWorker
    {

        /// <summary>
        /// format xdFormattingFunction="formatPNGPicker"
        /// </summary>
        /// <param name="view"></param>
        public static void formatPNGPicker(View view)
        {
            XmlElement documentElement = view.Doc.DocumentElement;
            // Attribute names are qualified with the view's own xd prefix.
            string serverAttr = NamespaceUtil.toFullName(view.XdPrefix, "server");
            string bindingAttr = NamespaceUtil.toFullName(view.XdPrefix, "binding");
            string searchPeopleOnlyAttr = NamespaceUtil.toFullName(view.XdPrefix, "SearchPeopleOnly");
            string allowMultipleAttr = NamespaceUtil.toFullName(view.XdPrefix, "AllowMultiple");
            string sharePointGroupAttr = NamespaceUtil.toFullName(view.XdPrefix, "SharePointGroup");

            string matchPath = "//object[@classid='clsid:61e40d31-993d-4777-8fa0-19ca59b6d0bb']";
            string nextSubPath1 = "table/tr/td/div";
            string nextSubPath2 = "table/tr/td/button/img";
            XmlNodeList nodeList = DOMUtil.selectNodes(documentElement, matchPath, 0, view.NsResolver);
            foreach (XmlElement element in nodeList)
            {
                if (view.Manifest.PNGInfoTable == null)
                {
                    view.Manifest.PNGInfoTable = new Hashtable();
                }
                PNGInfo pngInfo = new PNGInfo();
                pngInfo.Server = element.GetAttribute(serverAttr);
                // SearchPeopleOnly and AllowMultiple are lower-cased so later checks can compare
                // against "false". XmlElement.GetAttribute returns an empty string, not null, when
                // the attribute is missing.
                pngInfo.SearchPeopleOnly = element.GetAttribute(searchPeopleOnlyAttr).ToLower();
                pngInfo.AllowMultiple = element.GetAttribute(allowMultipleAttr).ToLower();
                pngInfo.SharePointGroup = element.GetAttribute(sharePointGroupAttr);
                // The id is the entry count before this add, giving "0", "1", "2". The entry is
                // registered even if the control has no binding and is left unchanged.
                string pngId = view.Manifest.PNGInfoTable.Count.ToString();
                view.Manifest.PNGInfoTable.Add(pngId, pngInfo);
                string bindingExpr = element.GetAttribute(bindingAttr);
                if (bindingExpr != null && bindingExpr.Length > 0)
                {
                    XmlDocument templateDocument = new XmlDocument();
                    // The binding goes into the for-each select and the delete image URI into each
                    // delete image source. Both are inserted as raw text, so LoadXml fails if they
                    // break the XML.
                    string templateXmlStr = templateXml.Replace(":binding:", bindingExpr);
                    templateXmlStr = templateXmlStr.Replace(":delete.gif:", view.Manifest.ImageUri.Delete);
                    templateDocument.LoadXml(templateXmlStr);
                    XmlElement newElement = view.Doc.ImportNode(templateDocument.DocumentElement, true) as XmlElement;
                    XmlElement element1 = newElement.SelectSingleNode(nextSubPath1) as XmlElement;
                    // A non-breaking space (character 160) keeps the list cell from being empty.
                    element1.AppendChild(view.Doc.CreateTextNode(Convert.ToChar(160).ToString()));
                    XmlElement element2 = newElement.SelectSingleNode(nextSubPath2) as XmlElement;
                    // The picker button shows the manifest's address book image.
                    element2.SetAttribute("src", view.Manifest.ImageUri.AddressBook);

                    // element1 is the list div, so two parents up is the template's table row, and
                    // contextId, allowMultiple and pngId are written there.
                    XmlElement forEachElement = element1.ParentNode.ParentNode as XmlElement;
                    forEachElement.SetAttribute("contextId", DOMUtil.getControlBindingExpr(view, bindingExpr));
                    forEachElement.SetAttribute("allowMultiple", pngInfo.AllowMultiple);
                    forEachElement.SetAttribute("pngId", pngId);

                    XmlElement parentElement = element.ParentNode as XmlElement;
                    // The new markup takes the object's place in its parent. The object's style is
                    // copied onto it, as an empty string when it had none.
                    parentElement.ReplaceChild(newElement, element);
                    string style = element.GetAttribute("style");
                    if (style != null)
                    {
                        newElement.SetAttribute("style", style);
                    }
                }
            }
        }

        /// <summary>
        /// Markup for one picker. A cell lists each bound Person with a non-empty AccountId as a
        /// clickable name, bold for group accounts, followed by a hidden delete image holding the
        /// account id and a "; " separator. A second cell holds the picker button.
        /// </summary>
        private static string templateXml = @"
<div xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>
<table style='width:100%'>
<tr>
<td width='92%'><div class='xdRichTextBox' style='width:100%;height:100%'>
<xsl:for-each select=':binding:/pc:Person'>
        <xsl:if test='string-length(pc:AccountId)'>
            <a href='javascript:void(0);' png='true' onclick='return ObtaLio_OnPNGItemClick(this);' onblur='ObtaLio_OnPNGItemBlur(this);'>
		        <xsl:attribute name='style'>
	                display:inline-block;cursor:default;color:#000000;
	                <xsl:choose>
		                <xsl:when test='pc:AccountType = &quot;SharePointGroup&quot;'>FONT-WEIGHT: bold</xsl:when>
	                </xsl:choose>
                </xsl:attribute>
                <xsl:value-of select='pc:DisplayName'/>
                <img src=':delete.gif:' style='display:none;width:12px;height:12px;border:none;' onclick='ObtaLio_OnPNGItemDelete(this);'>
                    <xsl:attribute name='acccountId'>
                        <xsl:value-of select='pc:AccountId'/>
                    </xsl:attribute>
                </img>
	        </a>
            <span>; </span>
        </xsl:if>
</xsl:for-each>
</div></td>
<td algin='right'><button style='height:16px;width:16px;border:none;background-color:white;' onclick='ObtaLio_OnPNGPickerClick(event, this);'><img src=''/></button></td>
</tr>
</table>
</div>";
    }
}
