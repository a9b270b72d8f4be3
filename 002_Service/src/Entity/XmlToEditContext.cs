/*
 * Bundles the state used while editing one XmlToEdit target: its name and action strings, the
 * XmlToEdit itself, and the XmlDocument being edited with a NamespaceResolver. It also holds a
 * list of context ids, container, parent and item nodes, and an existing ChooseFragment. Every
 * member is a plain get/set, so the class enforces no relation among them; for example, nothing
 * checks that the node fields belong to Doc.
 */
using System.Xml;
using BravoRo.Service.Util;

namespace BravoRo.Service.Entity
{
    public class XmlToEditContext
    {
        private string xmlToEditName;
        private string xmlToEditAction;
        private XmlToEdit xmlToEdit;
        /// <summary>
        /// Nodes stored in the node fields can only be inserted into the XmlDocument that owns
        /// them, because System.Xml throws ArgumentException when a node from another document is
        /// appended; keep them tied to this Doc or import them first.
        /// </summary>
        private XmlDocument doc;
        private NamespaceResolver nsResolver;
        /// <summary>
        /// Untyped ArrayList, null until assigned.
        /// </summary>
        private System.Collections.ArrayList contextIdList;
        private XmlNode containerNode;
        /// <summary>
        /// Null unless a caller assigns an existing fragment.
        /// </summary>
        private ChooseFragment existChooseFragment;
        private XmlNode parentNode;
        private XmlNode itemNode;

        public XmlNode ItemNode
        {
            get
            {
                return itemNode;
            }
            set
            {
                itemNode = value;
            }
        }

        public NamespaceResolver NsResolver
        {
            get
            {
                return nsResolver;
            }
            set
            {
                nsResolver = value;
            }
        }

        public ChooseFragment ExistChooseFragment
        {
            get
            {
                return existChooseFragment;
            }
            set
            {
                existChooseFragment = value;
            }
        }
        
        public XmlNode ParentNode
        {
            get
            {
                return parentNode;
            }
            set
            {
                parentNode = value;
            }
        }

        public XmlNode ContainerNode
        {
            get
            {
                return containerNode;
            }
            set
            {
                containerNode = value;
            }
        }

        public XmlDocument Doc
        {
            get
            {
                return doc;
            }
            set
            {
                doc = value;
            }
        }

        public System.Collections.ArrayList ContextIdList
        {
            get
            {
                return contextIdList;
            }
            set
            {
                contextIdList = value;
            }
        }

        public XmlToEdit XmlToEdit
        {
            get
            {
                return xmlToEdit;
            }
            set
            {
                xmlToEdit = value;
            }
        }

        public string XmlToEditAction
        {
            get
            {
                return xmlToEditAction;
            }
            set
            {
                xmlToEditAction = value;
            }
        }

        public string XmlToEditName
        {
            get
            {
                return xmlToEditName;
            }
            set
            {
                xmlToEditName = value;
            }
        }
    }

}
