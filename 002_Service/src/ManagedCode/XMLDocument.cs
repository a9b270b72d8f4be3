/*
 * Presents a System.Xml XmlDocument to form code through the InfoPath semi-trust MSXML-style
 * document interfaces. Each create method builds a detached .NET node from the wrapped document
 * and hands it to the matching wrapper factory, together with the form and the current namespace
 * resolver. Node-level members forward to an inner XMLNode built over the same document, so load,
 * loadXML and Update must rebuild or refresh that inner node whenever the document or resolver
 * changes. Many MSXML-only members are inert, and equality follows the wrapped XmlNode rather than
 * the wrapper instance.
 */
using System;
using System.Xml;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.ManagedCode {
	// XMLDocument is the equivelent of the .Net XmlDocument
	//Because the COM's XMLDocument and XMLNode are different interpretations, so can't unify the implementations.
	public class XMLDocument : IDOMNode, DOMNode, IXMLDOMDocument3, IXMLDOMDocument2, IXMLDOMDocument, IXMLDOMNode {
		private Form form;
		private XmlDocument xmlDoc;
		/// <summary>
		/// Replaced by a new resolver on every successful load; wrappers created earlier still hold
		/// the previous resolver object, while later ones get the new one.
		/// </summary>
		private XmlNamespaceManager nsResolver;
		/// <summary>
		/// Target of every IXMLDOMNode member below; it must wrap the same document and resolver as
		/// the fields above.
		/// </summary>
		private XMLNode node;

		public XMLDocument(Form frm, XmlDocument doc, XmlNamespaceManager resolver) {
			form = frm;
			xmlDoc = doc;
			nsResolver = resolver;
			node = new XMLNode(form, xmlDoc, nsResolver);
		}

		/// <summary>
		/// Repoints this wrapper at another document while keeping the form; the cast throws
		/// InvalidCastException for any node that is not an XmlDocument, and the inner node is
		/// rebuilt so delegated members follow the new document.
		/// </summary>
		public void Update(XmlNode xmlNode, XmlNamespaceManager resolver) {
			xmlDoc = (XmlDocument)xmlNode;
			nsResolver = resolver;
			node = new XMLNode(form, xmlDoc, nsResolver);
        }

		public System.Xml.XmlNode XmlNode { //From IDOMNode
			get { return xmlDoc; }
		}

		/// <summary>
		/// Returns null instead of a wrapper when doc is null, so callers can test the result
		/// rather than meet a null document on first use.
		/// </summary>
		public static XMLDocument createXMLDocument(Form frm, System.Xml.XmlDocument doc, System.Xml.XmlNamespaceManager resolver) {
			if (doc != null) {
				return new XMLDocument(frm, doc, resolver);
			}
			return null;
        }

		/// <summary>
		/// Like the other create methods below, the new node belongs to this document but is not
		/// yet in the tree; callers attach it with appendChild or insertBefore.
		/// </summary>
		public IXMLDOMAttribute createAttribute(string name) {
			System.Xml.XmlAttribute attr = xmlDoc.CreateAttribute(name);
			return XMLAttribute.createXMLAttribute(form, attr, nsResolver);
		}

		public IXMLDOMElement createElement(string tagName) {
			System.Xml.XmlElement elem = xmlDoc.CreateElement(tagName);
			return XMLElement.createXMLElement(form, elem, nsResolver);
		}

		public IXMLDOMCDATASection createCDATASection(string data) {
			System.Xml.XmlCDataSection cdElem = xmlDoc.CreateCDataSection(data);
			return XMLCDATASection.createXMLCDATASection(form, cdElem, nsResolver);
		}

		public IXMLDOMText createTextNode(string data) {
			System.Xml.XmlText txtElem = xmlDoc.CreateTextNode(data);
			return XMLText.createXMLText(form, txtElem, nsResolver);
		}

		public IXMLDOMComment createComment(string data) {
			System.Xml.XmlComment cmtElem = xmlDoc.CreateComment(data);
			return XMLComment.createXMLComment(form, cmtElem, nsResolver);
		}

		public IXMLDOMDocumentFragment createDocumentFragment() {
			System.Xml.XmlDocumentFragment df = xmlDoc.CreateDocumentFragment();
			return XMLDocumentFragment.createXMLDocumentFragment(form, df, nsResolver);
		}

		public IXMLDOMEntityReference createEntityReference(string name) {
			System.Xml.XmlEntityReference er = xmlDoc.CreateEntityReference(name);
			return XMLEntityReference.createXMLEntityReference(form, er, nsResolver);
        }


		public IXMLDOMProcessingInstruction createProcessingInstruction(string target, string data) {
			System.Xml.XmlProcessingInstruction pi = xmlDoc.CreateProcessingInstruction(target, data);
			return XMLProcessingInstruction.createXMLProcessingInstruction(form, pi, nsResolver);
		}

		/// <summary>
		/// The type is matched against both the DOMNodeType value and the boxed int code, because a
		/// boxed enum never equals a boxed int and callers may pass either; for example an int 1
		/// fails the first test and passes the second, creating an element. A code of another boxed
		/// type, such as a long, or any unlisted value falls through to null.
		/// </summary>
		public IXMLDOMNode createNode(object type, string name, string namespaceURI) {
			if (type.Equals(DOMNodeType.NODE_ELEMENT) || type.Equals(1)) {
				System.Xml.XmlElement elem = (XmlElement)xmlDoc.CreateNode(XmlNodeType.Element, name, namespaceURI);
				return XMLElement.createXMLElement(form, elem, nsResolver);
			} else if (type.Equals(DOMNodeType.NODE_ATTRIBUTE) || type.Equals(2)) {
				System.Xml.XmlAttribute xmlAttr = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, name, namespaceURI);
				return XMLAttribute.createXMLAttribute(form, xmlAttr, nsResolver);
			} else if (type.Equals(DOMNodeType.NODE_TEXT) || type.Equals(3)) {
				System.Xml.XmlText xmlText = (XmlText)xmlDoc.CreateNode(XmlNodeType.Text, name, namespaceURI);
				return XMLText.createXMLText(form, xmlText, nsResolver);
			} else if (type.Equals(DOMNodeType.NODE_CDATA_SECTION) || type.Equals(4)) { //seems have compatible issue in office
				System.Xml.XmlCDataSection cdataElem = (XmlCDataSection)xmlDoc.CreateNode(XmlNodeType.CDATA, name, namespaceURI);
				return XMLCDATASection.createXMLCDATASection(form, cdataElem, nsResolver);
			} else if (type.Equals(DOMNodeType.NODE_ENTITY_REFERENCE) || type.Equals(5)) {
				System.Xml.XmlEntityReference erefElem = (XmlEntityReference)xmlDoc.CreateNode(XmlNodeType.EntityReference, name, namespaceURI);
				return XMLEntityReference.createXMLEntityReference(form, erefElem, nsResolver);
			} else if (type.Equals(DOMNodeType.NODE_ENTITY) || type.Equals(6)) {
				System.Xml.XmlEntity entElem = (XmlEntity)xmlDoc.CreateNode(XmlNodeType.Entity, name, namespaceURI);
				return XMLEntity.createXMLEntity(form, entElem, nsResolver);
			} else if (type.Equals(DOMNodeType.NODE_PROCESSING_INSTRUCTION) || type.Equals(7)) {
				System.Xml.XmlProcessingInstruction pis = (XmlProcessingInstruction)xmlDoc.CreateNode(XmlNodeType.ProcessingInstruction, name, namespaceURI);
				return XMLProcessingInstruction.createXMLProcessingInstruction(form, pis, nsResolver);
			} else if (type.Equals(DOMNodeType.NODE_COMMENT) || type.Equals(8)) {
				System.Xml.XmlComment comment = (XmlComment)xmlDoc.CreateNode(XmlNodeType.Comment, name, namespaceURI);
				return XMLComment.createXMLComment(form, comment, nsResolver);
			} else if (type.Equals(DOMNodeType.NODE_DOCUMENT) || type.Equals(9)) {
				// The local name shadows the field, so the field is reached through this; the new
				// document is separate from the wrapped one but receives this document's resolver.
				System.Xml.XmlDocument xmlDoc = (XmlDocument)this.xmlDoc.CreateNode(XmlNodeType.Document, name, namespaceURI);
				return XMLDocument.createXMLDocument(form, xmlDoc, nsResolver);
			} else if (type.Equals(DOMNodeType.NODE_DOCUMENT_FRAGMENT) || type.Equals(11)) { //seems has compatible issue
				System.Xml.XmlDocumentFragment xmlDF = (XmlDocumentFragment)xmlDoc.CreateNode(XmlNodeType.DocumentFragment, name, namespaceURI);
				return XMLDocumentFragment.createXMLDocumentFragment(form, xmlDF, nsResolver);
			} else if (type.Equals(DOMNodeType.NODE_DOCUMENT_TYPE) || type.Equals(10)) { //seems has compatible issue
				System.Xml.XmlDocumentType xmlDocType = (XmlDocumentType)xmlDoc.CreateNode(XmlNodeType.DocumentType, name, namespaceURI);
				return XMLDocumentType.createXMLDocumentType(form, xmlDocType, nsResolver);
			} else if (type.Equals(DOMNodeType.NODE_NOTATION) || type.Equals(12)) {
				System.Xml.XmlNotation xmlNotation = (XmlNotation)xmlDoc.CreateNode(XmlNodeType.Notation, name, namespaceURI);
				return XMLNotation.createXMLNotation(form, xmlNotation, nsResolver);
			}
			return null;
		}

		/// <summary>
		/// Matches on the qualified tag name anywhere in the document and wraps the resulting
		/// XmlNodeList.
		/// </summary>
		public DOMNodeList getElementsByTagName(string tagName) {
			System.Xml.XmlNodeList nodeList = xmlDoc.GetElementsByTagName(tagName);
			return XMLNodeList.createXMLNodeList(form, nodeList, nsResolver);
		}

		public bool load(object xmlSource) {
			try {
				// With no resolver, external DTDs and entities referenced by the source are not
				// fetched during Load.
				xmlDoc.XmlResolver = null;
				if (xmlSource is System.String) {
					String path = (String)xmlSource;
					// A string is a file name: if the manifest folder exists, its top-level files
					// are compared case-insensitively to the whole string, so with a folder
					// holding data.xml a request for Data.XML loads that file's full path; a
					// string with a directory part never matches and is loaded as given.
					if (form.Manifest.Folder != null) {
						System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(form.Manifest.Folder);
						if (dir.Exists) {
							String fileName = ((String)xmlSource).ToLower();
							System.IO.FileInfo[] allFile = dir.GetFiles();
							foreach (System.IO.FileInfo file in allFile) {
								if (file.Name.ToLower().Equals(fileName)) {
									path = file.FullName;
									break;
								}
							}
						}
					}
					xmlDoc.Load(path);
					// The resolver is rebuilt only after Load succeeds, because it is created from
					// the loaded document, and it is pushed into the inner node so XPath queries
					// there see the new prefixes.
					nsResolver = new NamespaceResolver(xmlDoc);
					node.setNsResolver(nsResolver);
					return true;

				} else if (xmlSource is System.Xml.XmlReader) {
					xmlDoc.Load((System.Xml.XmlReader)xmlSource);
					nsResolver = new NamespaceResolver(xmlDoc);
					node.setNsResolver(nsResolver);
					return true;

				} else if (xmlSource is System.IO.TextReader) {
					xmlDoc.Load((System.IO.TextReader)xmlSource);
					nsResolver = new NamespaceResolver(xmlDoc);
					node.setNsResolver(nsResolver);
					return true;

				} else if (xmlSource is System.IO.Stream) {
					xmlDoc.Load((System.IO.Stream)xmlSource);
					nsResolver = new NamespaceResolver(xmlDoc);
					node.setNsResolver(nsResolver);
					return true;

				} else {
					// Unsupported source types return false without touching the document; an
					// exception from any branch is also reported as false rather than thrown.
					return false;
				}
			} catch (Exception) {
				return false;
			}
		}

		public bool loadXML(string bstrXML) {
			try {
				xmlDoc.XmlResolver = null;
				// Same steps as load, for a string of markup; parse errors show only as a false
				// result, since parseError always returns null.
				xmlDoc.LoadXml(bstrXML);
				nsResolver = new NamespaceResolver(xmlDoc);
				node.setNsResolver(nsResolver);
				return true;
			} catch (Exception) {
				return false;
			}
		}

		public IXMLDOMElement documentElement {
			get { 
				// A new wrapper is built on each read, so two reads give different objects that
				// still compare equal through Equals; the setter discards its value.
				return XMLElement.createXMLElement(form, xmlDoc.DocumentElement, nsResolver); 
			}
			set { }
		}

		public IXMLDOMImplementation implementation {
			get {
				return XMLImplementation.createXMLImplementation(form, xmlDoc.Implementation);
            }
		}

		public IXMLDOMDocumentType doctype {
			get {
				return XMLDocumentType.createXMLDocumentType(form, xmlDoc.DocumentType, nsResolver);
			}
		}

		/// <summary>
		/// abort, nodeFromID, save and the MSXML settings that follow are inert: getters return
		/// fixed values (async false, readyState 0, url null), setters discard their input, and
		/// save writes nothing.
		/// </summary>
		public void abort() {
		}

		public IXMLDOMNode nodeFromID(string idString) {
			return null;
		}

		public void save(object destination) {
		}

		public bool async {
			get { return false; }
			set { }
		}

		public object ondataavailable {
			get { return null; }
			set { }
		}

		public object onreadystatechange {
			get { return null; }
			set { }
		}

		public object ontransformnode {
			get { return null; }
			set { }
		}

		public IXMLDOMParseError parseError {
			get { return null; }
			set { }
        }

		public bool preserveWhiteSpace {
			get { return false; }
			set { }
		}

		public int readyState {
			get { return 0; }
			set { }
		}

		public bool resolveExternals {
			get { return false; }
			set { }
		}

		public string url {
			get { return null; }
			set { }
        }

		public bool validateOnParse {
			get { return false; }
			set { }
        }

		#region IXMLDOMNode Segment

		/// <summary>
		/// Members in this region forward to the inner XMLNode, which wraps this same document
		/// object, so they act with the document node as their context.
		/// </summary>
		public IXMLDOMNode selectSingleNode(string queryString) {
			return node.selectSingleNode(queryString);
		}

		public IXMLDOMNode cloneNode(bool deep) {
			return node.cloneNode(deep);
		}

		public IXMLDOMNode appendChild(IXMLDOMNode newChild) {
			return node.appendChild(newChild);
		}

		public IXMLDOMNode removeChild(IXMLDOMNode childNode) {
			return node.removeChild(childNode);
		}

		public string text {
			get { return node.text; }
			set { node.text = value; }
		}

		// The IXMLDOMNode's xml property is different from From's getDOM()'s xml property
		public string xml {
			get { return node.xml; }
		}

		public string nodeName {
			get { return node.nodeName; }
		}

		public string prefix {
			get { return node.prefix; }
		}

		public object nodeValue {
			get { return node.nodeValue; }
			// Concatenation with an empty string stores the value as text: 5 becomes "5" and null
			// becomes an empty string.
			set { node.nodeValue = "" + value; }
		}

		public IXMLDOMDocument ownerDocument {
			get { return node.ownerDocument;
			}
		}

		public string baseName {
			get { return node.baseName; }
		}

		public string namespaceURI {
			get { return node.namespaceURI; }
		}

		public IXMLDOMNamedNodeMap attributes {
			get { return node.attributes; }
        }

		public DOMNodeList childNodes {
			get { return node.childNodes; }
		}

		public DOMNodeList selectNodes(string queryString) {
			return node.selectNodes(queryString);
		}

		public bool hasChildNodes() {
			return node.hasChildNodes();
		}

		public IXMLDOMNode lastChild {
			get { return node.lastChild; }
		}

		public IXMLDOMNode parentNode {
			get { return node.parentNode; }
		}

		public IXMLDOMNode nextSibling {
			get { return node.nextSibling; }
		}

		public IXMLDOMNode previousSibling {
			get { return node.previousSibling; }
        }

		public bool parsed {
			get { return node.parsed; }
		}

		public IXMLDOMNode firstChild {
			get { return node.firstChild; }
		}

		public IXMLDOMNode insertBefore(IXMLDOMNode newChild, object refChild) {
			return node.insertBefore(newChild, refChild);
		}

		public IXMLDOMNode replaceChild(IXMLDOMNode newChild, IXMLDOMNode oldChild) {
			return node.replaceChild(newChild, oldChild);
		}		

		public object dataType {
			get {
				return node.dataType;
			}
			set {
				node.dataType = value;
			}
		}

		public IXMLDOMNode definition {
			get {
				return node.definition;
			}
		}

		public DOMNodeType nodeType {
			get {
				return node.nodeType;
			}
		}

		public object nodeTypedValue {
			get {
				return node.nodeTypedValue;
			}
			set {
				node.nodeTypedValue = value;
			}
		}

		public string nodeTypeString {
			get {
				return node.nodeTypeString;
			}
		}

		public bool specified {
			get {
				return node.specified;
			}
		}

		public string transformNode(IXMLDOMNode stylesheet) {
			return node.transformNode(stylesheet);
		}

		public void transformNodeToObject(IXMLDOMNode stylesheet, object outputObject) {
			node.transformNodeToObject(stylesheet, outputObject);
		}

		#endregion

		/// <summary>
		/// No property has any effect and every property reads as null; namespace prefixes come
		/// instead from the resolver rebuilt on each load.
		/// </summary>
		public void setProperty(string name, object value) {
        }

		public object getProperty(string name) {
			return null;
		}

		/// <summary>
		/// Only wrappers exposing IDOMNode can be imported, since the underlying XmlNode is needed;
		/// the copy is owned by this document but not attached, and any other implementation yields
		/// null. The parameter shadows the inner node field.
		/// </summary>
		public IXMLDOMNode importNode(IXMLDOMNode node, bool deep) {
			if (node is IDOMNode) {
				System.Xml.XmlNode xmlNode = ((IDOMNode)node).XmlNode;
				System.Xml.XmlNode newNode = xmlDoc.ImportNode(xmlNode, deep);
				return XMLNode.createXMLNode(form, newNode, nsResolver);
			}
			return null;
        }

		/// <summary>
		/// The validation members return null and do no schema checking.
		/// </summary>
		public IXMLDOMParseError validateNode(IXMLDOMNode node) {
			return null;
		}

		public XMLSchemaCache namespaces {
			get { return null; }
		}

		public object schemas {
			get { return null; }
			set { }
		}

		public IXMLDOMParseError validate() {
			return null;
		}

		/// <summary>
		/// Two wrappers are equal when they wrap equal underlying XmlNode objects, so wrappers of
		/// different classes over one node compare equal; GetHashCode uses the same node to stay
		/// consistent.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj is IDOMNode) {
				IDOMNode other = (IDOMNode)obj;
				if (other.XmlNode.Equals(this.XmlNode)) {
					return true;
				} else {
					return false;
				}
			} else {
				return false;
			}
		}
		public override int GetHashCode() {
			return XmlNode.GetHashCode();
		}
    }
}
