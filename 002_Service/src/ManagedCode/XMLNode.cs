/*
 * Wraps a System.Xml node behind the IXMLDOMNode interface so that form code can read and change
 * the form's data. Every node handed back goes through createXMLNode, which keeps one wrapper per
 * XmlNode in the form's CodeNodeTable, so reaching the same node again returns the same object.
 * Writes through nodeValue and text are refused while the form is read-only. Otherwise they
 * recalculate calculated fields, run field rules and then fire the after-change dispatch. Child
 * insertion imports nodes that come from other documents and points the caller's wrapper at the
 * imported copy.
 */
using System;
using System.Xml;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.Entity;
using BravoRo.Service.Worker;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO;
using System.Collections;

namespace BravoRo.Service.ManagedCode
{
	/// <summary>
	/// Summary description for XMLNode.
	/// </summary>
	public class XMLNode : DOMNode, BravoRo.Service.ManagedCode.IDOMNode
	{		
		/// <summary>
		/// The form is passed to every wrapper created from this one and to the recalculation, rule
		/// and dispatch workers, so all nodes reached from here share one CodeNodeTable.
		/// </summary>
		private BravoRo.Service.Entity.Form form;
		protected XmlNode xmlNode;
		protected XmlNamespaceManager nsResolver;

        public XMLNode(Form frm, XmlNode node, XmlNamespaceManager resolver)
		{
			this.form = frm;
			this.xmlNode = node;
			this.nsResolver = resolver;
		}

		/// <summary>
		/// Used by appendChild, insertBefore and replaceChild after ImportNode. The caller's
		/// wrapper then refers to the node that is actually in the tree, not to the detached
		/// original.
		/// </summary>
		public void Update(XmlNode xmlNode, XmlNamespaceManager resolver)
		{
			this.xmlNode = xmlNode;
			this.nsResolver = resolver;
		}

		public XmlNode XmlNode
		{
			get
			{
				return this.xmlNode;
			}
			set
			{
				this.xmlNode = value;
			}
		}

		public XmlNamespaceManager NamespaceResolver
		{
			get
			{
				return nsResolver;
			}
			set
			{
				nsResolver = value;
			}
		}        

		/// <summary>
		/// Prefixes in the XPath query must be registered in nsResolver. A query with no match
		/// returns null.
		/// </summary>
		public IXMLDOMNode selectSingleNode(string queryString)
		{
			XmlNode node = xmlNode.SelectSingleNode(queryString, nsResolver);
			return createXMLNode(this.form, node, nsResolver);                       
		}

		/// <summary>
		/// The copy has no parent. It gets its own cached wrapper, keyed on the new XmlNode.
		/// </summary>
		public IXMLDOMNode cloneNode(bool deep)
		{            
			XmlNode node = xmlNode.CloneNode(deep);
			return createXMLNode(this.form, node, nsResolver);
		}

        public IXMLDOMNode appendChild(IXMLDOMNode newChild)
		{
			if (newChild is BravoRo.Service.ManagedCode.IDOMNode)
			{
				BravoRo.Service.ManagedCode.IDOMNode idomNode = (BravoRo.Service.ManagedCode.IDOMNode) newChild;
				XmlNode childNode = idomNode.XmlNode;

				// System.Xml refuses a node owned by another document. Such a child is first
				// detached from its old parent, then deep-imported, and the copy is what gets
				// appended.
				if (childNode.OwnerDocument != xmlNode.OwnerDocument)
				{
					if (childNode.ParentNode != null)
					{
						childNode.ParentNode.RemoveChild(childNode);
					}
					childNode = xmlNode.OwnerDocument.ImportNode(childNode, true);
					idomNode.Update(childNode, nsResolver);
				}

				XmlNode add_result = xmlNode.AppendChild(childNode);
				// Calculated fields are updated after the node is in the tree, so calculations
				// that depend on the new subtree see it.
				FormCalculatedFieldWorker.calculateValueNode(form, add_result);
				return createXMLNode(form, add_result, nsResolver);
			}
			return null;
		}

		public IXMLDOMNode removeChild(IXMLDOMNode childNode)
		{
			if (childNode is BravoRo.Service.ManagedCode.IDOMNode)
			{
				XmlNode xmlChildNode = ((BravoRo.Service.ManagedCode.IDOMNode) childNode).XmlNode;
				XmlNode result = xmlNode.RemoveChild(xmlChildNode);
				// The recalculation receives the node after it has left the tree.
				FormCalculatedFieldWorker.calculateValueNode(form, result);
				return createXMLNode(form, result, nsResolver);
			}
			return null;
		}

		public object nodeValue
		{
			get
			{
				return xmlNode.Value;
			}
			set
			{
				// The read-only check runs before any change, so a refused write leaves the node
				// and all dependent values untouched.
				if (form.IsDomReadonly)
				{
					throw new ObtaLioException("ObtaLio Service cannot update the data, because the form is currently read-only.", "DOMNode.nodeValue");
				}
				// Convert.ToString turns a non-string value into text: 5 becomes "5", and null
				// becomes an empty string.
				xmlNode.Value = Convert.ToString(value);
				// The order matters: calculated fields are updated first, so rules and
				// after-change handlers see the recalculated values.
				FormCalculatedFieldWorker.calculateValueNode(form, xmlNode);
				FormRuleFieldWorker.runRule(form, xmlNode);
                FormCodeDispatchWorker.OnValueNodeAfterChange(form, xmlNode);				
			}
		}

		public string text
		{
			get
			{
				return xmlNode.InnerText;				
			}
			set
			{
				if (form.IsDomReadonly)
				{
					throw new ObtaLioException("ObtaLio Service cannot update the data, because the form is currently read-only.", "DOMNode.text");
				}
				xmlNode.InnerText = value;
                // The base64 check runs right after the new text is stored and before
                // calculations, rules and the after-change dispatch. Only the text setter does
                // this; nodeValue skips it.
                BravoRo.Service.Util.FormUtil.checkChangedBase64Node(form, xmlNode);
				FormCalculatedFieldWorker.calculateValueNode(form, xmlNode);
				FormRuleFieldWorker.runRule(form, xmlNode);
                FormCodeDispatchWorker.OnValueNodeAfterChange(form, xmlNode);				
			}
		}

		public string xml
		{
			get
			{
				string outerXML = null;
				// For a document or an element, OuterXml is read between building a JetIdCache
				// over the root element and calling its reset. Other node kinds are serialized
				// directly.
				if (xmlNode is XmlDocument)
				{
					XmlElement docElement = ((XmlDocument) xmlNode).DocumentElement;
                    BravoRo.Service.Util.JetIdCache idCache = new BravoRo.Service.Util.JetIdCache(docElement);
					outerXML = xmlNode.OuterXml;
					idCache.reset();
				}
				else if (xmlNode is XmlElement)
				{
					XmlElement element = (XmlElement) xmlNode;
                    BravoRo.Service.Util.JetIdCache idCache = new BravoRo.Service.Util.JetIdCache(element);
					outerXML = xmlNode.OuterXml;
					idCache.reset();
				}
				else
				{
					outerXML = xmlNode.OuterXml;
				}
				return outerXML;
			}
		}

		public string nodeName
		{
			get
			{
				return xmlNode.Name;
			}
		}

		public string prefix
		{
			get
			{
				return xmlNode.Prefix;
			}
		}

		public IXMLDOMDocument ownerDocument
		{
            // Builds a new XMLDocument wrapper on each call instead of going through
            // createXMLNode, so two reads give two different objects.
            get { return new XMLDocument(form, xmlNode.OwnerDocument, nsResolver); }
		}

		public string baseName
		{
			get
			{
				return xmlNode.LocalName;
			}
		}

		public string namespaceURI
		{
			get
			{
				return xmlNode.NamespaceURI;
			}
		}

		public IXMLDOMNamedNodeMap attributes
		{
			get
			{				
                // Builds a new map on each read, with a fresh snapshot of the current attributes.
                return new XMLDOMNamedNodeMap(form, xmlNode.Attributes, nsResolver);
			}
		}

		public DOMNodeList childNodes
		{
			get
			{
                return XMLNodeList.createXMLNodeList(form, xmlNode.ChildNodes, nsResolver);
			}
		}

		public IXMLDOMNode firstChild
		{
			get
			{
                return createXMLNode(form, xmlNode.FirstChild, nsResolver);
			}
		}

		public bool hasChildNodes()
		{           
			return xmlNode.HasChildNodes;
		}

		public IXMLDOMNode lastChild
		{
			get
			{
				return createXMLNode(form, xmlNode.LastChild, nsResolver);
			}
		}

		public IXMLDOMNode parentNode
		{
			get
			{
				return createXMLNode(form, xmlNode.ParentNode, nsResolver);
			}
		}

		public IXMLDOMNode nextSibling
		{
			get
			{
                return createXMLNode(form, xmlNode.NextSibling, nsResolver);
			}
		}

		public IXMLDOMNode previousSibling
		{
			get
			{
				return createXMLNode(form, xmlNode.PreviousSibling, nsResolver);
			}
		}

		/// <summary>
		/// Matches are wrapped as one list. The same namespace manager is used for the query and
		/// for the wrappers it returns.
		/// </summary>
		public DOMNodeList selectNodes(string queryString)
		{
			return XMLNodeList.createXMLNodeList(form, xmlNode.SelectNodes(queryString, nsResolver), nsResolver);			
		}

		public bool parsed
		{
			get
			{
				return true;
			}            
		}

		/// <summary>
		/// Both arguments must wrap System.Xml nodes, otherwise the method does nothing and returns
		/// null. A child from another document is detached and imported, as in appendChild.
		/// Calculated fields are not updated here.
		/// </summary>
		public IXMLDOMNode insertBefore(IXMLDOMNode newChild, object refChild)
		{
			if ((newChild is BravoRo.Service.ManagedCode.IDOMNode) && (refChild is BravoRo.Service.ManagedCode.IDOMNode))
			{
                BravoRo.Service.ManagedCode.IDOMNode newChildXMLNode = (BravoRo.Service.ManagedCode.IDOMNode)newChild;
				BravoRo.Service.ManagedCode.IDOMNode refChildNode = (BravoRo.Service.ManagedCode.IDOMNode) refChild;
				XmlNode childNode = newChildXMLNode.XmlNode;

				if (childNode.OwnerDocument != xmlNode.OwnerDocument)
				{
					if (childNode.ParentNode != null)
					{
						childNode.ParentNode.RemoveChild(childNode);
					}
					childNode = xmlNode.OwnerDocument.ImportNode(childNode, true);
					newChildXMLNode.Update(childNode, nsResolver);
				}

				childNode = xmlNode.InsertBefore(childNode, refChildNode.XmlNode);
				return createXMLNode(form, childNode, nsResolver);
			}
			return null;
		}

		/// <summary>
		/// Returns the wrapper of the node that was replaced. A new child from another document is
		/// imported first, as in appendChild.
		/// </summary>
		public IXMLDOMNode replaceChild(IXMLDOMNode newChild, IXMLDOMNode oldChild)
		{
			if ((newChild is BravoRo.Service.ManagedCode.IDOMNode) && (oldChild is BravoRo.Service.ManagedCode.IDOMNode))
			{
                BravoRo.Service.ManagedCode.IDOMNode newChildXMLNode = (BravoRo.Service.ManagedCode.IDOMNode) newChild;
                BravoRo.Service.ManagedCode.IDOMNode oldChildXMLNode = (BravoRo.Service.ManagedCode.IDOMNode) oldChild;
				XmlNode childNewNode = newChildXMLNode.XmlNode;

				if (childNewNode.OwnerDocument != xmlNode.OwnerDocument)
				{
					if (childNewNode.ParentNode != null)
					{
						childNewNode.ParentNode.RemoveChild(childNewNode);
					}
					childNewNode = xmlNode.OwnerDocument.ImportNode(childNewNode, true);
					newChildXMLNode.Update(childNewNode, nsResolver);
				}

				XmlNode node = xmlNode.ReplaceChild(childNewNode, oldChildXMLNode.XmlNode);
				return createXMLNode(form, node, nsResolver);
			}
			return null;
			
		}

        /// <summary>
        /// Node kinds not listed here, such as whitespace or the XML declaration, give 0.
        /// </summary>
        public DOMNodeType nodeType
		{
			get
			{
				if(xmlNode.NodeType == XmlNodeType.Element)
				{
                    return DOMNodeType.NODE_ELEMENT;
				}
				else if(xmlNode.NodeType == XmlNodeType.Attribute)
				{
                    return DOMNodeType.NODE_ATTRIBUTE;
				}
				else if(xmlNode.NodeType == XmlNodeType.Text)
				{
                    return DOMNodeType.NODE_TEXT;
				}
				else if(xmlNode.NodeType == XmlNodeType.CDATA)
				{
                    return DOMNodeType.NODE_CDATA_SECTION;
				}
				else if(xmlNode.NodeType == XmlNodeType.EntityReference)
				{
                    return DOMNodeType.NODE_ENTITY_REFERENCE;
				}
				else if(xmlNode.NodeType == XmlNodeType.Entity)
				{
                    return DOMNodeType.NODE_ENTITY;
				}
				else if(xmlNode.NodeType == XmlNodeType.ProcessingInstruction)
				{
                    return DOMNodeType.NODE_PROCESSING_INSTRUCTION;
				}
				else if(xmlNode.NodeType == XmlNodeType.Comment)
				{
                    return DOMNodeType.NODE_COMMENT;
				}
				else if(xmlNode.NodeType == XmlNodeType.Document)
				{
                    return DOMNodeType.NODE_DOCUMENT;
				}
				else if(xmlNode.NodeType == XmlNodeType.DocumentType)
				{
                    return DOMNodeType.NODE_DOCUMENT_TYPE;
				}
				else if(xmlNode.NodeType == XmlNodeType.DocumentFragment)
				{
                    return DOMNodeType.NODE_DOCUMENT_FRAGMENT;
				}
				else if(xmlNode.NodeType == XmlNodeType.Notation)
				{
                    return DOMNodeType.NODE_NOTATION;
				}					
				return 0;
			}
		}

		/// <summary>
		/// Only six kinds have a name. CDATA sections, entity references and the rest give an empty
		/// string.
		/// </summary>
		public string nodeTypeString
		{
			get
			{
				if (xmlNode is XmlElement)
				{
					return "element";
				}
				else if (xmlNode is XmlAttribute)
				{
					return "attribute";
				}
				else if (xmlNode is XmlText)
				{
					return "text";
				}
				else if (xmlNode is XmlProcessingInstruction)
				{
					return "processing_instruction";
				}
				else if (xmlNode is XmlComment)
				{
					return "comment";
				}
				else if (xmlNode is XmlDocument)
				{
					return "document";
				}
				return "";
			}
		}

		/// <summary>
		/// Elements report their combined text content, while other nodes report Value, which
		/// System.Xml leaves null for documents.
		/// </summary>
		public object nodeTypedValue
		{
			get
			{
				if (xmlNode is XmlElement)
				{
					return xmlNode.InnerText;
				}
				return xmlNode.Value;
			}
			set
			{
			}
		}

		public object dataType
		{
			get
			{
                return null;
			}
			set
			{
			}
		}

		public IXMLDOMNode definition
		{
			get
			{
				return null;                
			}
			set
			{
			}
		}

		public bool specified
		{
			get
			{
				return false;                                
			}
			
			set
			{
			}
		}

		public void transformNodeToObject(IXMLDOMNode stylesheet, object outputObject)
		{
		}

		/// <summary>
		/// The stylesheet is serialized through its xml property and parsed again, with DTDs parsed
		/// and no resolver, so external references are not fetched. The result is parsed once more
		/// into an XmlDocument, so the output must be well-formed XML with a single root, or Load
		/// throws.
		/// </summary>
		public string transformNode(IXMLDOMNode stylesheet)
		{
            // Load the style sheet.            
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(stylesheet.xml));            
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.DtdProcessing = DtdProcessing.Parse;
            readerSettings.XmlResolver = null;
            XPathDocument doc = new XPathDocument(XmlReader.Create(ms, readerSettings));

            XslTransform xslt = new XslTransform();
            xslt.Load(doc);

            XPathNavigator nav = xmlNode.CreateNavigator();

            MemoryStream newMS = new MemoryStream();
            XmlTextWriter xtw = new XmlTextWriter(newMS, System.Text.Encoding.UTF8);            

            xslt.Transform(nav, null, xtw, null);
            newMS.Seek(0, SeekOrigin.Begin);
            XmlDocument transDoc = new XmlDocument();
            transDoc.XmlResolver = null;
            transDoc.Load(newMS);
            newMS.Close();
            return transDoc.OuterXml;
		}

        /// <summary>
        /// Each XmlNode is wrapped only once per form. Later calls return the stored wrapper, which
        /// keeps wrapper identity and makes Equals and the Hashtable keys agree.
        /// </summary>
        public static DOMNode createXMLNode(Form frm, XmlNode xmlNode, XmlNamespaceManager resolver)
        {
            if (xmlNode != null) {
                // Here the enxist nodeObjects will be retrived from a Hashtable.
                if (frm.CodeNodeTable != null && frm.CodeNodeTable.ContainsKey(xmlNode)) {
                    return (DOMNode) (frm.CodeNodeTable[xmlNode]);
                }
                // Each System.Xml node class is matched to its own wrapper factory. The factories
                // receive the same form and resolver.
                DOMNode nodeObj = null;
                if (xmlNode is XmlElement) {
                    nodeObj = XMLElement.createXMLElement(frm, (XmlElement) xmlNode, resolver);
                } else if (xmlNode is XmlAttribute) {
                    nodeObj = XMLAttribute.createXMLAttribute(frm, (XmlAttribute) xmlNode, resolver);
                } else if (xmlNode is XmlText) {
                    nodeObj = XMLText.createXMLText(frm, (XmlText) xmlNode, resolver);
                } else if (xmlNode is XmlCDataSection) {
                    nodeObj = XMLCDATASection.createXMLCDATASection(frm, (XmlCDataSection) xmlNode, resolver);
                } else if (xmlNode is XmlEntityReference) {
                    nodeObj = XMLEntityReference.createXMLEntityReference(frm, (XmlEntityReference)xmlNode, resolver);
                } else if (xmlNode is XmlEntity) {
                    nodeObj = XMLEntity.createXMLEntity(frm, (XmlEntity) xmlNode, resolver);
                } else if (xmlNode is XmlProcessingInstruction) {
                    nodeObj = XMLProcessingInstruction.createXMLProcessingInstruction(frm, (XmlProcessingInstruction) xmlNode, resolver);
                } else if (xmlNode is XmlComment) {
                    nodeObj = XMLComment.createXMLComment(frm, (XmlComment)xmlNode, resolver);
                } else if (xmlNode is XmlDocument) {
                    nodeObj = XMLDocument.createXMLDocument(frm, (XmlDocument)xmlNode, resolver);
                } else if (xmlNode is XmlDocumentType) {
                    nodeObj = XMLDocumentType.createXMLDocumentType(frm, (XmlDocumentType) xmlNode, resolver);
                } else if (xmlNode is XmlDocumentFragment) {
                    nodeObj = XMLDocumentFragment.createXMLDocumentFragment(frm, (XmlDocumentFragment) xmlNode, resolver);
                } else if (xmlNode is XmlNotation) {
                    nodeObj = XMLNotation.createXMLNotation(frm, (XmlNotation) xmlNode, resolver);
                } else {
                    // An unmatched node kind still gets a table entry, whose value is null. Later
                    // lookups for that node find the key and return null.
                    nodeObj = null;
                }

                if (frm.CodeNodeTable == null) {
                    frm.CodeNodeTable = new Hashtable();
                }
                // The ContainsKey check above keeps Add from seeing a duplicate key.
                frm.CodeNodeTable.Add(xmlNode, nodeObj);
                return nodeObj;
            }
            return null;
        }

        public void setNsResolver(XmlNamespaceManager namespaceManager)
        {
            nsResolver = namespaceManager;
        }

        /// <summary>
        /// Two wrappers are equal when they wrap the same XmlNode. Any object that does not wrap a
        /// System.Xml node is never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is BravoRo.Service.ManagedCode.IDOMNode)
            {
                BravoRo.Service.ManagedCode.IDOMNode node = (BravoRo.Service.ManagedCode.IDOMNode)obj;
                if (node.XmlNode.Equals(this.XmlNode))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Hashes the wrapped node, matching Equals, so equal wrappers land in the same Hashtable
        /// bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return xmlNode.GetHashCode();
        }

	}
}
