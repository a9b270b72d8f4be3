/*
 * Exposes an XmlNamedNodeMap of attributes through the IXMLDOMNamedNodeMap interface. Lookups,
 * removals and inserts go live to the underlying map, and each result is wrapped through
 * XMLNode.createXMLNode, so it is the form's cached wrapper and is null when no node matched.
 * Enumeration works differently: the constructor takes one snapshot of wrapped attributes and one
 * enumerator. GetEnumerator, nextNode and reset all share that enumerator.
 */
using System.Xml;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.Entity;

namespace BravoRo.Service.ManagedCode
{
	public class XMLDOMNamedNodeMap : IXMLDOMNamedNodeMap
	{
		private BravoRo.Service.Entity.Form form;
		protected XmlNamedNodeMap xmlNodeMap;
		protected XmlNamespaceManager nsResolver;
		
		protected System.Collections.IEnumerator enumerator;

        /// <summary>
        /// Attributes added or removed after this point appear in length and in the lookups, but
        /// not in the snapshot that nextNode walks. When nodeMap is null the enumerator stays null.
        /// </summary>
        public XMLDOMNamedNodeMap(Form frm, XmlNamedNodeMap nodeMap, XmlNamespaceManager resolver)
		{
			this.form = frm;
			this.xmlNodeMap = nodeMap;
			this.nsResolver = resolver;
            if (xmlNodeMap != null) {
                System.Collections.ArrayList list = new System.Collections.ArrayList();
                foreach (XmlAttribute attr in xmlNodeMap) {
                    list.Add(XMLNode.createXMLNode(form, attr, nsResolver));
                }
                this.enumerator = list.GetEnumerator();
            }
		}

		public XmlNamedNodeMap XmlNamedNodeMap
		{
			get
			{
				return xmlNodeMap;
			}
		}

        /// <summary>
        /// Returns null for a null map instead of building an empty wrapper, so callers can tell
        /// that no attribute collection exists.
        /// </summary>
        public static XMLDOMNamedNodeMap createXMLDOMNamedNodeMap(Form frm, XmlNamedNodeMap nodeMap, XmlNamespaceManager resolver)
        {
            if (nodeMap != null) {
                return new XMLDOMNamedNodeMap(frm, nodeMap, resolver);
            }            
            return null;
        }

		/// <summary>
		/// The same enumerator object is returned on every call and is shared with nextNode. Two
		/// loops over one map therefore advance the same position.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return enumerator;
		}

		/// <summary>
		/// Returns null once the snapshot is used up, and stays at the end until reset is called.
		/// </summary>
		public IXMLDOMNode nextNode()
		{
			if (enumerator.MoveNext())
			{
				return (IXMLDOMNode) enumerator.Current;
			}
			return null;
		}

		public void reset()
		{
			enumerator.Reset();
		}

		public IXMLDOMNode getNamedItem(string name)
		{
			XmlNode node = xmlNodeMap.GetNamedItem(name);
			return XMLNode.createXMLNode(form, node, nsResolver);
		}

        public IXMLDOMNode getQualifiedItem(string baseName, string namespaceURI)
		{
			XmlNode node = xmlNodeMap.GetNamedItem(baseName, namespaceURI);
			return XMLNode.createXMLNode(form, node, nsResolver);
		}

        public IXMLDOMNode removeNamedItem(string name)
		{
			XmlNode node = xmlNodeMap.RemoveNamedItem(name);
			return XMLNode.createXMLNode(form, node, nsResolver);
		}

		public IXMLDOMNode removeQualifiedItem(string baseName, string namespaceURI)
		{
			XmlNode node = xmlNodeMap.RemoveNamedItem(baseName, namespaceURI);
			return XMLNode.createXMLNode(form, node, nsResolver);
		}

		public int length
		{
			get
			{
				return xmlNodeMap.Count;
			}
		}

		/// <summary>
		/// Only items that wrap a System.Xml node can be inserted. Any other IXMLDOMNode
		/// implementation is ignored and gives null.
		/// </summary>
		public IXMLDOMNode setNamedItem(IXMLDOMNode newItem)
		{
			if (newItem is BravoRo.Service.ManagedCode.IDOMNode)
			{
				BravoRo.Service.ManagedCode.IDOMNode xmlNode = (BravoRo.Service.ManagedCode.IDOMNode) newItem;
				XmlNode add_result = xmlNodeMap.SetNamedItem(xmlNode.XmlNode);
				return XMLNode.createXMLNode(form, add_result, nsResolver);
			}
			return null;			
		}

		/// <summary>
		/// XmlNamedNodeMap.Item gives null for an index out of range, so an out-of-range index
		/// returns null instead of throwing.
		/// </summary>
		public IXMLDOMNode this[int index]
		{
			get
			{
				return XMLNode.createXMLNode(form, xmlNodeMap.Item(index), nsResolver);
			}
		}
	}
}
