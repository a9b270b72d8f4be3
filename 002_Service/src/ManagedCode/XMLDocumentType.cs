/*
 * Wraps a System.Xml document type declaration so it can be handed out as a DOM document-type
 * node. The name, entities and notations members read the wrapped declaration directly. Entities
 * and notations build a new named node map on each read. Every generic node member is passed to an
 * inner XMLNode built over the same declaration. Update replaces the wrapped node and rebuilds
 * that inner node so the two always refer to the same declaration. Equality and hashing use the
 * underlying XmlNode, so two wrappers over one declaration compare equal.
 */
using System;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using System.Xml;

namespace BravoRo.Service.ManagedCode{
	/// <summary>
	/// Summary description for XMLDocumentType.
	/// </summary>
	public class XMLDocumentType :  IDOMNode,
		Microsoft.Office.Interop.InfoPath.SemiTrust.DOMNode,
		Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMDocumentType,
		Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode{
        
		/// <summary>
		/// The form handed to every wrapper this instance builds, including the inner node and the
		/// named node maps.
		/// </summary>
		private Form form;
		private XmlDocumentType xmlDocType;
		private XmlNamespaceManager nsResolver;

		/// <summary>
		/// Receives all generic node members, so it must be rebuilt whenever xmlDocType changes, as
		/// Update does.
		/// </summary>
		XMLNode node;
		public XMLDocumentType(Form frm,XmlDocumentType docType,XmlNamespaceManager resolver)
		{
			form = frm;
			xmlDocType = docType;
			nsResolver = resolver;
			node = new XMLNode(form,xmlDocType,resolver);
		}


		public void Update(XmlNode xmlNode, XmlNamespaceManager resolver)
		{
			// The cast throws InvalidCastException if the node passed is not a document type. The
			// form from construction is kept unchanged.
			this.xmlDocType = (XmlDocumentType)xmlNode;
            this.nsResolver = resolver;
			node = new XMLNode(form,xmlDocType,resolver);
        }

		public XmlNode XmlNode{
			get{
				return xmlDocType;
			}
		}


		/// <summary>
		/// Returns null for a null declaration, so a document without a DOCTYPE maps to null
		/// instead of to a wrapper over nothing.
		/// </summary>
		public static XMLDocumentType createXMLDocumentType(Form frm,XmlDocumentType docType,XmlNamespaceManager resolver){
			if(docType!=null){
				return new XMLDocumentType(frm,docType,resolver);
			}
			
			return null;
		}


		#region IXMLDOMDocumentType Members
		public string name	{
			get{
				return xmlDocType.Name;
			}
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNamedNodeMap entities	{
			get{
				// A new map wrapper is built on every read, so callers should not expect the same
				// object back from two reads.
				return XMLDOMNamedNodeMap.createXMLDOMNamedNodeMap(form,xmlDocType.Entities,nsResolver);
			}
		}


		public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNamedNodeMap notations	{
			get{
				return XMLDOMNamedNodeMap.createXMLDOMNamedNodeMap(form,xmlDocType.Notations,nsResolver);
			}
		}


		#endregion


		#region IXMLDOMNode Members
		public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode selectSingleNode(string queryString){
			return node.selectSingleNode(queryString);
		}


		public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode cloneNode(bool deep){
			return node.cloneNode(deep);
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode appendChild(Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode newChild){
			return node.appendChild(newChild);
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode removeChild(Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode childNode){
			return node.removeChild(childNode);
		}


		public string text{
			get{
				return node.text;
			}
			set{
				node.text = value;
			}
		}


		public string xml{
			get{
				return node.xml;
			}
		}

		public string nodeName{
			get{
				return node.nodeName;
			}
		}

		public string prefix{
			get{
				return node.prefix;
			}
		}

		public object nodeValue{
			get{
				return node.nodeValue;
			}
			set{
				// Concatenating with an empty string turns the value into text, and a null value
				// becomes an empty string.
				node.nodeValue = value+"";
			}
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMDocument ownerDocument{
			get{
				return node.ownerDocument;
			}
		}

		public string baseName{
			get{
				return node.baseName;
			}
		}

		public string namespaceURI{
			get{
				return node.namespaceURI;
			}
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNamedNodeMap attributes{
			get{
				return node.attributes;
			}
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.DOMNodeList childNodes{
			get{
				return node.childNodes;
			}
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode firstChild{
			get{
				return node.firstChild;
			}
		}

		public bool hasChildNodes(){
			return node.hasChildNodes();
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode lastChild{
			get{
				return node.lastChild;
			}
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode parentNode{
			get{
				return node.parentNode;
			}
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode nextSibling{
			get{
				return node.nextSibling;
			}
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode previousSibling{
			get{
				return node.previousSibling;
			}
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.DOMNodeList selectNodes(string queryString){
			return node.selectNodes(queryString);
		}

		public bool parsed{
			get{
				return node.parsed;
			}
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode insertBefore(Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode newChild, object refChild){
			return node.insertBefore(newChild, refChild);
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode replaceChild(Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode newChild, Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode oldChild){
			return node.replaceChild(newChild, oldChild);
		}

		public object dataType{
			get{
				return node.dataType;
			}
			set{
				node.dataType=value;
			}
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode definition {
			get {
				return node.definition;
			}
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.DOMNodeType nodeType {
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

		public string transformNode(Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode stylesheet){
			return node.transformNode(stylesheet);
		}

		public void transformNodeToObject(Microsoft.Office.Interop.InfoPath.SemiTrust.IXMLDOMNode stylesheet, object outputObject){
			node.transformNodeToObject(stylesheet,outputObject);
		}

		#endregion

        #region Equals(object obj) ;GetHashCode()
		public override bool Equals(object obj)
		{
			// Any IDOMNode, not only another XMLDocumentType, is compared by its underlying
			// XmlNode. A null obj fails the type test and gives false.
			if(obj is IDOMNode){
				IDOMNode other = (IDOMNode)obj;
				if(other.XmlNode.Equals(this.XmlNode)){
					return true;
				}else{
					return false;
				}
			}else{
				return false;
			}
		}
		public override int GetHashCode(){
			// The hash agrees with Equals because both use the wrapped XmlNode.
			return this.XmlNode.GetHashCode();
        }
        #endregion
	}
}
