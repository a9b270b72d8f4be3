/*
 * Strips the JetId attribute from an element and all its descendant elements for a while. Each
 * removed attribute node is kept, keyed by its element, so reset can put the same nodes back.
 * Build the cache before work that must not see the ids, and call reset afterwards.
 */
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Web;
using System.Xml.Schema;

namespace BravoRo.Service.Util {
    /// <summary>
    /// JetIdCache
    /// </summary>
    public class JetIdCache
    {
        /// <summary>
        /// Maps each XmlElement to the XmlAttribute removed from it; only elements that carried the
        /// attribute are present.
        /// </summary>
        private System.Collections.Hashtable idTable;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="xmlElement"></param>
        public JetIdCache(XmlElement xmlElement)
        {
            idTable = new System.Collections.Hashtable();
            cacheId(xmlElement);
            XmlNodeList docNodesList = xmlElement.SelectNodes(".//*");
            foreach (XmlElement child in docNodesList)
            {
                cacheId(child);
            }
        }

        /// <summary>
        /// reset
        /// </summary>
        public void reset()
        {
            // Re-attaches every cached attribute node; the entries stay in the table afterwards.
            System.Collections.IEnumerator ienum = idTable.Keys.GetEnumerator();
            while (ienum.MoveNext())
            {
                XmlElement element = (XmlElement)ienum.Current;
                XmlAttribute attr = (XmlAttribute)idTable[element];
                element.SetAttributeNode(attr);
            }
        }

        private void cacheId(XmlElement xmlElement)
        {
            XmlAttribute jetIdAttribute = xmlElement.GetAttributeNode(JetConstant.JetId);
            if (jetIdAttribute != null)
            {
                idTable.Add(xmlElement, jetIdAttribute);
                xmlElement.RemoveAttributeNode(jetIdAttribute);
            }
        }
    }
}
