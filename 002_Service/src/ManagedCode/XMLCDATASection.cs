/*
 * Wraps a System.Xml XmlCDataSection so it can be used through the interop IXMLDOMCDATASection
 * interface. Most members hold no logic of their own. Node-level members go to an XMLNode helper
 * and character-data members go to an XMLCharacterData helper, both built over the same section,
 * form and namespace resolver. Update replaces the section and rebuilds both helpers. Equality and
 * hashing are based on the wrapped XmlNode, so IDOMNode wrappers of the same node compare equal.
 */
using System;
using System.Xml;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.Entity;

namespace BravoRo.Service.ManagedCode
{
	/// <summary>
	/// Summary description for XMLCDATASection.
	/// </summary>
	public class XMLCDATASection : BravoRo.Service.ManagedCode.IDOMNode, IXMLDOMCDATASection
	{
		private Form form = null;

		private XmlCDataSection xmlCDataSection = null;

		private XmlNamespaceManager nsResolver = null;

		/// <summary>
		/// Both helpers hold the section they were created with, so they must be recreated whenever
		/// xmlCDataSection changes, as the constructor and Update do.
		/// </summary>
		private XMLNode node = null;
		private XMLCharacterData charData = null;

		public XMLCDATASection(Form frm, XmlCDataSection cdataSection, XmlNamespaceManager resolver)
		{
			this.form = frm;
			this.xmlCDataSection = cdataSection;
			this.nsResolver = resolver;

			node = new XMLNode(form, xmlCDataSection, nsResolver);
			charData = new XMLCharacterData(form, xmlCDataSection, nsResolver);
		}

		public XmlNode XmlNode
		{
			get
			{
				return xmlCDataSection;
			}
		}

		public void Update(XmlNode xmlNode, XmlNamespaceManager nsResolver)
		{
			// The cast throws InvalidCastException before any field changes if xmlNode is not a
			// CDATA section. Rebuilding node and charData matters: without it, data, text and the
			// other members would keep acting on the old section.
			this.xmlCDataSection = (XmlCDataSection) xmlNode;
			this.nsResolver = nsResolver;

			node = new XMLNode(form, xmlCDataSection, nsResolver);
			charData = new XMLCharacterData(form, xmlCDataSection, nsResolver);
		}

		/// <summary>
		/// Returns null for a null section instead of a wrapper, so callers can pass an absent node
		/// through without a check.
		/// </summary>
		public static XMLCDATASection createXMLCDATASection(Form frm, XmlCDataSection cdataSection, XmlNamespaceManager resolver)
		{
			if (cdataSection != null)
			{
				return new XMLCDATASection(frm, cdataSection, resolver);
			}
			else
			{
				return null;
			}
		}

        #region The implementation of IXMLDOMCDATASection.
		
		/// <summary>
		/// data, length and the substring, append, insert, delete and replace operations all go to
		/// charData, so their offset and count rules are those of XMLCharacterData.
		/// </summary>
		public string data
		{
			get
			{
				return charData.data;
			}
			set
			{
				charData.data = value;
			}
		}

        public int length
        {
            get
            {
				return charData.length;
            }
        }

        public string substringData(int offset, int count)
        {
			return charData.substringData(offset,count);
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

        #endregion

        #region The implementation of IXMLDOMNode.

        /// <summary>
        /// From here on, the IXMLDOMNode members are forwarded unchanged to the XMLNode helper.
        /// </summary>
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
            get
            {
                return node.text;
            }
            set
            {
                node.text = value;
            }
        }

        public string xml
        {
            get
            {
                return node.xml;
            }
        }

        public string nodeName
        {
            get
            {
                return node.nodeName;
            }
        }

        public string prefix
        {
            get
            {
                return node.prefix;
            }
        }

        public object nodeValue
        {
            get
            {
                return node.nodeValue;
            }
            set
            {
                // Appending "" turns the object into a string: a null value becomes the empty
                // string, and 42 becomes "42".
                node.nodeValue = value + "";
            }
        }

        public IXMLDOMDocument ownerDocument
        {
            get
            {
                return node.ownerDocument;
            }
        }

        public string baseName
        {
            get
            {
                return node.baseName;
            }
        }

        public string namespaceURI
        {
            get
            {
                return node.namespaceURI;
            }
        }

        public IXMLDOMNamedNodeMap attributes
        {
            get
            {
                return node.attributes;
            }
        }

        public DOMNodeList childNodes
        {
            get
            {
                return node.childNodes;
            }
        }

        public IXMLDOMNode firstChild
        {
            get
            {
                return node.firstChild;
            }
        }

        public bool hasChildNodes()
        {
            return node.hasChildNodes();
        }

        public IXMLDOMNode lastChild
        {
            get
            {
                return node.lastChild;
            }
        }

        public IXMLDOMNode parentNode
        {
            get
            {
                return node.parentNode;
            }
        }

        public IXMLDOMNode nextSibling
        {
            get
            {
                return node.nextSibling;
            }
        }

        public IXMLDOMNode previousSibling
        {
            get
            {
                return node.previousSibling;
            }
        }

        public DOMNodeList selectNodes(string queryString)
        {
            return node.selectNodes(queryString);
        }

        public bool parsed
        {
            get
            {
                return node.parsed;
            }
        }

        public IXMLDOMNode insertBefore(IXMLDOMNode newChild, object refChild)
        {
            return node.insertBefore(newChild, refChild);
        }

        public IXMLDOMNode replaceChild(IXMLDOMNode newChild, IXMLDOMNode oldChild)
        {
            return node.replaceChild(newChild, oldChild);
        }

        public object dataType
        {
            get
            {
                return node.dataType;
            }
            set
            {
                node.dataType = value;
            }
        }

        public IXMLDOMNode definition
        {
            get
            {
                return node.definition;
            }
        }

        public DOMNodeType nodeType
        {
            get
            {
                return node.nodeType;
            }
        }

        public object nodeTypedValue
        {
            get
            {
                return node.nodeTypedValue;
            }
            set
            {
                node.nodeTypedValue = value;
            }
        }

        public string nodeTypeString
        {
            get
            {
                return node.nodeTypeString;
            }
        }

        public bool specified
        {
            get
            {
                return node.specified;
            }
        }

        public string transformNode(IXMLDOMNode stylesheet)
        {
            return node.transformNode(stylesheet);
        }

        public void transformNodeToObject(IXMLDOMNode stylesheet, object outputObject)
        {
            node.transformNodeToObject(stylesheet, outputObject);
        }

        #endregion

        #region The implementation of IXMLDOMText.

        /// <summary>
        /// splitText does not split anything; it always returns null and leaves the section
        /// unchanged.
        /// </summary>
        public IXMLDOMText splitText(int offset)
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Any IDOMNode counts as equal, even one of another wrapper class, when its XmlNode equals
        /// this section by XmlNode.Equals. A null argument is not an IDOMNode, so it gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is IDOMNode)
            {
                IDOMNode node = (IDOMNode) obj;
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

        public override int GetHashCode()
        {
            // Hashes the same XmlNode that Equals compares, so equal wrappers give equal hash
            // codes, as hash-based collections require.
            return this.XmlNode.GetHashCode();
        }
	}
}
