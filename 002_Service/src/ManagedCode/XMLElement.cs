/*
 * Wraps a System.Xml XmlElement as an IXMLDOMElement. Attribute operations and the attributes map
 * go straight to the XmlElement, and returned nodes are wrapped again with this wrapper's form and
 * resolver. The remaining IXMLDOMNode members forward to an inner XMLNode over the same element.
 * Update rebuilds that XMLNode so it follows the element. Equals and GetHashCode use the wrapped
 * XmlElement, so any two wrappers over one element compare equal.
 */
using System;
using System.Xml;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.Entity;

namespace BravoRo.Service.ManagedCode
{
	public class XMLElement : IDOMNode, DOMNode, IXMLDOMElement
	{
		private Form form;
		private XmlElement xmlElement;
		private XmlNamespaceManager nsResolver;
		/// <summary>
		/// Delegate for the generic node members, kept on the same XmlElement as xmlElement by both
		/// the constructor and Update.
		/// </summary>
		private XMLNode node;

		public XMLElement(Form frm, XmlElement element, XmlNamespaceManager resolver)
		{
			form = frm;
			xmlElement = element;
			nsResolver = resolver;
			node = new XMLNode(form, xmlElement, nsResolver);
		}

		public void Update(XmlNode xmlNode, XmlNamespaceManager resolver)
		{
			xmlElement = (XmlElement)xmlNode;
			nsResolver = resolver;
			node = new XMLNode(form, xmlElement, nsResolver);
		}

		public XmlNode XmlNode
		{
			get{return xmlElement;}
		}

		/// <summary>
		/// Returns null for a null element instead of a wrapper around nothing.
		/// </summary>
		public static XMLElement createXMLElement(Form frm, XmlElement element, XmlNamespaceManager resolver)
		{
			if(element != null)
				return new XMLElement(frm, element, resolver);
			else
				return null;
		}

		public object getAttribute(string name)
		{
			// XmlElement.GetAttribute returns an empty string, not null, when the attribute is
			// absent, so callers cannot tell a missing attribute from an empty one here.
			return xmlElement.GetAttribute(name);
		}

		public void setAttribute(string name, object attr)
		{
			// The value is stringified first: null becomes an empty string, and 3.5 becomes "3.5"
			// under the current culture's ToString.
			xmlElement.SetAttribute(name, "" + attr);
		}

		public void removeAttribute(string name)
		{
			xmlElement.RemoveAttribute(name);
		}

		public string tagName
		{
			get{return xmlElement.Name;}
		}

		/// <summary>
		/// Only attributes that implement IDOMNode can be unwrapped; any other implementation
		/// yields null and leaves the element unchanged. XmlElement.SetAttributeNode returns the
		/// attribute it replaced, or null if none had that name. The factory therefore returns the
		/// old attribute's wrapper, or null.
		/// </summary>
		public IXMLDOMAttribute setAttributeNode(IXMLDOMAttribute DOMAttribute)
		{
			if(DOMAttribute is IDOMNode)
			{
				IDOMNode node = (IDOMNode)DOMAttribute;
				XmlAttribute attribute = xmlElement.SetAttributeNode((XmlAttribute)node.XmlNode);
				return XMLAttribute.createXMLAttribute(form, attribute, nsResolver);
			}
			return null;
		}

		/// <summary>
		/// Null when the element has no attribute with this name, because the factory passes null
		/// through.
		/// </summary>
		public IXMLDOMAttribute getAttributeNode(string name)
		{
			return XMLAttribute.createXMLAttribute(form, xmlElement.GetAttributeNode(name), nsResolver);
		}

		/// <summary>
		/// Returns the removed attribute wrapped, or null if it was not on this element or the
		/// argument cannot be unwrapped.
		/// </summary>
		public IXMLDOMAttribute removeAttributeNode(IXMLDOMAttribute DOMAttribute)
		{
			if(DOMAttribute is IDOMNode)
			{
				IDOMNode node = (IDOMNode)DOMAttribute;
				XmlAttribute attribute = xmlElement.RemoveAttributeNode((XmlAttribute)node.XmlNode);
				return XMLAttribute.createXMLAttribute(form, attribute, nsResolver);
			}
			return null;
		}

		/// <summary>
		/// XmlElement.GetElementsByTagName matches descendants by qualified name; "*" matches every
		/// descendant element.
		/// </summary>
		public DOMNodeList getElementsByTagName(string tagName)
		{
			XmlNodeList list = xmlElement.GetElementsByTagName(tagName);
			return XMLNodeList.createXMLNodeList(form, list, nsResolver);
		}

		/// <summary>
		/// Built from the element's own attribute collection on every read instead of going through
		/// the inner XMLNode.
		/// </summary>
		public IXMLDOMNamedNodeMap attributes
		{
			get
			{
				XMLDOMNamedNodeMap attributes = XMLDOMNamedNodeMap.createXMLDOMNamedNodeMap(form, xmlElement.Attributes, nsResolver);
				return attributes;
			}
		}

		public void normalize()
		{
		}

		// Implementation for IXMLDOMNode interface
		public IXMLDOMNode selectSingleNode(string queryString)
		{
			return node.selectSingleNode(queryString);
		}

		public IXMLDOMNode cloneNode(bool deep)
		{
			return node.cloneNode(deep); 
		}

		public IXMLDOMNode appendChild(IXMLDOMNode newChild)
		{
			return node.appendChild(newChild);
		}

		public IXMLDOMNode removeChild(IXMLDOMNode childNode)
		{
			return node.removeChild(childNode);
		}

		public string text
		{
			get{return node.text;}
			set{node.text = value;}
		}

		public string xml
		{
			get{ return node.xml; }
		}


		public string nodeName
		{
			get{return node.nodeName;}
		}

		public string prefix
		{
			get{return node.prefix;}
		}

		public object nodeValue
		{
			get{return node.nodeValue;}
			set{node.nodeValue = "" + value;}
		}

		public IXMLDOMDocument ownerDocument
		{
			get{return node.ownerDocument;}
		}

		public string baseName
		{
			get{return node.baseName;}
		}

		public string namespaceURI
		{
			get{return node.namespaceURI;}
		}

		public DOMNodeList childNodes
		{
			get{return node.childNodes;}
		}

		public IXMLDOMNode firstChild
		{
			get{return node.firstChild;}
		}

		public bool hasChildNodes()
		{
			return node.hasChildNodes();
		}

		public IXMLDOMNode lastChild
		{
			get{return node.lastChild;}
		}

		public IXMLDOMNode parentNode
		{
			get{return node.parentNode;}
		}

		public IXMLDOMNode nextSibling
		{
			get{return node.nextSibling;}
		}

		public IXMLDOMNode previousSibling
		{
			get{return node.previousSibling;}
		}

		public DOMNodeList selectNodes(string queryString)
		{
			return node.selectNodes(queryString);
		}

		public bool parsed
		{
			get{return node.parsed;}
		}

		public IXMLDOMNode insertBefore(IXMLDOMNode newChild, Object refChild)
		{
			return node.insertBefore(newChild, refChild);
		}

		public IXMLDOMNode replaceChild(IXMLDOMNode newChild, IXMLDOMNode oldChild)
		{
			return node.replaceChild(newChild, oldChild);
		}

		public object dataType
		{
			get{return node.dataType;}
			set{node.dataType = value;}
		}

		public IXMLDOMNode definition
		{
			get{return node.definition;}
		}

		public DOMNodeType nodeType
		{
			get{return node.nodeType;}
		}

		public object nodeTypedValue
		{
			get{return node.nodeTypedValue;}
			set{node.nodeTypedValue = value;}

		}

		public string nodeTypeString
		{
			get{return node.nodeTypeString;}
		}

		public bool specified
		{
			get{return node.specified;}
		}

		public string transformNode(IXMLDOMNode stylesheet)
		{
			return node.transformNode(stylesheet);
		}

		public void transformNodeToObject(IXMLDOMNode stylesheet, object outputObject)
		{
			node.transformNodeToObject(stylesheet, outputObject);
		}

		/// <summary>
		/// Compares the wrapped nodes, so an XMLElement equals an XMLNode or any other IDOMNode
		/// over the same XmlElement instance.
		/// </summary>
		public override bool Equals(Object obj)
		{
			if(obj is IDOMNode)
			{
				IDOMNode node = (IDOMNode)obj;
				if(node.XmlNode.Equals(XmlNode))
					return true;
				else
					return false;
			}
			return false;
		}

		public override int GetHashCode() {
			return XmlNode.GetHashCode();
		}
	}
}
