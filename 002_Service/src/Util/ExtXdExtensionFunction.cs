/*
 * Methods bound to one form, each taking an argument as an XSLT call passes it; when it is a
 * node-set they use only its first node, mapped back to its XmlNode. An argument that is not a
 * node-set, or an empty set, yields null. GetPSVI and GetMainJetId also return null for nodes
 * outside the form's own document, while GetJetId accepts nodes from any document.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util {
	public class ExtXdExtensionFunction {
		private Form form;

		public ExtXdExtensionFunction(Form frm) {
			form = frm;
		}

        public String GetPSVI(Object param) {
			if (param is XPathNodeIterator) {
                XPathNodeIterator nodeIter = (XPathNodeIterator)param;
				if (nodeIter.MoveNext()) {
					// IHasXmlNode is implemented by navigators over an XmlDocument; a node-set
					// from another source makes this cast throw InvalidCastException.
					XmlNode node = (XmlNode)((IHasXmlNode)nodeIter.Current).GetNode();
					//Ignore nodes that do not belongs to the form DOM tree.
					//Cannot set attribute ID to such node.
					if (node.OwnerDocument != form.XmlDoc) {
						return null;
					}
					// A null lookup gives null; otherwise an entry not yet marked processed is
					// passed to SetFullParsedPSVI before its ID is returned, and both branches
					// return the same ID field.
					ParsedPSVI psviParsed = ParsedPSVI.GetParsedPSVI(form, node);
					if (psviParsed != null) {
						if (psviParsed.PSVIProcessed == false) {
							ParsedPSVI.SetFullParsedPSVI(form, node, psviParsed);
							return psviParsed.ID;
						} else {
							return psviParsed.ID;
						}
                    }
				}
            }
			return null;
        }

		public String GetJetId(Object param) {
			if (param is XPathNodeIterator) {
                XPathNodeIterator nodeIter = (XPathNodeIterator)param;
				if (nodeIter.MoveNext()) {
					XmlNode node = (XmlNode)((IHasXmlNode)nodeIter.Current).GetNode();
					return DOMUtil.getNodeJetId(node);
                }
            }
			return null;
        }

		public String GetMainJetId(Object param) {
			if (param is XPathNodeIterator) {
                XPathNodeIterator nodeIter = (XPathNodeIterator)param;
				if (nodeIter.MoveNext()) {
                    XmlNode node = (XmlNode)((IHasXmlNode)nodeIter.Current).GetNode();
                    if (node.OwnerDocument == form.XmlDoc) {
                        return DOMUtil.getNodeJetId(node);
                    }
                }
            }
			return null;
        }

		public String GetAllowedFileTypes(Object param) {
			if (param is XPathNodeIterator) {
                XPathNodeIterator nodeIter = (XPathNodeIterator)param;
				if (nodeIter.MoveNext()) {
                    XmlNode node = (XmlNode)((IHasXmlNode)nodeIter.Current).GetNode();
                    String path = DOMUtil.getNodePath(node);
					// Only file attachment entries whose item equals this node's path exactly
					// count; the first match supplies the allowed types, and a node with no match
					// returns its own name.
					foreach (XmlToEdit xmlToEdit in form.Manifest.XmlToEditList) {
                        if (xmlToEdit.Component != null && xmlToEdit.Component.Equals(JetConstant.CMP_xFileAttachment)) {
                            if (xmlToEdit.Item.Equals(path)) {
								return xmlToEdit.AllowedFileTypes;
                            }
                        }
                    }
					return node.Name; //not xmlToEdit, the node's name is used as the type, means nothing.
                }
            }
            return null;
        }
    }
}
