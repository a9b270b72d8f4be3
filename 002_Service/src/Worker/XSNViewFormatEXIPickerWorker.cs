/*
 * Rewrites a view's HTML so that each object element with a particular class id becomes an
 * XSLT-driven table that lists the bound entities with delete icons and a picker button. For each
 * such object, formatEXIPicker parses its param children into an EXIInfo and stores it in the
 * manifest's EXIInfoTable under a sequential string id. When the object has a binding, it fills
 * templateXml with that binding and the delete image, imports the result into the view, tags the
 * row with the binding context, the id and MultiItem, and swaps it in for the object.
 * EXISearchItemsWorker later reads that id back from the request.
 */
using System;
using System.Collections;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Xml.XPath;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using View = BravoRo.Service.Entity.View;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// template
    /// substitute :binding: with its value and
    /// substitute :delete.gif: with its value before using
    /// </summary>
    internal class XSNViewFormatEXIPickerWorker
    {
        
        /// <summary>
        /// The placeholders are replaced by plain text substitution before parsing, so the binding
        /// ends up inside the select attribute's single quotes; a binding containing a single quote
        /// would make LoadXml throw. The button image's empty src is filled in later with the
        /// address book image.
        /// </summary>
        private static string templateXml =
            "\r\n" +
            "<div xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>\r\n" +
            "<table style='width:100%'>\r\n" +
            "<tr>\r\n" +
            "<td width='92%'><div class='xdRichTextBox' style='width:100%;height:100%'>\r\n" +
            "<xsl:for-each select=':binding:/pc:BDCAssociatedEntity/pc:BDCEntity'>\r\n" +
            "        <xsl:if test='string-length(pc:EntityId1)'>\r\n" +
            "            <a href='javascript:void(0);' png='true' onclick='return ObtaLio_OnEXIItemClick(this);' onblur='ObtaLio_OnEXIItemBlur(this);'>\r\n" +
            "\t\t        <xsl:attribute name='style'>\r\n" +
            "\t                display:inline-block;cursor:default;color:#000000;\r\n" +
            "                </xsl:attribute>\r\n" +
            "                <xsl:value-of select='pc:EntityDisplayName'/>\r\n" +
            "                <img src=':delete.gif:' style='display:none;width:12px;height:12px;border:none;' onclick='ObtaLio_OnEXIItemDelete(this);'>\r\n" +
            "                    <xsl:attribute name='entityId1'>\r\n" +
            "                        <xsl:value-of select='pc:EntityId1'/>\r\n" +
            "                    </xsl:attribute>\r\n" +
            "                </img>\r\n" +
            "\t        </a>\r\n" +
            "            <span>; </span>\r\n" +
            "        </xsl:if>\r\n" +
            "</xsl:for-each>\r\n" +
            "</div></td>\r\n" +
            "<td algin='right'><button style='height:16px;width:16px;border:none;background-color:white;' onclick='ObtaLio_OnEXIPickerClick(event, this);'><img src=''/></button></td>\r\n" +
            "</tr>\r\n" +
            "</table>\r\n" +
            "</div>";

        public static void formatEXIPicker(View view)
        {
            XmlElement docEle = view.Doc.DocumentElement;
            string bindingAttr = NamespaceUtil.toFullName(view.XdPrefix, "binding");
            string objects = "//object[@classid='clsid:ad74fc20-e09f-4e47-8a87-1da49930867a']";
            // Both paths are relative to the template's root div: the first reaches the rich text
            // div in the first cell, the second the picker button's image in the second cell.
            string rtEntityDisplayName = "table/tr/td/div";
            string imageElement = "table/tr/td/button/img";
            XmlNodeList objectList = DOMUtil.selectNodes(docEle, objects, 0, view.NsResolver);
            EXIInfo exiInfo;
            string exiId;
            string bindExpr;
            XmlDocument subDoc;
            string htmlContent;
            XmlElement subEle;
            XmlElement rtEle;
            XmlElement imgEle;
            XmlElement targetEle;
            foreach (XmlElement objEle in objectList)
            {
                // The table is created only when the view contains at least one matching object.
                if (view.Manifest.EXIInfoTable == null)
                {
                    view.Manifest.EXIInfoTable = new Hashtable();
                }
                exiInfo = parseEXIInfo(objEle);
                // Ids are the table's count before insertion, "0", "1" and so on; objects without
                // a binding still take an id.
                exiId = view.Manifest.EXIInfoTable.Count.ToString();
                view.Manifest.EXIInfoTable.Add(exiId, exiInfo);
                bindExpr = objEle.GetAttribute(bindingAttr);
                // Objects without a binding keep their EXIInfo entry but stay in the page
                // unchanged.
                if (bindExpr != null && bindExpr.Length > 0)
                {
                    subDoc = new XmlDocument();
                    htmlContent = templateXml.Replace(":binding:", bindExpr);
                    htmlContent = htmlContent.Replace(":delete.gif:", view.Manifest.ImageUri.Delete);
                    subDoc.LoadXml(htmlContent);
                    subEle = view.Doc.ImportNode(subDoc.DocumentElement, true) as XmlElement;
                    rtEle = subEle.SelectSingleNode(rtEntityDisplayName) as XmlElement;
                    // A non-breaking space (character 160) is appended after the generated items,
                    // so the div always has some text.
                    rtEle.AppendChild(view.Doc.CreateTextNode(Convert.ToChar(160).ToString()));
                    imgEle = subEle.SelectSingleNode(imageElement) as XmlElement;
                    imgEle.SetAttribute("src", view.Manifest.ImageUri.AddressBook);
                    // Two levels up from the div (div, td, tr) is the table row, so contextId,
                    // exiId and multiItem are set on the tr.
                    targetEle = rtEle.ParentNode.ParentNode as XmlElement;
                    targetEle.SetAttribute("contextId", DOMUtil.getControlBindingExpr(view, bindExpr));
                    // exiId links the row to the EXIInfo that a later search request looks up.
                    targetEle.SetAttribute("exiId", exiId);
                    targetEle.SetAttribute("multiItem", exiInfo.MultiItem);
                    XmlElement ele = objEle.ParentNode as XmlElement;
                    ele.ReplaceChild(subEle, objEle);
                    // objEle is detached by now but still readable; GetAttribute returns an empty
                    // string for a missing style, so the outer div then gets an empty style.
                    string style = objEle.GetAttribute("style");
                    if (style != null)
                    {
                        subEle.SetAttribute("style", style);
                    }
                } 
            }
        }
        
        /// <summary>
        /// Reads each param child by its NAME and VALUE attributes. Names are matched exactly,
        /// including case, unknown names are ignored, and a repeated name keeps its last value.
        /// </summary>
        private static EXIInfo parseEXIInfo(XmlElement objectElement)
        {
            EXIInfo exiInfo = new EXIInfo();
            XmlNodeList paramList = objectElement.SelectNodes("param");
            string paramName;
            int value;
            foreach (XmlElement param in paramList)
            {
                paramName = param.GetAttribute("NAME");
                if (paramName.Equals("EntityNamespace"))
                {
                    exiInfo.EntityNamespace = param.GetAttribute("VALUE");
                } 
                else if (paramName.Equals("EntityName"))
                {
                    exiInfo.EntityName = param.GetAttribute("VALUE");
                } 
                else if (paramName.Equals("EntityFinderName"))
                {
                    exiInfo.EntityFinderName = param.GetAttribute("VALUE");
                } 
                else if (paramName.Equals("DisplayFieldName"))
                {
                    exiInfo.DisplayFieldName = param.GetAttribute("VALUE");
                }
                else if (paramName.Equals("SystemInstanceName"))
                {
                    exiInfo.SystemInstanceName = param.GetAttribute("VALUE");
                } 
                else if (paramName.Equals("EntityBDCServerURL"))
                {
                    exiInfo.EntityBDCServerURL = param.GetAttribute("VALUE");
                } 
                else if (paramName.Equals("PickerDialogTitle"))
                {
                    exiInfo.PickerDialogTitle = param.GetAttribute("VALUE");
                } 
                else if (paramName.Equals("RefreshOnOpen"))
                {
                    exiInfo.RefreshOnOpen = param.GetAttribute("VALUE");
                } 
                else if (paramName.Equals("MultiItem"))
                {
                    exiInfo.MultiItem = param.GetAttribute("VALUE");
                } 
                else if (paramName.Equals("MaxResults"))
                {
                    exiInfo.MaxResultsValue = param.GetAttribute("VALUE");
                }
            }
            // MaxResults defaults to 200 when the param is missing or not an integer, so
            // VALUE='50' gives 50 and VALUE='all' gives 200; any parsable value, such as 0 or -5,
            // is kept as it is.
            if (exiInfo.MaxResultsValue != null)
            {
                value = 0;
                if (int.TryParse(exiInfo.MaxResultsValue, out value))
                {
                    exiInfo.MaxResults = value;
                } 
                else
                {
                    exiInfo.MaxResults = 200;
                }
            }
            else
            {
                exiInfo.MaxResults = 200;
            }
            return exiInfo;
        }

    }
}
