/*
 * Extends XmlNamespaceManager with two lookup tables built from a document: prefix to URI and URI
 * to prefix. The constructor walks every element's namespace declarations and registers usable
 * prefixes with the manager. It then makes sure an msxsl prefix exists. unifyNamespaces can later
 * register the manifest root's declarations as well.
 */
using System;
using System.Collections;
using System.Xml;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	public class NamespaceResolver : XmlNamespaceManager
	{
		private Hashtable prefixTable;
		private Hashtable uriTable;

		/// <summary>
		/// Sharing doc.NameTable lets the manager match names atomized by that document.
		/// </summary>
		public NamespaceResolver(XmlDocument doc) : base(doc.NameTable)
		{
			prefixTable = new Hashtable();
			uriTable = new Hashtable();
			buildNamespaces(doc);

			// add msxsl namespace
			if (!prefixTable.ContainsKey("msxsl"))
			{
				prefixTable.Add("msxsl", JetConstant.URI_XDMSXSL);
				HashtableUtil.addSafety(uriTable, JetConstant.URI_XDMSXSL, "msxsl");
			}
			if (!HasNamespace("msxsl"))
			{
				AddNamespace("msxsl", JetConstant.URI_XDMSXSL);
			}
		}
		private void buildNamespaces(XmlDocument doc)
		{
			XmlElement docElement = doc.DocumentElement;
			if (docElement == null)
			{
				return;
			}
			XmlNodeList nodeList = docElement.SelectNodes("//*");
			// The first declaration seen for a prefix wins in the tables; later declarations of
			// the same prefix with another URI are ignored there.
			foreach (XmlElement element in nodeList)
			{
				AddNamespace(element.Prefix, element.NamespaceURI);
				foreach (XmlAttribute attr in element.Attributes)
				{
					// xmlns="" only undeclares the default namespace, so it is skipped.
					if (attr.Name.Equals("xmlns") && attr.Value.Equals(""))
					{
						continue;
					}
					if (attr.Prefix.Equals("xmlns") || attr.LocalName.Equals("xmlns"))
					{
						if (prefixTable.ContainsKey(attr.LocalName) == false)
						{
							prefixTable.Add(attr.LocalName, attr.Value);
							HashtableUtil.addSafety(uriTable, attr.Value, attr.LocalName);
							// Prefixes starting with xml in any case are kept in the tables but
							// not registered with the manager. This includes a default
							// declaration, whose LocalName is xmlns.
							if (!attr.LocalName.ToLower().StartsWith("xml"))
							{
								AddNamespace(attr.LocalName, attr.Value); 
							}
						}
					}
					
				}
			}
		}
		/// <summary>
		/// Registers only with the manager, not with prefixTable or uriTable, so GetPrefix and
		/// GetURI do not see these prefixes.
		/// </summary>
		public void unifyNamespaces(Manifest manifest)
		{
			foreach (XmlAttribute attr in manifest.Doc.DocumentElement.Attributes)
			{
				if (attr.Name.Equals("xmlns") && attr.Value.Equals(""))
				{
					continue;
				}
				if (attr.Prefix.Equals("xmlns") || attr.LocalName.Equals("xmlns"))
				{
					if (!attr.LocalName.ToLower().StartsWith("xml")) 
					{
						AddNamespace(attr.LocalName, attr.Value); 
					}
				}
			}
		}
		/// <summary>
		/// Returns null for an unknown URI, as the Hashtable indexer does for a missing key.
		/// </summary>
		public string GetPrefix(string uri)
		{
			return (string)uriTable[uri];
		}
        public string GetURI(string prefix)
        {
            return (string)prefixTable[prefix];
        }
	}
}
