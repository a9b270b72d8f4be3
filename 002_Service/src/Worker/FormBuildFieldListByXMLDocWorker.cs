/*
 * Walks the form's XML document depth-first and records a Field for each element, attribute and
 * text node. Each element gets a positional jet id, which is also written back onto it as an
 * attribute. Ids encode the chain of child indexes from the root: the root gets "_0_" plus its
 * name, and an element at child index 2 under it gets "_0_2_" plus its own name. Leaf elements and
 * XHTML rich-text elements are not descended into. After the walk, the document-level processing
 * instructions are collected into form.PiFieldList.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker {
    /// <summary>
    /// Summary description for FormBuildFieldListByXMLDocWorker.
    /// </summary>
    internal class FormBuildFieldListByXMLDocWorker {
        /// <summary>
        /// When onlyJetId is true, fields go into a throwaway list. The walk still stamps jet ids
        /// on the document, but form.FieldList is left untouched.
        /// </summary>
        public static void buildFieldListByXMLDoc(Form form, bool onlyJetId) {
            XmlElement rootElement = form.XmlDoc.DocumentElement;
            ArrayList idlist = new ArrayList();
            // The root's position is seeded as 0, so every id begins with "_0_".
            idlist.Add(0);
            if (onlyJetId) {
                buildFieldByElement(form.Manifest, new ArrayList(), rootElement, idlist);
            } else {
                buildFieldByElement(form.Manifest, form.FieldList, rootElement, idlist);
            }
            buildPiList(form);
        }

        /// <summary>
        /// Element JetID _1_1_view
        /// Attribute JetID _1_1_view@view
        /// Attribute Name _1_1_view@viewname
        /// </summary>
        /// <param name="manifest"></param>
        /// <param name="fieldList"></param>
        /// <param name="element"></param>
        /// <param name="idList"></param>
        private static void buildFieldByElement(Manifest manifest, ArrayList fieldList, XmlElement element, ArrayList idList) {
            string jetId = buildElementJetID(element, idList);
            // An element whose only child is a single text node counts as a leaf. Its text goes on
            // the element's own field, and since recursion stops there, no separate text field is
            // made.
            bool isLeaf = DOMUtil.hasOneTextChild(element);
            // Elements the manifest's schema treats as XHTML are always leaves. After
            // DOMUtil.removeInnerJetId runs on them, their raw inner markup is stored as rich
            // text, with & re-escaped to &amp;.
            if (SchemaTypeWorker.isXhtmlElementByLocalName(manifest, element.LocalName)) {
                isLeaf = true;
                DOMUtil.removeInnerJetId(element);
                string innerText = element.InnerXml.Replace("&", "&amp;");
                Field field = new Field(jetId, innerText);
                field.IsRichText = true;
                fieldList.Add(field);
            } else {
                string innerText = null;
                if (isLeaf) {
                    innerText = element.InnerText;
                } else {
                    // Non-leaf elements get an empty value; their content is recorded through
                    // child fields.
                    innerText = "";
                }
                Field field = new Field(jetId, innerText);
                fieldList.Add(field);
            }

            // An existing jet id attribute is removed before the attribute loop so a stale id is
            // not reported as an ordinary attribute field. It is added back below with the freshly
            // computed value.
            XmlAttribute jetIdAttribute = element.GetAttributeNode(JetConstant.JetId);
            if (jetIdAttribute != null) {
                element.RemoveAttributeNode(jetIdAttribute);
            }

            foreach (XmlAttribute attribute in element.Attributes) {
                // Attribute fields are keyed as element id, "@", attribute name, e.g.
                // "_0_1_item@type".
                string attributeJetId = jetId + "@" + attribute.Name;
                Field field = new Field(attributeJetId, attribute.Value);
                fieldList.Add(field);
            }

            element.SetAttribute(JetConstant.JetId, jetId);

            // Every element also gets a field for its own jet id attribute, whose value is the id
            // itself.
            Field f = new Field(jetId + "@" + JetConstant.JetId, jetId);
            fieldList.Add(f);

            if (isLeaf) {
                return;
            }

            XmlNodeList nodeList = element.ChildNodes;
            // i counts every child node, including comments and whitespace, so ids reflect raw DOM
            // positions. Node types that are skipped still use up an index.
            for (int i = 0; i < nodeList.Count; i++) {
                XmlNode node = nodeList[i];
                if (node is XmlElement) {
                    XmlElement childElement = (XmlElement) node;
                    // Each child gets its own copy of the path so siblings never see each other's
                    // index.
                    ArrayList newIdList = cloneList(idList);
                    newIdList.Add(i);
                    buildFieldByElement(manifest, fieldList, childElement, newIdList);
                } else if (node is XmlText) {
                    XmlText childText = (XmlText) node;
                    ArrayList newIdList = cloneList(idList);
                    newIdList.Add(i);
                    buildFieldByText(fieldList, childText, newIdList);
                }
            }
        }

        private static void buildFieldByText(ArrayList fieldList, XmlText text, ArrayList idList) {
            string jetId = buildTextJetID(idList);
            string innerText = text.Value;
            fieldList.Add(new Field(jetId, innerText));
        }

        /// <summary>
        /// Text ids end with ":" instead of an element name, e.g. path [0, 3] gives "_0_3_:".
        /// </summary>
        private static string buildTextJetID(ArrayList idList) {
            StringBuilder builder = new StringBuilder();
            builder.Append("_");
            for (int i = 0; i < idList.Count; i++) {
                int id = (int) idList[i];
                builder.Append(id.ToString());
                builder.Append("_");
            }
            builder.Append(":");
            return builder.ToString();
        }

        private static string buildElementJetID(XmlElement element, ArrayList idList) {
            StringBuilder builder = new StringBuilder();
            builder.Append("_");
            for (int i = 0; i < idList.Count; i++) {
                int id = (int) idList[i];
                builder.Append(id.ToString());
                builder.Append("_");
            }
            builder.Append(element.Name);
            return builder.ToString();
        }

        private static ArrayList cloneList(ArrayList idList) {
            ArrayList newIdList = new ArrayList();
            for (int i = 0; i < idList.Count; i++) {
                newIdList.Add(idList[i]);
            }
            return newIdList;
        }

        private static void buildPiList(Form form) {
            ArrayList piList = new ArrayList();
            XmlDocument doc = form.XmlDoc;
            // Only direct children of the document are checked, so processing instructions inside
            // elements are ignored. Each one found becomes a Field of its target name and data.
            foreach (XmlNode node in doc.ChildNodes) {
                if (node is XmlProcessingInstruction) {
                    XmlProcessingInstruction pi = (XmlProcessingInstruction) node;
                    piList.Add(new Field(pi.Name, pi.Value));
                }
            }
            form.PiFieldList = piList;
        }
    }
}
