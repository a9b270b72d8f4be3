/*
 * Reads every xmlToEdit element in the manifest into XmlToEdit objects and stores them as
 * manifest.XmlToEditList. Each element's item, container and view name are read first.
 * parseEditWith then reads the optional editWith child and passes on to parseChooseFragmentList,
 * which turns each fragmentToInsert/chooseFragment into ChooseFragment records. The 2003 format
 * copies a chooseFragment's children directly, while later formats split an innerFragment path
 * into one record per nesting level. attributeName entries become XmlAttribute objects created on
 * the manifest document but not attached to any element, and malformed input throws
 * ObtaLioException with a code.
 */
namespace BravoRo.Service.Worker
{
    using System;
    using System.Collections;
    using System.Text;
    using System.Xml;
    using BravoRo.Service;
    using BravoRo.Service.Entity;
    using BravoRo.Service.Util;

    internal class XSNManifestXmlToEditParseWorker
    {
        /// <summary>
        /// Selects xmlToEdit elements at any depth. A missing or empty item attribute aborts the
        /// whole parse with XXP01. The container is optional and is normalized through
        /// PathUtil.formularPath only when present. name and viewContext are stored as read,
        /// possibly empty.
        /// </summary>
        public static void parseXmlToEdit(Manifest manifest)
        {
            XmlElement manifestRoot = manifest.Doc.DocumentElement;
            string prefix = manifest.XsfPrefix;

            string xpath = "//" + NamespaceUtil.toFullName(prefix, "xmlToEdit");

            XmlNodeList xmlToEditNodeList = DOMUtil.selectNodes(manifestRoot, xpath, 0, manifest.NsResolver);

            XmlToEdit xmlToEdit;
            ArrayList xmlToEditListTmp = new ArrayList();

            foreach (XmlNode xmlToEditNode in xmlToEditNodeList)
            {
                XmlElement xmlToEditElement = (XmlElement)xmlToEditNode;
                xmlToEdit = new XmlToEdit();
               
                xmlToEdit.Name = xmlToEditElement.GetAttribute("name");
                xmlToEdit.Item = xmlToEditElement.GetAttribute("item");
                xmlToEdit.ViewContext = xmlToEditElement.GetAttribute("viewContext");

                if (xmlToEdit.Item.Length <= 0) 
                {
                    throw new ObtaLioException("xmlToEdit no item", "XXP01");
                }

                xmlToEdit.Item = PathUtil.formularPath(xmlToEdit.Item);

                xmlToEdit.Container = xmlToEditElement.GetAttribute("container");
                if (xmlToEdit.Container.Length > 0)
                {
                    xmlToEdit.Container = PathUtil.formularPath(xmlToEdit.Container);
                }

                parseEditWith(xmlToEditElement, xmlToEdit, manifest);

                // The view name comes from the name attribute of the xmlToEdit's grandparent
                // element, so the element is expected two levels below its view.
                XmlElement xViewElement = (XmlElement)xmlToEditElement.SelectSingleNode("../..");
                xmlToEdit.ViewName = xViewElement.GetAttribute("name");

                xmlToEditListTmp.Add(xmlToEdit);
            }

            // Assigned only after all elements are parsed, so an exception leaves the previous
            // list on the manifest.
            manifest.XmlToEditList = xmlToEditListTmp;
        }

        /// <summary>
        /// Fills editing settings from the first editWith child, if any. Without one, the XmlToEdit
        /// keeps its defaults and no fragments are parsed, so ChooseFragmentList is not set here.
        /// </summary>
        private static void parseEditWith(XmlElement xmlToEditElement, XmlToEdit xmlToEdit, Manifest manifest)
        {
            string prefix = manifest.XsfPrefix;

            string xpath = NamespaceUtil.toFullName(prefix, "editWith");
            XmlElement editWithElement =
                    (XmlElement)DOMUtil.selectANode(xmlToEditElement, xpath, manifest.NsResolver);
            if (editWithElement == null) return;

            xmlToEdit.Caption = editWithElement.GetAttribute("caption");

            xmlToEdit.Component = editWithElement.GetAttribute("component");

            xmlToEdit.Type = editWithElement.GetAttribute("type");

            xmlToEdit.AllowedFileTypes = editWithElement.GetAttribute("allowedFileTypes");

            // Only the exact value no turns proofing off; any other value leaves Proofing as it
            // was.
            string proofing = editWithElement.GetAttribute("proofing");
            if (proofing != null && proofing.Equals("no"))
            {
                xmlToEdit.Proofing = false;
            }

            // An empty type falls back to the plain field type.
            if (xmlToEdit.Type.Length <= 0)
            {
                xmlToEdit.Type = JetConstant.xField_Plain;
            }

            string removeAncestorsValue = editWithElement.GetAttribute("removeAncestors");
            if (removeAncestorsValue.Length <= 0)
            {
                removeAncestorsValue = "0";
            }

            // The replace component always gets 0, e.g. removeAncestors="2" still yields 0.
            if (xmlToEdit.Component.Equals(JetConstant.CMP_xReplace))
            {
                removeAncestorsValue = "0";
            }

            // Int32.Parse rejects non-numeric text and values outside the Int32 range; both are
            // reported as ObtaLioException.
            try
            {
                xmlToEdit.RemoveAncestors = Int32.Parse(removeAncestorsValue);
            }
            catch (Exception e)
            {
                throw new ObtaLioException("removeAncestors is not an integer", "XXP01");
            }

            // Same rule as removeAncestors: an absent or empty maxLength becomes 0.
            string maxLengthValue = editWithElement.GetAttribute("maxLength");
            if (maxLengthValue.Length <= 0)
            {
                maxLengthValue = "0";
            }

            try
            {
                xmlToEdit.MaxLength = Int32.Parse(maxLengthValue);
            }
            catch (Exception ex1)
            {
                throw new ObtaLioException("maxLength is not an integer", "XXP07");
            }

            parseChooseFragmentList(editWithElement, xmlToEdit, manifest);

            return;
        }


        /// <summary>
        /// Collects chooseFragment elements under the editWith's fragmentToInsert children and
        /// picks the parser by the manifest's solution format: VER_2003 uses
        /// parse2003ChooseFragment, any other value uses parse2003SP1ChooseFragment. The result
        /// replaces ChooseFragmentList and is empty when there are no fragments.
        /// </summary>
        private static void parseChooseFragmentList(XmlElement editWithElement, XmlToEdit xmlToEdit, Manifest manifest)
        {
            string prefix = manifest.XsfPrefix;

            StringBuilder xpath = new StringBuilder();
            xpath.Append(NamespaceUtil.toFullName(prefix, "fragmentToInsert"));
            xpath.Append("/");
            xpath.Append(NamespaceUtil.toFullName(prefix, "chooseFragment"));

            XmlNodeList chooseFragmentNodeList =
                DOMUtil.selectNodes(editWithElement, xpath.ToString(), 0, manifest.NsResolver);
                
            ArrayList chooseFragmentListTmp = new ArrayList();
            
            foreach (XmlNode chooseFragmentNode in chooseFragmentNodeList)
            {
                XmlElement chooseFragmentElement = (XmlElement)chooseFragmentNode;

                if(manifest.SolutionFormatVersion.Equals(JetConstant.VER_2003))
                {
                    parse2003ChooseFragment(manifest, chooseFragmentListTmp, chooseFragmentElement);
                }
                else
                {
                    parse2003SP1ChooseFragment(manifest, xmlToEdit, chooseFragmentListTmp, chooseFragmentElement);
                }
            }

            xmlToEdit.ChooseFragmentList = chooseFragmentListTmp;

            return;
        }

        /// <summary>
        /// Builds one ChooseFragment per chooseFragment element, with Parent set to . when the
        /// parent attribute is empty. Child attributeName elements become attributes through
        /// buildAttributeByData, and all other element children are deep copies, kept in document
        /// order. Text and comment children are skipped.
        /// </summary>
        private static void parse2003ChooseFragment(Manifest manifest, 
                ArrayList chooseFragmentList, XmlElement chooseFragmentElement)
        {
            string prefix = manifest.XsfPrefix;

            string parent = chooseFragmentElement.GetAttribute("parent");
            if (parent.Length <= 0)
            {
                parent = ".";
            }

            ChooseFragment chooseFragment = new ChooseFragment();
            chooseFragment.Parent = parent;

            ArrayList xmlNodeListTmp = new ArrayList();
            foreach (XmlNode chooseFragmentdataNode in chooseFragmentElement.ChildNodes)
            {
                if (chooseFragmentdataNode is XmlElement)
                {
                    XmlElement chooseFragmentdataElement = (XmlElement)chooseFragmentdataNode;
                    if (chooseFragmentdataElement.Name.Equals(
                                        NamespaceUtil.toFullName(prefix, "attributeName")) )
                    {
                        XmlAttribute xmlAttribute = buildAttributeByData(chooseFragmentdataElement, manifest);
                        xmlNodeListTmp.Add(xmlAttribute);
                    }
                    else
                    {
                        xmlNodeListTmp.Add(chooseFragmentdataElement.CloneNode(true));
                    }
                }
            }

            chooseFragment.XmlNodeList = xmlNodeListTmp;

            chooseFragmentList.Add(chooseFragment);
        }

        /// <summary>
        /// Turns one chooseFragment into one ChooseFragment per element level between the
        /// innerFragment target and the chooseFragment, innermost first. Example: for
        /// chooseFragment &gt; a &gt; b with innerFragment a/b and parent p, the first record has
        /// Parent p/a and a copy of b. The second has Parent p/. and a copy of a that contains b.
        /// Every record also carries each attributeName child as an attribute.
        /// </summary>
        private static void parse2003SP1ChooseFragment(Manifest manifest, XmlToEdit xmlToEdit, 
            ArrayList chooseFragmentList, XmlElement chooseFragmentElement)
        {
            string prefix = manifest.XsfPrefix;

            string parent = chooseFragmentElement.GetAttribute("parent");
            string xpath = chooseFragmentElement.GetAttribute("innerFragment");
            // An empty innerFragment is an error, except for the replace component, which uses the
            // chooseFragment's first element child.
            if (xpath.Length <= 0)
            {
                if (!xmlToEdit.Component.Equals(JetConstant.CMP_xReplace))
                {
                    throw new ObtaLioException("No innerFragment.", "XXP05");
                }
                else
                {
                    xpath = "./*";
                }
            }

            XmlNodeList dataNodeList = DOMUtil.selectNodes(chooseFragmentElement, xpath, 0, manifest.NsResolver);

            if (dataNodeList.Count <= 0)
            {
                throw new ObtaLioException("No innerFragment data.", "XXP07");
            }

            // Only the first match is used. It must be an element and a descendant of the
            // chooseFragment, otherwise XXP08 or XXP09 is thrown.
            XmlNode dataNode = dataNodeList[0];
            if (!(dataNode is XmlElement))
            {
                throw new ObtaLioException("Invalidate innerFragment: " + xpath, "XXP08");
            }

            XmlElement dataElement = (XmlElement)dataNode;
            if (!isParentElement(chooseFragmentElement, dataElement))
            {
                throw new ObtaLioException("Invalidate innerFragment: " + xpath, "XXP09");
            }

            // Each pass moves one level up, and the loop ends on reaching the chooseFragment
            // itself, which the isParentElement check has already confirmed as an ancestor.
            while (!dataElement.Equals(chooseFragmentElement))
            {
                ChooseFragment chooseFragment = new ChooseFragment();
                if (parent.Length > 0)
                {
                    if (xpath != null && xpath.Length > 0)
                    {
                        chooseFragment.Parent = parent + "/" + getParentPath(chooseFragmentElement, dataElement);
                    }
                    else
                    {
                        chooseFragment.Parent = parent;
                    }
                }
                else
                {
                    // Without a parent attribute, Parent is the path relative to the
                    // chooseFragment, e.g. a for b and . for a.
                    chooseFragment.Parent = getParentPath(chooseFragmentElement, dataElement);
                }

                ArrayList xmlNodeListTmp = new ArrayList();
                foreach (XmlNode chooseFragmentdataNode in chooseFragmentElement.ChildNodes)
                {
                    if (chooseFragmentdataNode is XmlElement)
                    {
                        XmlElement chooseFragmentdataElement = (XmlElement)chooseFragmentdataNode;
                        if (chooseFragmentdataElement.Name.Equals(
                                            NamespaceUtil.toFullName(prefix, "attributeName")))
                        {
                            XmlAttribute xmlAttribute = buildAttributeByData(chooseFragmentdataElement, manifest);
                            xmlNodeListTmp.Add(xmlAttribute);
                        }
                    }
                }

                xmlNodeListTmp.Add(dataElement.CloneNode(true));

                chooseFragment.XmlNodeList = xmlNodeListTmp;

                chooseFragmentList.Add(chooseFragment);

                dataElement = (XmlElement)dataElement.ParentNode;
            }
        }

        /// <summary>
        /// Builds a ChooseFragment the same way as parse2003ChooseFragment, but with the given
        /// Parent, and returns it instead of adding it to a list.
        /// </summary>
        private static ChooseFragment buildChooseFragment(Manifest manifest,
                            XmlElement chooseFragmentElement, string parent)
        {
            string prefix = manifest.XsfPrefix;

            ChooseFragment chooseFragment = new ChooseFragment();
            chooseFragment.Parent = parent;

            ArrayList xmlNodeListTmp = new ArrayList();
            foreach (XmlNode chooseFragmentDataNode in chooseFragmentElement.ChildNodes)
            {
                if (chooseFragmentDataNode is XmlElement)
                {
                    XmlElement chooseFragmentdataElement = (XmlElement)chooseFragmentDataNode;
                    if (chooseFragmentdataElement.Name.Equals(
                                        NamespaceUtil.toFullName(prefix, "attributeName")))
                    {
                        XmlAttribute xmlAttribute = buildAttributeByData(chooseFragmentdataElement, manifest);
                        xmlNodeListTmp.Add(xmlAttribute);
                    }
                    else
                    {
                        xmlNodeListTmp.Add(chooseFragmentdataElement.CloneNode(true));
                    }
                }
            }

            chooseFragment.XmlNodeList = xmlNodeListTmp;

            return chooseFragment;
        }

        /// <summary>
        /// Creates an attribute on the manifest document from an attributeName element's attribute
        /// and value. A plain name takes the resolver's default-namespace URI when one is defined
        /// and no namespace otherwise. A prefixed name such as p:x needs a prefix the resolver
        /// knows, else XXP03; more separators throw XXP04 and an empty name throws XXP02. An absent
        /// value gives an empty attribute value.
        /// </summary>
        private static XmlAttribute buildAttributeByData(
                    XmlElement attrDataElement, Manifest manifest)
        {
            XmlAttribute xmlAttribute = null;
            string name = attrDataElement.GetAttribute("attribute");
            string value = attrDataElement.GetAttribute("value");
            if (name.Length <= 0)
            {
                throw new ObtaLioException("attributeData no name", "XXP02");
            }

            XmlDocument doc = manifest.Doc;

            StringTokenizer st = new StringTokenizer(name, ":");

            if (st.Count == 1)
            {
                string uri = manifest.NsResolver.GetURI("");
                if (uri != null)
                {
                    xmlAttribute = doc.CreateAttribute(name, uri);
                    xmlAttribute.Value = value;
                }
                else
                {
                    xmlAttribute = doc.CreateAttribute(name);
                    xmlAttribute.Value = value;
                }
            }
            else if (st.Count == 2)
            {
                string prefAttrName = st.NextToken();

                name = st.NextToken();

                string uri = manifest.NsResolver.GetURI(prefAttrName);
                if (uri == null)
                {
                    throw new ObtaLioException("attributeData name used invalidate namespace", "XXP03");
                }

                xmlAttribute = doc.CreateAttribute(prefAttrName, name, uri);
                xmlAttribute.Value = value;
            }
            else
            {
                throw new ObtaLioException("attributeData error format", "XXP04");
            }

            return xmlAttribute;
        }

        /// <summary>
        /// Returns true when parentElement is a proper ancestor of childElement. The walk stops
        /// with false at the first non-element ancestor, such as the document node, and an element
        /// is never counted as its own ancestor.
        /// </summary>
        private static bool isParentElement(XmlElement parentElement, XmlElement childElement)
        {
            XmlNode parentNode = childElement.ParentNode;

            while (parentNode != null)
            {
                if (parentNode is XmlElement)
                {
                    if (parentNode.Equals(parentElement))
                    {
                        return true;
                    }

                    parentNode = parentNode.ParentNode;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the slash-separated qualified names, prefixes included, of the elements strictly
        /// between chooseFragmentElement and dataElement, outermost first. For chooseFragment &gt;
        /// a &gt; b &gt; c with dataElement c it returns a/b. When dataElement is a direct child it
        /// returns . rather than an empty string. dataElement must lie below chooseFragmentElement,
        /// as isParentElement checks beforehand.
        /// </summary>
        private static string getParentPath(XmlElement chooseFragmentElement, XmlElement dataElement)
        {
            StringBuilder parentPath = new StringBuilder();

            XmlElement parentElement = (XmlElement)dataElement.ParentNode;
            while (!parentElement.Equals(chooseFragmentElement))
            {
                parentPath.Insert(0, "/" + parentElement.Name);

                parentElement = (XmlElement)parentElement.ParentNode;
            }

            // Every segment was inserted with a leading slash, so only the first one needs
            // removing.
            if (parentPath.Length > 0)
            {
                if (parentPath[0] == '/')
                {
                    parentPath.Remove(0, 1);
                }
            }
            else
            {
                parentPath.Append(".");
            }

            return parentPath.ToString();
        }
    }
}
