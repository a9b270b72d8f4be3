/*
 * Wraps a System.Xml processing instruction so it can be handed out through the DOM node
 * interfaces of the surrounding object model. The target and data members read and write the
 * wrapped XmlProcessingInstruction directly. Every other node member is forwarded to an XMLNode
 * built over the same instruction, form and namespace manager. Update replaces the wrapped
 * instruction and rebuilds that XMLNode, so both paths keep pointing at the same underlying node.
 * Equality and hashing depend on the wrapped System.Xml node, not on the wrapper instance.
 */
using System;

using Microsoft.Office.Interop.InfoPath.SemiTrust;

namespace BravoRo.Service.ManagedCode
{
	public class XMLProcessingInstruction : IDOMNode, DOMNode, IXMLDOMProcessingInstruction, IXMLDOMNode
	{
		private BravoRo.Service.Entity.Form form;
		private System.Xml.XmlProcessingInstruction xmlPi;
		private System.Xml.XmlNamespaceManager nsResolver;
		/// <summary>
		/// Generic node implementation that every forwarded member delegates to; it must be rebuilt
		/// whenever xmlPi changes, as the constructor and Update do, or forwarded calls would act
		/// on a stale node.
		/// </summary>
		private XMLNode node;

		public XMLProcessingInstruction(BravoRo.Service.Entity.Form frm, System.Xml.XmlProcessingInstruction pi, System.Xml.XmlNamespaceManager resolver)
		{
			form = frm;
			xmlPi = pi;
			nsResolver = resolver;
			node = new XMLNode(form, xmlPi, resolver);
		}

		/// <summary>
		/// Rebinds this wrapper to another node; the cast throws InvalidCastException when xmlNode
		/// is not a processing instruction, and because the cast runs before the assignment no
		/// field has changed at that point.
		/// </summary>
		public void Update(System.Xml.XmlNode xmlNode, System.Xml.XmlNamespaceManager resolver)
		{
			xmlPi = (System.Xml.XmlProcessingInstruction)xmlNode;
			nsResolver = resolver;
			node = new XMLNode(form, xmlPi, resolver);
		}

		public System.Xml.XmlNode XmlNode
		{
			get
			{
				return xmlPi;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// create xml processing instruction
		/// </summary>
		/// <param name="frm">form</param>
		/// <param name="pi">xml processing instruction</param>
		/// <param name="resolver">xml namespace manager</param>
		/// <returns>xml processing instruction</returns>
		public static XMLProcessingInstruction createXMLProcessingInstruction(BravoRo.Service.Entity.Form frm, System.Xml.XmlProcessingInstruction pi, System.Xml.XmlNamespaceManager resolver)
		{
			// A null instruction yields null rather than a wrapper, so a missing instruction maps
			// to a missing node.
			if (pi != null)
			{
				return new XMLProcessingInstruction(frm, pi, resolver);
			}
			return null;
		}

		public string target
		{
			get
			{
				return xmlPi.Target;
			}
		}

		/// <summary>
		/// The data is the text of the instruction after its target; setting it changes the wrapped
		/// node in place, and the forwarded members see the change because they share that node.
		/// </summary>
		public string data
		{
			get
			{
				return xmlPi.Data;
			}
			set
			{
				xmlPi.Data = value;
			}
		}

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
				// Concatenating with an empty string turns the object into its string form, and
				// turns null into an empty string, before it reaches the inner node.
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

		/// <summary>
		/// Two wrappers are equal when they expose the same System.Xml node; XmlNode does not
		/// override Equals, so this is a reference comparison, and any IDOMNode implementation over
		/// the same node compares equal.
		/// </summary>
		public override bool Equals(Object obj)
		{
			if (obj is IDOMNode)
			{
				IDOMNode jnode = (IDOMNode)obj;
				if (jnode.XmlNode.Equals(XmlNode))
				{
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Hashes the wrapped node so the hash agrees with Equals for wrappers that share one node.
		/// </summary>
		public override int GetHashCode()
		{
			return XmlNode.GetHashCode();
		}
	}
}
