/*
 * Edits the XSL of a view in place. In the test expression of every when element, each
 * xdXDocument:get-Role() call is renamed to xdXDocument:getRole(). Then formatDataObject passes
 * the select of each for-each and the test of each if to DOMUtil.setNodeValue. Element names are
 * qualified with the view's XSL prefix and resolved through its namespace resolver.
 */
using System;
using System.Xml;

using BravoRo.Service.Entity;

using BravoRo.Service.Util;

namespace BravoRo.Service.Worker {
    internal class XSNViewFormatExtFunctionWorker {
        public static void formatExtFunction(View view) {
            XmlDocument xdoc = view.Doc;
            XmlElement root = xdoc.DocumentElement;
            String xpath = "//" + NamespaceUtil.toFullName(view.XslPrefix, "when");
            XmlNodeList whenNodeList = DOMUtil.selectNodes(root, xpath, 0, view.NsResolver);
            foreach (XmlElement whenElement in whenNodeList) {
                XmlAttribute testAttr = whenElement.GetAttributeNode("test");
                if (testAttr != null) {
                    String xpathExp = testAttr.Value;
                    // Replace renames every occurrence in the expression, not only the first.
                    // Expressions without the call are left untouched, and when elements lacking a
                    // test attribute are skipped.
                    if (xpathExp.IndexOf("xdXDocument:get-Role()") >= 0) {
                        xpathExp = xpathExp.Replace("xdXDocument:get-Role()", "xdXDocument:getRole()");
                        DOMUtil.setNodeValue(testAttr, xpathExp);
                    }
                }
            }

            formatDataObject(view);
        }

        /// <summary>
        /// Only existing attributes are touched, so a for-each without select or an if without test
        /// is left alone. Each value is passed to DOMUtil.setNodeValue exactly as read, with no
        /// edit in this method.
        /// </summary>
        private static void formatDataObject(View view) {
            XmlDocument xdoc = view.Doc;
            XmlElement root = xdoc.DocumentElement;
            String xpath = "//" + NamespaceUtil.toFullName(view.XslPrefix, "for-each");
            XmlNodeList forEachNodeList = DOMUtil.selectNodes(root, xpath, 0, view.NsResolver);
            foreach (XmlElement forEachElement in forEachNodeList) {
                XmlAttribute selectAttr = forEachElement.GetAttributeNode("select");
                if (selectAttr != null) {
                    String xpathExp = selectAttr.Value;
                    DOMUtil.setNodeValue(selectAttr, xpathExp);
                }
            }

            xpath = "//" + NamespaceUtil.toFullName(view.XslPrefix, "if");
            XmlNodeList ifNodeList = DOMUtil.selectNodes(root, xpath, 0, view.NsResolver);
            foreach (XmlElement ifElement in ifNodeList) {
                XmlAttribute testAttr = ifElement.GetAttributeNode("test");
                if (testAttr != null) {
                    String xpathExp = testAttr.Value;
                    DOMUtil.setNodeValue(testAttr, xpathExp);
                }
            }

        }
    }
}
