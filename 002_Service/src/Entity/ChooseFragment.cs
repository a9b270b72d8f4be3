/*
 * Holds one candidate edit target. XmlXmlToEditParentWorker evaluates Parent as an XPath against
 * the container node and picks the first fragment whose path matches; InnerFragment and the node
 * list travel with it unchanged.
 */
using System.Collections;
using System.Xml;

namespace BravoRo.Service.Entity
{
    public class ChooseFragment
    {
        private string parent;
        private string innerFragment;
        /// <summary>
        /// The setter stores the caller's ArrayList itself, so later changes to that list show
        /// through here.
        /// </summary>
        private ArrayList nodeList;


        public string InnerFragment
        {
            get
            {
                return innerFragment;
            }
            set
            {
                innerFragment = value;
            }
        }

        public ArrayList XmlNodeList
        {
            get
            {
                return nodeList;
            }
            set
            {
                nodeList = value;
            }
        }

        public string Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

    }
}
