/*
 * Exposes a System.Xml document fragment through the InfoPath DOM node interfaces by forwarding
 * each member to an inner XMLNode built over the same fragment and namespace manager. Update lets
 * one wrapper be pointed at a different fragment by rebuilding that inner node. Equality and
 * hashing go by the wrapped XmlNode, so wrappers over the same fragment compare equal and hash
 * alike.
 */
using System;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using System.Xml;
using BravoRo.Service.Entity;

namespace BravoRo.Service.ManagedCode
{
    public class XMLDocumentFragment : IDOMNode, DOMNode, IXMLDOMDocumentFragment
    {
        private Form form;
        private XmlDocumentFragment xmlDocFragment;
        private XmlNamespaceManager nsResolver;
        /// <summary>
        /// Does all of the DOM work; it has to be rebuilt whenever the fragment or resolver
        /// changes, which is why both the constructor and Update create it.
        /// </summary>
        private XMLNode node;

        public XMLDocumentFragment(Form frm, XmlDocumentFragment docFragment, XmlNamespaceManager resolver)
            : base()
        {
            this.form = frm;
            this.xmlDocFragment = docFragment;
            this.nsResolver = resolver;
            this.node = new XMLNode(this.form, this.xmlDocFragment, resolver);
        }

        public void Update(XmlNode xmlNode, XmlNamespaceManager resolver)
        {
            // The cast throws InvalidCastException for any node that is not an
            // XmlDocumentFragment; since it runs first, a failed Update leaves the wrapper
            // unchanged.
            this.xmlDocFragment = (XmlDocumentFragment)xmlNode;
            this.nsResolver = resolver;
            // Rebuilding here makes every forwarded member act on the new fragment; the old inner
            // node would otherwise keep serving the previous one.
            this.node = new XMLNode(this.form, this.xmlDocFragment, resolver);
        }

        /// <summary>
        /// Returns the raw fragment; Equals and GetHashCode rely on it to compare this wrapper with
        /// other IDOMNode implementations.
        /// </summary>
        public XmlNode XmlNode
        {
            get
            {
                return this.xmlDocFragment;
            }
        }

        /// <summary>
        /// Maps a null fragment straight to null, so callers can pass through an absent fragment
        /// without building a wrapper around nothing.
        /// </summary>
        public static XMLDocumentFragment createXMLDocumentFragment(Form frm, XmlDocumentFragment docFragment, XmlNamespaceManager resolver)
        {
            if (docFragment != null)
                return new XMLDocumentFragment(frm, docFragment, resolver);
            else
                return null;
        }

        /// <summary>
        /// The query is handed to the inner node, which was built with the stored namespace
        /// manager.
        /// </summary>
        public IXMLDOMNode selectSingleNode(string queryString)
        {
            return this.node.selectSingleNode(queryString);
        }

        public IXMLDOMNode cloneNode(bool deep)
        {
            return this.node.cloneNode(deep);
        }

        /// <summary>
        /// Child changes go through the inner node, so they alter the wrapped fragment itself.
        /// </summary>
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
                // Setting text goes through the inner node and therefore changes the wrapped
                // fragment's content.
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
                // Concatenation with an empty string turns any value into text: 5 becomes "5" and
                // null becomes "".
                this.node.nodeValue = value + "";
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

        /// <summary>
        /// Like selectSingleNode, the query runs against the inner node built with the stored
        /// namespace manager.
        /// </summary>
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
        /// Any IDOMNode wrapper, of this type or another, is equal when its XmlNode equals this
        /// one; objects that are not IDOMNode, including null, are never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is IDOMNode)
            {
                IDOMNode other = (IDOMNode)obj;
                // The comparison uses the other wrapper's XmlNode Equals, so two different
                // wrappers around the same fragment instance count as equal.
                if (other.XmlNode.Equals(this.XmlNode))
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Hashes the same XmlNode that Equals compares, keeping equal wrappers in the same hash
        /// bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return this.XmlNode.GetHashCode();
        }
    }
}
