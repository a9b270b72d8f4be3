/*
 * Static helpers over System.Xml documents, used across the service. Nodes are addressed by a jet
 * id kept in the JetConstant.JetId attribute of elements, and an attribute is addressed as its
 * element's id plus "@" plus its name. getNodeJetId builds such ids, and findNodeByJetId resolves
 * them back through an XPath query. Other helpers select nodes and raise ObtaLioException when too
 * few match, get or set a node's value, restructure elements, and build prefix, namespace and path
 * strings. Each method works on its arguments alone and keeps no state.
 */
using System;
using System.Xml;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.ManagedCode;
using System.Collections;
using System.Text;
using System.IO;

namespace BravoRo.Service.Util
{
	/// <summary> Provide convenient method to handle xml dom object</summary>
	public class DOMUtil
	{
		/// <summary>What a selectNodes caller expects, passed as its minCount (cast to int)</summary>
		public enum XPathResultType
		{
			/// <summary>any result, possibly empty</summary>
			XPFT_ANY = 0,
			/// <summary>a node-set of at least one node</summary>
			XPFT_NODE_SET = 1
		}

		/// <summary>
		/// Example: an element whose id attribute holds "e5" gives "e5", and its attribute "title"
		/// gives "e5@title". Returns null for other node types, for an attribute with no owner
		/// element, and when the id is missing or empty, since GetAttribute returns "" for an
		/// absent attribute.
		/// </summary>
		static public System.String getNodeJetId(XmlNode node)
		{
			System.String nodeJetId = null;
			if (node is System.Xml.XmlAttribute)
			{
				System.Xml.XmlAttribute attribute = (System.Xml.XmlAttribute) node;
				XmlElement owner = attribute.OwnerElement;
				if (owner == null)
					return null;
				System.String elementJetId = owner.GetAttribute(JetConstant.JetId);
				if (elementJetId.Length <= 0)
				{
					return null;
				}
				nodeJetId = elementJetId + "@" + attribute.Name;
			}
			else if (node is System.Xml.XmlElement)
			{
				XmlElement element = (XmlElement)node;
				nodeJetId = element.GetAttribute(JetConstant.JetId);
				if (nodeJetId.Length <= 0)
					return null;
			}
			else
				return null;
			
			return nodeJetId;
		}

		/// <summary>
		/// Load throws XmlException when the bytes are not well-formed XML.
		/// </summary>
		static public XmlDocument buildDoc(byte[] bytes)
		{
			MemoryStream ms = new MemoryStream(bytes);
			XmlDocument doc = new XmlDocument();
			doc.Load(ms);
			return doc;
		}
		/// <summary>
		/// Reads from the stream's current position, so a stream that has just been written must be
		/// rewound first.
		/// </summary>
		static public XmlDocument buildDoc(MemoryStream stream)
		{	
			XmlDocument doc = new XmlDocument();
			doc.Load(stream);
			return doc;
		}
		/// <summary>
		/// Returns null when nothing matches; selectOneNode is the variant that throws instead.
		/// </summary>
		static public XmlNode selectANode(XmlNode node, System.String filter, System.Xml.XmlNamespaceManager nsManager)
		{
			XmlNode filteredNode = node.SelectSingleNode(filter, nsManager);
			return filteredNode;
		}
		/// <summary>
		/// minCount is usually an XPathResultType cast to int. Example: with minCount 1 and no
		/// match, error DU13 is thrown, while a minCount of 0 or less accepts an empty list.
		/// </summary>
		static public XmlNodeList selectNodes(XmlNode node, System.String filter, int minCount, System.Xml.XmlNamespaceManager nsManager)
		{
			XmlNodeList filteredNodes = node.SelectNodes(filter, nsManager);
			if (filteredNodes == null)
			{
				throw new ObtaLioException("invalidate selectNodes " + filter, "DU31");
			}
			if (minCount > 0 && filteredNodes.Count < minCount)
			{
				throw new ObtaLioException("no enough node selected", "DU13");
			}
			return filteredNodes;
		}
		/// <summary>
		/// Returns the first match in document order and throws DU15 when there is none.
		/// </summary>
		static public XmlNode selectOneNode(XmlNode node, System.String filter, System.Xml.XmlNamespaceManager nsManager)
		{
			XmlNode filteredNode = node.SelectSingleNode(filter, nsManager);
			if (filteredNode == null)
			{
				throw new ObtaLioException("no one node selected", "DU15");
			}
			return filteredNode;
		}
		
		/// <summary>
		/// Only the exact, case-sensitive text ` encoding="UTF-8"?&gt;` is removed. It matters only
		/// when OuterXml holds a declaration, as when node is the document: `&lt;?xml version="1.0"
		/// encoding="UTF-8"?&gt;` becomes `&lt;?xml version="1.0"?&gt;`.
		/// </summary>
		static public System.String toOuterXmlWithoutEncoding(XmlNode node)
		{
			string result = node.OuterXml;
			result = result.Replace(" encoding=\"UTF-8\"?>", "?>");
			return result;
		}
		
		static public System.String toString(XmlNode node)
		{
			return node.OuterXml;
		}
		
		/// <summary>
		/// True for an empty element or one whose only child is XmlText; a CDATA or whitespace
		/// child does not count as XmlText.
		/// </summary>
		static public bool hasOneTextChild(XmlElement element)
		{
			XmlNodeList children = element.ChildNodes;
			if (children.Count <= 0 || (children.Count == 1 && children[0] is XmlText))
				return true;
			else
				return false;
		}
		
		/// <summary>
		/// Sets the handler only when the attribute is missing or empty, so a handler already
		/// present is never replaced.
		/// </summary>
		static public void  setEventAttribute(XmlElement element, System.String event_Renamed, System.String handler)
		{
			System.String attribute = element.GetAttribute(event_Renamed);
			if (attribute.Length <= 0)
			{
				element.SetAttribute(event_Renamed, handler);
			}
		}
		
		static public void  removeJetId(XmlDocument doc)
		{
			XmlElement element = doc.DocumentElement;
			XmlNodeList nodeList = element.SelectNodes("//*");
			foreach(XmlElement ele in nodeList)
			{
			   ele.RemoveAttribute(JetConstant.JetId);
			} 
		}
		
		static public void  removeInnerJetId(XmlNode node)
		{
			XmlNodeList nodeList = node.SelectNodes(".//*");
			foreach(XmlElement ele in nodeList)
			{
			   ele.RemoveAttribute(JetConstant.JetId);
			} 
		}

		/// <summary>
		/// Text children are collected first because removing them while enumerating the live
		/// ChildNodes list would change that list mid-loop. Only XmlText children go and the new
		/// text is appended last: `&lt;a&gt;x&lt;b/&gt;y&lt;/a&gt;` reset to "z" becomes
		/// `&lt;a&gt;&lt;b/&gt;z&lt;/a&gt;`.
		/// </summary>
		static public void  resetText(XmlElement element, System.String text)
		{
			ArrayList textNodes = new ArrayList();
			foreach(XmlNode child in element.ChildNodes)
			{
				if (child is XmlText)
				{
					textNodes.Add(child);
				}
			}
			
			foreach(XmlText child in textNodes)
			{
				element.RemoveChild(child);
			}
			XmlText text_Renamed = element.OwnerDocument.CreateTextNode(text);
			element.AppendChild(text_Renamed);
		}
		
		/// <summary> Set the value of a specified item in the current source document. </summary>
		/// <returns> true if value changed, false if value is not changed.
		/// </returns>
		static public bool setNodeValue(XmlNode node, System.String value_Renamed)
		{
			if (value_Renamed == null)
			{
				return false;
			}
			
			// An element is compared by InnerText, which joins all descendant text. An empty value
			// removes every child, elements included, while a non-empty one goes through
			// resetText, which keeps element children.
			if (node is System.Xml.XmlElement)
			{
				XmlElement element = (XmlElement) node;
				if (element.InnerText.Equals(value_Renamed))
				{
					return false;
				}
				if (value_Renamed.Length <= 0)
				{
					DOMUtil.removeChildNodes(element);
					return true;
				}

				DOMUtil.resetText(element, value_Renamed);
				return true;
			}
			else if (node is System.Xml.XmlAttribute)
			{
				XmlAttribute attribute = (XmlAttribute) node;
				if (attribute.Value.Equals(value_Renamed))
				{
					return false;
				}
				attribute.Value = value_Renamed;		
				return true;
			}
			// Nodes that are neither elements nor attributes are left unchanged and report no
			// change.
			return false;
		}
		

		/// <summary> Get the value of a specified item in the current source document.  </summary>
		/// <returns> the value.
		/// </returns>
		static public System.String getNodeValue(XmlNode node)
		{
			if (node is System.Xml.XmlElement)
			{
				XmlElement element = (XmlElement) node;
				return element.InnerText;
			}
			else if (node is System.Xml.XmlAttribute)
			{
				XmlAttribute attribute = (XmlAttribute) node;
				return attribute.Value;
			}
			
			// Falls back to Value for other node kinds, which is null for nodes without a value,
			// such as a document.
			return node.Value;
		}

		/// <summary>
		/// The parent must be an element, as the cast requires, so the document element cannot be
		/// renamed this way. The new element is created without a namespace, and attributes and
		/// children are moved rather than copied. Each attribute is detached before it is set on
		/// the new element because an attribute node can belong to only one element. The snapshot
		/// lists keep the loops off collections that change as nodes are moved.
		/// </summary>
		static public XmlElement renameElementName(XmlElement element, System.String name)
		{
			XmlDocument document = element.OwnerDocument;
			XmlElement parentElement = (XmlElement) element.ParentNode;
			XmlElement newOne = document.CreateElement(name);
			System.Collections.ArrayList attributes = new System.Collections.ArrayList();
			foreach(XmlAttribute attr in element.Attributes)
			{
				attributes.Add(attr);
			}
			foreach(XmlAttribute attr in attributes)
			{
				element.RemoveAttributeNode(attr); 
				newOne.SetAttributeNode(attr);    
			}
			
			System.Collections.ArrayList children = new System.Collections.ArrayList();
			foreach(XmlNode child in element.ChildNodes)
			{
				children.Add(child);
			}
			foreach(XmlNode child in children)
			{
				element.RemoveChild(child);
				newOne.AppendChild(child);
			}
			
			parentElement.ReplaceChild(newOne, element);
			return newOne;
		}
		
		/// <summary>
		/// Looks at direct children only.
		/// </summary>
		static public bool hasElementChildren(XmlElement element)
		{
			foreach(XmlNode child in element.ChildNodes)
			{
				if (child is XmlElement)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Snapshots the children first so that removal does not disturb the live list being
		/// enumerated.
		/// </summary>
		static public void  removeChildNodes(XmlElement element)
		{
			ArrayList childList = new ArrayList();
			foreach(XmlNode child in element.ChildNodes)
			{
				childList.Add(child);
			}
			
			foreach(XmlNode child in childList)
			{
				element.RemoveChild(child);
			}
		}
		
		/// <summary>
		/// Walks down from the document element, taking at each level the first child element whose
		/// local name matches, regardless of namespace. Example: {"a","b"} finds root/a/b, and the
		/// root's own name is never matched. If any step finds nothing, or names is empty, the
		/// result is null.
		/// </summary>
		static public XmlElement findElementByLocalNames(XmlDocument doc, System.String[] names)
		{
			XmlElement root = doc.DocumentElement;
			XmlElement node = root;
			XmlElement foundNode = null;
			int i;
			for (i = 0; i < names.Length; i++)
			{
				System.String name = names[i];
				if (node == null)
				{
					break;
				}
				XmlElement next = null;
				foreach(XmlNode n in node.ChildNodes)
				{
					if (n is XmlElement)
					{
                        XmlElement element = (XmlElement)n;
                        if (next == null && element.LocalName.Equals(name))
                        {
                            next = element;
                        }
                    }
                }
				node = next;
				foundNode = next;
			}
			if (foundNode != null && i == names.Length)
			{
				return foundNode;
			}
			
			return null;
		}
		
		static public XmlElement findFirstChildElement(XmlElement element)
		{
			foreach(XmlNode n in element.ChildNodes)
			{
				if (n is XmlElement)
				{
					return (XmlElement) n;
				}
			}
			
			return null;
		}
		
		static public XmlElement findChildElementByLocalName(XmlElement element, System.String localName)
		{
			foreach(XmlNode n in element.ChildNodes)
			{
				if (n is XmlElement && n.LocalName.Equals(localName))
				{
					return (XmlElement) n;
				}
			}
			
			return null;
		}
		
		static public ArrayList findChildElementListByLocalName(XmlElement element, System.String localName)
		{
			ArrayList list = new ArrayList();
			foreach(XmlNode n in element.ChildNodes)
			{
				if (n is XmlElement && n.LocalName.Equals(localName))
				{
					list.Add(n);
				}
			}
			
			return list;
		}
		
		/// <summary>
		/// GetAttribute returns "" for an absent attribute, so an attrValue of "" also matches
		/// children that lack the attribute.
		/// </summary>
		static public XmlElement findChildElementByLocalNameAndAttr(XmlElement element, System.String localName, System.String attrName, System.String attrValue)
		{
			System.Collections.ArrayList list = DOMUtil.findChildElementListByLocalName(element, localName);
			foreach(XmlElement item in list)
			{
				System.String attrText = item.GetAttribute(attrName);
				if (attrText != null && attrText.Equals(attrValue))
				{
					return item;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// The search starts at the parent, so element itself is never returned, and it stops with
		/// null at the first non-element ancestor, such as the document.
		/// </summary>
		static public XmlElement findAncestorElementByLocalName(XmlElement element, System.String localName)
		{
			XmlElement ret = null;
			if (element.ParentNode is XmlElement)
				ret = (XmlElement) element.ParentNode;
			else
				return null;
			
			for (; ret != null; )
			{
				if (ret.LocalName.Equals(localName))
				{
					return ret;
				}
				else
				{
					if (ret.ParentNode is XmlElement)
						ret = (XmlElement) ret.ParentNode;
					else
						return null;
				}
			}
			
			return null;
		}
		
		/// <summary> 
		/// Get the namespace uri of a Node's name.
		/// Example: 
		/// set namespace="http://www.infopath.com/js-messages/" ,and element name="jsm:loadMessages",  modify the method as  
		/// <tt>String namespace = DOMUtil.getNodeNamespaceUri(document, "jsm:loadMessages");</tt>
		/// The namespace equals "http://www.infopath.com/js-messages/", if call the method : 
		/// <tt>String namespace = DOMUtil.getNodeNamespaceUri(document, "loadMessages");</tt>
		/// The namespace equals default namespace.
		/// </summary>
		static public System.String getNodeNamespaceUri(XmlDocument doc, System.String nodeName)
		{
			// A leading "@" is dropped so that attribute names resolve like element names.
			// Prefixes are resolved only against declarations in scope at the document element; a
			// name with no colon asks for the default namespace with the "" prefix.
			if (nodeName.StartsWith("@"))
			{
				nodeName = nodeName.Substring(1);
			}
			
			int index = nodeName.IndexOf(":");
			if (index < 0)
			{
				return doc.DocumentElement.GetNamespaceOfPrefix("");
			}
			else
			{
				System.String prefix = nodeName.Substring(0, (index) - (0));
				return doc.DocumentElement.GetNamespaceOfPrefix(prefix);
			}
		}
		/// <summary>Gets the namespace prefix of a node's name. </summary>
		static public System.String getNodeNamePrefix(System.String nodeName)
		{
			// Everything before the first colon is the prefix, and a leading "@" is kept: "my:f"
			// gives "my" and "@my:f" gives "@my".
			int index = nodeName.IndexOf(":");
			if (index < 0)
			{
				return "";
			}
			else
			{
				System.String prefix = nodeName.Substring(0, (index) - (0));
				return prefix;
			}
		}
		
		/// <summary>Gets the name of node without prefix if it has. </summary>
		static public System.String getNodeNameWithoutPrefix(System.String nodeName)
		{
			// Keeps a leading "@": "@my:f" gives "@f" and "my:f" gives "f".
			int index = nodeName.IndexOf(":");
			if (index < 0)
			{
				return nodeName;
			}
			else
			{
				if (nodeName.StartsWith("@"))
					return "@" + nodeName.Substring(index + 1);
				return nodeName.Substring(index + 1);
			}
		}
		
		/// <summary> 
		/// Get Xpath name for a node inside Document
		/// Example:
		/// For example, an element's name  is  "view" , and an attribute's name is "title"、
		/// call method getNodeXPathName(), the result of the element method is "view";
		/// call getNodeXPathName(), the result of the attribute method is "@title"  
		/// </summary>
		static public System.String getNodeXPathName(XmlNode node)
		{
			// Name includes any prefix, so an attribute "my:title" gives "@my:title".
			if (node is XmlAttribute)
			{
				return "@" + node.Name;
			}
			
			return node.Name;
		}
		
		/// <summary>find node by jet:id as the property of node</summary>
		/// <param name="jetId">the jet:id</param>
		/// <returns>
		/// return null if no element matched it or more than one element matched it
		/// </returns>
		static public XmlNode findNodeByJetId(BravoRo.Service.Entity.Form form, System.String jetId)
		{
			// Index 0 of the parsed id is used as the element's id and index 1 as an attribute
			// name. An element id containing an apostrophe returns null, because the id is placed
			// inside a single-quoted XPath literal. The first matching element in document order
			// is used; an empty attribute name returns that element, otherwise its attribute node,
			// which is null when absent.
			System.String[] jetIdSplits = FieldUtil.parseJetId(jetId);
			System.String jetIdFrient = jetIdSplits[0];
			System.String owner = jetIdSplits[1];
			if (jetIdFrient != null && jetIdFrient.IndexOf('\'') >= 0)
				return null;
			System.String expr = "//*[@" + JetConstant.JetId + "='" + jetIdFrient + "']";
			System.Xml.XmlElement element = (XmlElement) DOMUtil.selectANode(form.XmlDoc.DocumentElement, expr, form.XmlNsResolver);
			if (element != null)
			{
				if (owner.Length <= 0)
					return element;
				return element.GetAttributeNode(owner);
			}
			return null;
		}
		
		/// <summary>
		/// Same lookup as the form overload, but it builds a NamespaceResolver for the document on
		/// each call instead of using the form's resolver.
		/// </summary>
		static public XmlNode findNodeByJetId(System.Xml.XmlDocument doc, System.String jetId)
		{
			Service.Util.NamespaceResolver nsResolver = new NamespaceResolver(doc);
			System.String[] jetIdSplits = FieldUtil.parseJetId(jetId);
			System.String jetIdFrient = jetIdSplits[0];
			System.String owner = jetIdSplits[1];
			if (jetIdFrient != null && jetIdFrient.IndexOf('\'') >= 0)
				return null;
			System.String expr = "//*[@" + JetConstant.JetId + "='" + jetIdFrient + "']";
			System.Xml.XmlElement element = (XmlElement) DOMUtil.selectANode(doc.DocumentElement, expr, nsResolver);
			if (element != null)
			{
				if (owner.Length <= 0)
					return element;
				return element.GetAttributeNode(owner);
			}
			return null;
		}
		
		/// <summary> 
		/// Gets the absolute path of Xml Node reletive to the root node of the Xml Source.
		/// If the node is an element, the return value is like "/view/children/fields".
		/// If the node is an attribute and its name is "name", the return value is like "/view/children/fields/@name".
		/// Parameters:
		/// node - the node in the Xml Source 
		/// Return value:  the path of the node in the Xml Source   
		/// </summary>
		static public System.String getNodePath(XmlNode node)
		{
			// Prepends ancestor names until it reaches the document element, so the node must sit
			// under that element; nodes other than elements and attributes give "".
			System.Text.StringBuilder nodePath = new System.Text.StringBuilder();
			XmlElement ownerElement = null;
			if (node is System.Xml.XmlAttribute)
			{
				nodePath.Append("@" + node.Name);
				System.Xml.XmlAttribute attribute = (System.Xml.XmlAttribute) node;
				ownerElement = attribute.OwnerElement;
			}
			else if (node is System.Xml.XmlElement)
			{
				ownerElement = (XmlElement)node;
			}
			else
				return "";
			
			while (!ownerElement.Equals(node.OwnerDocument.DocumentElement))
			{
				if (nodePath.Length > 0)
				{
					nodePath.Insert(0, ownerElement.Name + "/");
				}
				else
				{
					nodePath.Insert(0, ownerElement.Name);
				}
				ownerElement = (XmlElement) ownerElement.ParentNode;
			}
			if (nodePath.Length > 0)
			{
				nodePath.Insert(0, ownerElement.Name + "/");
			}
			else
			{
				nodePath.Insert(0, ownerElement.Name);
			}
			
			nodePath.Insert(0, "/");
			return nodePath.ToString();
		}
		
		/// <summary>
		/// Produces a braced expression that calls GetJetId, qualified with the view's extension
		/// prefix, on the bound expression.
		/// </summary>
		static public System.String getControlBindingExpr(BravoRo.Service.Entity.View view, System.String binding)
		{
			return "{" + NamespaceUtil.toFullName(view.XdExtensionPrefix, "GetJetId(") + binding + ")}";
		}
		
		static public System.String getSectionBindingExpr(BravoRo.Service.Entity.View view, System.String binding)
		{
			// Passes "." so that GetJetId is applied to the current node.
			return "{" + NamespaceUtil.toFullName(view.XdExtensionPrefix, "GetJetId(") + ".)}";
		}
		
		static public bool isJetId(XmlNode node)
		{
			// Compares the full qualified Name, so the attribute's prefix must match as well.
			if (node is XmlAttribute && node.Name.Equals(JetConstant.JetId))
				return true;
			return false;
		}
		
		static public bool isChildJetId(XmlNode node, System.String jetId)
		{
			// Cuts the node's own name off the end of its jet id and tests jetId against what
			// remains. Example: attribute "title" with id "e5@title" leaves "e5@", and any jetId
			// starting with "e5@" counts.
			System.String nodeJetId = getNodeJetId(node);
			System.String nodeJetPath = nodeJetId.Substring(0, (nodeJetId.Length - node.Name.Length) - (0));
			if (jetId.StartsWith(nodeJetPath))
			{
				return true;
			}
			return false;
		}
		
		static public bool isInDocument(XmlNode node)
		{
			XmlElement owner = null;
			// An attribute is judged by its owner element, and one without an owner is not in a
			// document.
			if (node is XmlAttribute)
			{
				owner = ((XmlAttribute) node).OwnerElement;
			}
			else
			{
				owner = (XmlElement) node;
			}
			if (owner == null)
				return false;
			// Only reaching an XmlDocument counts, so a subtree that is detached or still under
			// construction gives false.
			for (XmlNode parent = owner.ParentNode; parent != null; parent = parent.ParentNode)
			{
				if (parent is XmlDocument)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary> Get the parent element node if node is an element node,get the owner element node if node is an attribute node.</summary>
		static public XmlNode getOwnerNode(XmlNode node)
		{
			// Attributes have no ParentNode in the DOM, so their owner element is used instead.
			if (node is XmlAttribute)
			{
				return ((XmlAttribute) node).OwnerElement;
			}
			return node.ParentNode;
		}
		
		/// <summary> Wether owns a  parent element node if node is an element node,wether owns a
		/// owner element node if node is an attribute node.
		/// </summary>
		static public bool hasOwnerNode(XmlNode node)
		{
			if (node is XmlAttribute)
			{
				return !(((XmlAttribute) node).OwnerElement == null);
			}
			return !(node.ParentNode == null);
		}
		
		static public System.String getElementPath(XmlElement element)
		{
			// Climbs only through element ancestors, so a detached subtree gives a path from its
			// topmost element, and no check is made that a document was reached.
			System.Text.StringBuilder path = new System.Text.StringBuilder();
			path.Append("/" + element.Name);
			XmlNode parentNode = element.ParentNode;
			while (parentNode != null&& parentNode is XmlElement)
			{
				XmlElement parentElement = (XmlElement) parentNode;
				path.Insert(0, "/" + parentElement.Name);
				parentNode = parentElement.ParentNode;
			}
			
			return path.ToString();
		}
		
		/// <summary>
		/// Copies a live XmlNodeList so that callers can change the tree while iterating over the
		/// copy.
		/// </summary>
		static public ArrayList toArrayList(XmlNodeList nodeList)
		{
			ArrayList list = new ArrayList();
			foreach(XmlNode node in nodeList)
			{
				list.Add(node);
			}
			return list;
		}
		
		/// <summary>
		/// Returns the last direct XmlText child, or null when there is none.
		/// </summary>
		static public XmlText getLastTextNode(XmlElement element)
		{
			XmlText lastTextNode = null;
			foreach(XmlNode child in element.ChildNodes)
			{
				if (child is XmlText)
				{
					lastTextNode = child as XmlText;
				}
			}
			return lastTextNode;
		}
	}
}
