/*
 * Flattens an XML document into a depth-first, document-order list of nodes so that a zero-based
 * position can be mapped back to an element. The constructor builds the list once, and getElement
 * then indexes it, climbing from a text node to its parent element.
 */
using System.Xml;
using System.Collections;

namespace BravoRo.Service.Util
{
    internal class SchemaValidationPosition
    {
        
        private int position;
        private ArrayList posNodeList = new ArrayList();

        public SchemaValidationPosition(XmlDocument document)
        {
            countPosition(document.ChildNodes);
        }

        private void countPosition(XmlNodeList childNodeList)
        {
            foreach (XmlNode childNode in childNodeList)
            {
                // Empty text nodes get no position; for <a><b/>x</a> the list is a, b, then the
                // text x, so getElement(2) returns a.
                if (childNode is XmlText && childNode.Value.Length == 0)
                {
                    // do nothing
                }
                else
                {
                    posNodeList.Add(childNode);
                    // position ends equal to the number of nodes added to posNodeList.
                    position++;
                    countPosition(childNode.ChildNodes);
                }
            }
        }

        public XmlElement getElement(int pos)
        {
            // Out-of-range positions, and nodes that are neither element nor text (comments, for
            // example), give null; a negative pos throws from the ArrayList indexer.
            if (posNodeList.Count > pos)
            {
                XmlNode node = (XmlNode)posNodeList[pos];
                if (node is XmlElement)
                {
                    return node as XmlElement;
                }
                else if (node is XmlText)
                {
                    return node.ParentNode as XmlElement;
                }
                return null;
            }
            else
            {
                return null;
            }
        }

        public ArrayList PosNodeList
        {
            get
            {
                return posNodeList;
            }
            set 
            {
                posNodeList = value;
            }
        }

    }
}
