/*
 * When the browser type begins with "netscape" (any case), finds every src attribute anywhere in
 * the form's HTML document and removes those with empty values. For any other browser the document
 * is left unchanged.
 */
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using System;
using System.Collections;
using System.Xml;

namespace BravoRo.Service.Worker {
    /// <summary>
    /// Removes empty src attributes from the HTML for Netscape browsers.
    /// </summary>
    internal class FormRemoveEmptySrcWorker {
        public static void removeEmptySrc(Form form) {
            if (form.HttpContext.Request.Browser.Type.ToLower().StartsWith("netscape")) {
                XmlDocument htmlDoc = form.HtmlDoc;
                XmlElement htmlRoot = htmlDoc.DocumentElement;
                string controlName = NamespaceUtil.toFullName(form.XdPrefix, JetConstant.XD_xctname);
                // Matches are collected first and removed in a second loop, so the node list being
                // walked is not changed during iteration.
                ArrayList emptyAttributeList = new ArrayList();
                XmlNodeList attributeList = DOMUtil.selectNodes(htmlRoot, "//@src", 0, form.HtmlNsResolver);
                foreach (XmlAttribute attribute in attributeList) {
                    if (attribute.Value.Length <= 0) {
                        emptyAttributeList.Add(attribute);
                    }
                }
                foreach (XmlAttribute attribute in emptyAttributeList) {
                    attribute.OwnerElement.RemoveAttributeNode(attribute);
                }
            }
        }
    }
}
