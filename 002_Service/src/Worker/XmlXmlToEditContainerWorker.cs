/*
 * Finds the container node for an XmlToEdit action in the context's document and stores it on the
 * context. It selects the candidates with the container XPath, then picks one by the context ids.
 * It may then step up to the parent. Missing paths, no matches and a missing final node each throw
 * an exception with a distinct code.
 */
using System;
using System.Web;
using System.Web.Services.Protocols;
using Util = BravoRo.Service.Util;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using System.Xml;
using System.Xml.XPath;
using System.Collections;

namespace BravoRo.Service.Worker
{
    class XmlXmlToEditContainerWorker
    {
        public static void parseContainer(XmlToEditContext context)
        {
            XmlToEdit xmlToEdit = context.XmlToEdit;
            String containerField = xmlToEdit.Container;
            if ((containerField == null) || (containerField.Length <= 0))
            {
                throw new ObtaLioException("no container", "XXEC01");
            }

            XmlElement docElement = context.Doc.DocumentElement;
            // The container path is evaluated from the document element with the context's
            // namespace resolver. Finding no nodes at all is an error.
            XmlNodeList containerNodeList = DOMUtil.selectNodes(docElement, containerField, 0, context.NsResolver);
            if (containerNodeList.Count <= 0)
            {
                throw new ObtaLioException("no container", "XXEC02");
            }
            ArrayList contextIdList = context.ContextIdList;
            // The context id list picks which of several matching containers this action applies
            // to.
            XmlNode containerNode = XmlToEditUtil.findNodeByContextId(containerNodeList, contextIdList);

            string itemField = xmlToEdit.Item;
            if ((itemField == null) || (itemField.Length <= 0))
            {
                throw new ObtaLioException("no item", "EU03");
            }
            
            // check item is contained in container or not
            if (itemField.StartsWith(containerField) && containerField.EndsWith(itemField.Substring(containerField.Length)))
            {
                // for xCollection - Insert
                // it will make node from parent node
                if (! context.XmlToEditAction.Equals(JetConstant.CMP_xCollection
                    + "::" + JetConstant.ACT_Insert))
                {
                    // For every action except xCollection Insert, the container becomes the
                    // matched node's parent.
                    containerNode = containerNode.ParentNode;
                }
            }

            // This covers a null from the context id lookup, and also a parent that is null.
            if (containerNode == null)
            {
                throw new ObtaLioException("container not in context", "XXEC03");
            }
            context.ContainerNode = containerNode;            
        }
    }
}
