/*
 * Adapts a .NET XmlNodeList to the MSXML-style IXMLDOMNodeList by wrapping every node through
 * XMLNode.createXMLNode once, at construction, into an ArrayList. Indexing, length and
 * GetEnumerator read that snapshot. nextNode and reset walk a single stored enumerator, so the two
 * styles of iteration do not affect each other.
 */
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.Worker;

namespace BravoRo.Service.ManagedCode {
	public class XMLNodeList : DOMNodeList, IXMLDOMNodeList {

		private Form form;
		protected XmlNodeList xmlNodeList;
		protected ArrayList domNodeList;
		protected XmlNamespaceManager nsResolver;
		protected IEnumerator enumerator;

		public XMLNodeList(Form frm, XmlNodeList nodeList, XmlNamespaceManager resolver) {
			form = frm;
			xmlNodeList = nodeList;
			nsResolver = resolver;
			domNodeList = new ArrayList();
			foreach (XmlNode n in xmlNodeList) {
				IXMLDOMNode node = ManagedCode.XMLNode.createXMLNode(form, n, nsResolver);
				domNodeList.Add(node);
			}
			// This enumerator holds the cursor that nextNode advances and reset rewinds, and every
			// caller of this list shares it.
			enumerator = domNodeList.GetEnumerator();
		}

		public XmlNodeList XmlNodeList {
			get { return xmlNodeList; }
		}

		public IEnumerator GetEnumerator() {
			return domNodeList.GetEnumerator();
		}

		public int length {
			get { return domNodeList.Count; }
		}

		public IXMLDOMNode nextNode() {
			if (enumerator.MoveNext()) {
				return (IXMLDOMNode)enumerator.Current;
			} else {
				// Past the last node, nextNode returns null on this call and on every later call
				// until reset.
				return null;
			}
		}

		public void reset() {
			enumerator.Reset();
		}

		public IXMLDOMNode this[int index] {
			get { return (IXMLDOMNode)domNodeList[index]; }
		}

		// the indexer under MSXML's name (COM scripts reach the indexer as item)
		public IXMLDOMNode item(int index) {
			return this[index];
		}

		public static XMLNodeList createXMLNodeList(Form frm, XmlNodeList nodeList, XmlNamespaceManager resolver) {
			// A null source list gives null, not an empty wrapper.
			if (nodeList != null) {
				return new XMLNodeList(frm, nodeList, resolver);
			} else {
				return null;
			}
		}
	}
}
