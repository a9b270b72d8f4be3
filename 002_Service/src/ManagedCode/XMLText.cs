/*
 * Wraps a System.Xml XmlText as an IXMLDOMText. It holds two inner delegates over the same text
 * node: an XMLNode for the generic node members and an XMLCharacterData for the string-editing
 * members. Update and the constructor rebuild both together so they never point at different
 * nodes. splitText edits the tree and wraps the newly created node with this wrapper's form and
 * resolver. Equality and hashing use the wrapped XmlText.
 */
using System;
using System.Xml;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.Entity;

namespace BravoRo.Service.ManagedCode
{
	public class XMLText :  IDOMNode, DOMNode, IXMLDOMText
	{
		private Form form;
		private XmlText xmlText;
		private XmlNamespaceManager nsResolver;
		private XMLNode node;
		/// <summary>
		/// Handles the IXMLDOMCharacterData members. Edits made through it and reads made through
		/// node see one XmlText, because both are built from xmlText.
		/// </summary>
		private XMLCharacterData charData;

		public XMLText(Form frm, XmlText text, XmlNamespaceManager resolver)
		{
			form = frm;
			xmlText = text;
			nsResolver = resolver;
			node = new XMLNode(form, xmlText, nsResolver);
			charData = new XMLCharacterData(form, xmlText, nsResolver);
		}

		/// <summary>
		/// The node cast happens first. A node that is not XmlText throws InvalidCastException
		/// before any field changes, so the old node, node and charData stay consistent.
		/// </summary>
		public void Update(XmlNode xmlNode, XmlNamespaceManager resolver)
		{
			xmlText = (XmlText)xmlNode;
			nsResolver = resolver;
			node = new XMLNode(form, xmlText, nsResolver);
			charData = new XMLCharacterData(form, xmlText, nsResolver);
		}

		public XmlNode XmlNode
		{
			get{return xmlText;}
		}

		/// <summary>
		/// Returns null for null input; otherwise it returns a new wrapper each call, so two calls
		/// give distinct objects that Equals still treats as equal.
		/// </summary>
		public static XMLText createXMLText(Form frm, XmlText text, XmlNamespaceManager resolver)
		{
			if(text != null)
				return new XMLText(frm, text, resolver);
			else
				return null;
		}

		/// <summary>
		/// XmlText.SplitText keeps the text before offset in this node and moves the rest into a
		/// new sibling inserted right after it. For example, "Hello" split at 2 leaves "He" here
		/// and returns a wrapper around "llo".
		/// </summary>
		public IXMLDOMText splitText(int offset)
		{
			XmlText xText = xmlText.SplitText(offset);
			return createXMLText(form, xText, nsResolver);
		}

		// Implementation for IXMLDOMCharacterData interface
		public string data
		{
			get{return charData.data;}
			set{charData.data = value;}
		}

		public int length
		{
			get{return charData.length;}
		}

		/// <summary>
		/// Offsets and counts here are character positions in data. For "Hello", substringData(1,
		/// 3) gives "ell".
		/// </summary>
		public string substringData(int offset, int count)
		{
			return charData.substringData(offset, count);
		}

		public void appendData(string data)
		{
			charData.appendData(data);
		}

		public void insertData(int offset, string data)
		{
			charData.insertData(offset, data);
		}

		public void deleteData(int offset, int count)
		{
			charData.deleteData(offset, count);
		}

		public void replaceData(int offset, int count, string data)
		{
			charData.replaceData(offset, count, data);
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
			get{return node.xml;}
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
			// Concatenation turns null into an empty string and other values into their ToString
			// form before the inner node stores them.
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

		public IXMLDOMNamedNodeMap attributes
		{
			get{return node.attributes;}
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
		/// Compares wrapped nodes only, so this wrapper equals any IDOMNode over the same XmlText,
		/// including one created after Update or by splitText's factory.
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
