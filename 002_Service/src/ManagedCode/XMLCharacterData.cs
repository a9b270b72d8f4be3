/*
 * Wraps a System.Xml character-data node (text, CDATA, comment and similar) behind the MSXML-style
 * DOM interfaces. Character-data members such as data, length and the offset-based edit methods go
 * straight to the wrapped XmlCharacterData. Node-level members such as navigation, selection,
 * child edits and serialization delegate to an XMLNode built over that same node with the same
 * form and namespace manager. The two views share one underlying node, so edits made through
 * either are seen by both.
 */
using System;
using BravoRo.Service.Util;
using System.Xml;
using Microsoft.Office.Interop.InfoPath.SemiTrust;

namespace BravoRo.Service.ManagedCode
{
	/// <summary> 
	/// Provide with the module of operating xmlnode.
	/// The class's function is parallel to MSXML2:XMLCharaterData
	/// </summary>
	public class XMLCharacterData : IDOMNode, DOMNode, IXMLDOMCharacterData, IXMLDOMNode
	{
        #region Constructor
		/// <summary>
		/// The inner XMLNode is built last because it needs the form, the node and the resolver
		/// already stored in the fields.
		/// </summary>
		public XMLCharacterData(BravoRo.Service.Entity.Form frm, XmlCharacterData characterData, System.Xml.XmlNamespaceManager resolver)
		{
			form = frm;
			xmlCharacterData = characterData;
			nsResolver = resolver;
			node = new XMLNode(form, xmlCharacterData, nsResolver);
		}

		/// <summary>
		/// Repoints this wrapper at another node while keeping the original form; the cast throws
		/// InvalidCastException if xmlNode is not character data. The XMLNode is rebuilt so that
		/// delegated members follow the new node and not the old one.
		/// </summary>
		public void Update(XmlNode xmlNode, System.Xml.XmlNamespaceManager resolver)
		{
			xmlCharacterData = (XmlCharacterData)xmlNode;
			nsResolver = resolver;
			node = new XMLNode(form, xmlCharacterData, nsResolver);
		}
        #endregion

        #region Property

        /// <summary>
        /// Exposes the wrapped System.Xml node; Equals and GetHashCode compare wrappers through it.
        /// </summary>
        public XmlNode XmlNode
        {
            get
            {
                return xmlCharacterData;
            }
        }

		/// <summary>
		/// Returns null for a null node instead of building a wrapper around nothing, so callers
		/// can pass a lookup result straight through.
		/// </summary>
		public static XMLCharacterData createXMLCharacterData(BravoRo.Service.Entity.Form frm, XmlCharacterData characterData, System.Xml.XmlNamespaceManager resolver)
		{
			if (characterData != null)
			{
				return new XMLCharacterData(frm, characterData, resolver);
			}
			else
				return null;
		}
		#endregion

		#region Implements Interface
		/// <summary>
		/// Reads and writes the raw character content of the wrapped node, with no XPath or typing
		/// involved.
		/// </summary>
		public string data
		{
			get
			{
				return this.xmlCharacterData.Data;
			}

			set
			{
				this.xmlCharacterData.Data = value;
			}
		}

		public int length
		{
			get
			{
				return this.xmlCharacterData.Length;
			}
		}

		/// <summary>
		/// Offset and count are in characters of data, as in the System.Xml methods they call; the
		/// edit methods below change the node in place.
		/// </summary>
		public string substringData(int offset, int count)
		{
			return this.xmlCharacterData.Substring(offset, count);
		}

		public void appendData(string data)
		{
			this.xmlCharacterData.AppendData(data);
		}

		public void insertData(int offset, string data)
		{
			this.xmlCharacterData.InsertData(offset, data);
		}

		public void deleteData(int offset, int count)
		{
			this.xmlCharacterData.DeleteData(offset, count);
		}

		public void replaceData(int offset, int count, string data)
		{
			this.xmlCharacterData.ReplaceData(offset, count, data);
		}

		public IXMLDOMNode selectSingleNode(string queryString)
		{
			return this.node.selectSingleNode(queryString);
		}

		/// <summary>
		/// The clone comes from XMLNode, so its result is whatever wrapper that class builds and
		/// not necessarily an XMLCharacterData.
		/// </summary>
		public IXMLDOMNode cloneNode(bool deep)
		{
			return this.node.cloneNode(deep);
		}

		public IXMLDOMNode appendChild(IXMLDOMNode newChild)
		{
			return this.node.appendChild(newChild);
		}

		public IXMLDOMNode removeChild(IXMLDOMNode childNode)
		{
			return this.node.removeChild(childNode);
		}

		public string text
		{
			get
			{
				return this.node.text;
			}

			set
			{
				this.node.text = value;
			}
		}

		public string xml
		{
			get
			{
				return this.node.xml;
			}
		}

		public string nodeName
		{
			get
			{
				return this.node.nodeName;
			}
		}

		public string prefix
		{
			get
			{
				return this.node.prefix;
			}
		}

		public object nodeValue
		{
			get
			{
				return this.node.nodeValue;
			}

			set
			{
				// Concatenating with "" turns the object into a string, and a null value becomes
				// an empty string rather than null.
				node.nodeValue = value + "";
			}
		}

		public IXMLDOMDocument ownerDocument
		{
			get
			{
				return this.node.ownerDocument;
			}
		}

		public string baseName
		{
			get
			{
				return this.node.baseName;
			}
		}
		
		public string namespaceURI
		{
			get
			{
				return this.node.namespaceURI;
			}
		}

		public IXMLDOMNamedNodeMap attributes
		{
			get
			{
				return this.node.attributes;
			}
		}

		public DOMNodeList childNodes
		{
			get
			{
				return this.node.childNodes;
			}
		}

		public IXMLDOMNode firstChild
		{
			get
			{
				return this.node.firstChild;
			}
		}

		public bool hasChildNodes()
		{
			return this.node.hasChildNodes();
		}

		public IXMLDOMNode lastChild
		{
			get
			{
				return this.node.lastChild;
			}
		}

		public IXMLDOMNode parentNode
		{
			get
			{
				return this.node.parentNode;
			}
		}

		public IXMLDOMNode nextSibling
		{
			get
			{
				return this.node.nextSibling;
			}
		}

		public IXMLDOMNode previousSibling
		{
			get
			{
				return this.node.previousSibling;
			}
		}

		public DOMNodeList selectNodes(string queryString)
		{
			return this.node.selectNodes(queryString);
		}
	
		public bool parsed
		{
			get
			{
				return this.node.parsed;
			}
		}

		public IXMLDOMNode insertBefore(IXMLDOMNode newChild, object refChild)
		{
			return this.node.insertBefore(newChild, refChild);
		}

		public IXMLDOMNode replaceChild(IXMLDOMNode newChild, IXMLDOMNode oldChild)
		{
			return this.node.replaceChild(newChild, oldChild);
		}

		public object dataType
		{
			get
			{
				return this.node.dataType;
			}
			
			set
			{
				this.node.dataType = value;
			}
		}

		public IXMLDOMNode definition
		{
			get
			{
				return this.node.definition;
			}
		}

		public DOMNodeType nodeType
		{
			get
			{
				return this.node.nodeType;
			}
		}

		public object nodeTypedValue
		{
			get
			{
				return this.node.nodeTypedValue;
			}
			
			set
			{
				this.node.nodeTypedValue = value;
			}
		}

		public string nodeTypeString
		{
			get
			{
				return this.node.nodeTypeString;
			}
		}

		public bool specified
		{
			get
			{
				return this.node.specified;
			}
		}

		public string transformNode(IXMLDOMNode stylesheet)
		{
			return this.node.transformNode(stylesheet);
		}

		public void transformNodeToObject(IXMLDOMNode stylesheet, object outputObject)
		{
			this.node.transformNodeToObject(stylesheet, outputObject);
		}

        /// <summary>
        /// Two wrappers are equal when they wrap the same XmlNode instance; XmlNode keeps reference
        /// equality, so separate nodes with the same text are not equal. Any IDOMNode wrapper type
        /// can match, not just this class.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is IDOMNode)
            {
                IDOMNode node = (IDOMNode)obj;
                if (node.XmlNode.Equals(this.XmlNode))
                    return true;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Hashes the wrapped node so that it agrees with Equals, which also compares the wrapped
        /// node.
        /// </summary>
        public override int GetHashCode()
        {
            return XmlNode.GetHashCode();
        }

		#endregion

		#region Member Variable

        private BravoRo.Service.Entity.Form form;

		private XmlCharacterData xmlCharacterData;

        private System.Xml.XmlNamespaceManager nsResolver;

        /// <summary>
        /// Built from the three fields above and rebuilt by Update; every delegated member goes
        /// through it.
        /// </summary>
        private XMLNode node;
        #endregion
     }
}
