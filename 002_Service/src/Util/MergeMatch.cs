/*
 * Pairs each candidate import node with the node its insert match expression selects and that
 * node's text.
 */
using System.Xml;
using System.Xml.Xsl;
using System.Collections;
using System.Web;
using System.Resources;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
    /// <summary>
    /// MergeMatch
    /// </summary>
    internal class MergeMatch
    {
        public XmlNode itemNode;
        public XmlNode matchNode;
        public string matchValue;

        public static ArrayList collectMergeMatchList(ImportAction importAction, ArrayList nodeList, NamespaceResolver nsResolver)
        {
            ArrayList list = new ArrayList();
            foreach (XmlNode node in nodeList)
            {
                MergeMatch mergeMatch = new MergeMatch();
                mergeMatch.itemNode = node;
                // One entry is added per input node, in input order. When the match expression
                // selects nothing, matchNode and matchValue stay null but the entry is still
                // added.
                mergeMatch.matchNode = DOMUtil.selectANode(node, importAction.insert.match, nsResolver);
                if (mergeMatch.matchNode != null)
                {
                    mergeMatch.matchValue = DOMUtil.getNodeValue(mergeMatch.matchNode);
                }
                list.Add(mergeMatch);
            }
            return list;
        }
    }
}
