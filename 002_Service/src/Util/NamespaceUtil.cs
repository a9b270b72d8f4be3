/*
 * String helpers for qualified names, plus a routine that renames namespace prefixes in a document
 * to the prefixes the manifest uses for the same URIs.
 */
using System;
using System.Xml;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	internal class NamespaceUtil
	{
		public NamespaceUtil()
		{
		}
		/// <summary>
		/// Example: ("my", "field") gives "my:field"; a null or empty prefix gives "field".
		/// </summary>
		public static string toFullName(string prefix, string baseName)
		{
			if (prefix == null || prefix.Length <= 0)
			{
				return baseName;
			}
			return prefix + ":" + baseName;
		}
		/// <summary>
		/// Splits at the first colon: "my:field" gives "field" and "field" stays "field". getPrefix
		/// gives "my" and "" for the same inputs.
		/// </summary>
		public static string getLocalName(string qname)
		{
			int index = qname.IndexOf(":");
			if (index >= 0)
			{
				return qname.Substring(index+1);
			}
			return qname;
		}
		public static string getPrefix(string qname)
		{
			int index = qname.IndexOf(":");
			if (index >= 0)
			{
				return qname.Substring(0, index);
			}
			return "";
		}
		public static void unifyNamespaces(XmlDocument doc, Manifest manifest)
		{
			// only do xmlns
			System.Collections.ArrayList oldNamespace = new System.Collections.ArrayList();
			// Declarations are collected before any change because the loop below removes and adds
			// root attributes. Doing that while iterating the live Attributes collection would
			// disturb the iteration.
			foreach (XmlAttribute attr in doc.DocumentElement.Attributes)
			{
				if (attr.NamespaceURI != null) 
				{
					if (attr.NamespaceURI.Equals(JetConstant.URI_XMLNS))
					{
						// raw namespace
						oldNamespace.Add(attr);
					}
				}
			}
			foreach (XmlAttribute attr in oldNamespace)
			{
				string raw = findXmlnsAttr(manifest.Doc, attr.Value);
				// Nothing changes when the manifest lacks the URI or already uses the same prefix.
				// Example: if the doc root has xmlns:ns1="urn:a" and the manifest root has
				// xmlns:my="urn:a", the declaration becomes xmlns:my and every element in urn:a
				// gets the prefix my.
				if (raw != null && !raw.Equals(attr.LocalName))
				{
					// get the raw namespaceURI
					// remove and create attribute for xmlns with uri http://www.w3.org/2000/xmlns/
					doc.DocumentElement.RemoveAttributeNode(attr);
					XmlAttribute newAttr = doc.CreateAttribute("xmlns", raw, JetConstant.URI_XMLNS);
					newAttr.Value = attr.Value;
					doc.DocumentElement.SetAttributeNode(newAttr);
					
					// replace the prefix of all node with the namespace
					XmlNodeList nodes = doc.SelectNodes("//*[namespace-uri()='" + attr.Value + "']");
					// Only elements are re-prefixed; attributes in that namespace keep their old
					// prefix.
					foreach (XmlNode node in nodes)
					{
						node.Prefix = raw;
					}
				}
			}
		}
		/// <summary>
		/// Returns the prefix of the first root declaration whose value equals uri, or null.
		/// </summary>
		private static string findXmlnsAttr(XmlDocument doc, string uri)
		{
			foreach (XmlAttribute attr in doc.DocumentElement.Attributes)
			{
				if (attr.NamespaceURI != null) 
				{
					if (attr.NamespaceURI.Equals(JetConstant.URI_XMLNS))
					{
						// raw namespace
						if (attr.Value.Equals(uri))
						{
							return attr.LocalName;
						}
					}
				}
			}
			return null;
		}
	}
}
