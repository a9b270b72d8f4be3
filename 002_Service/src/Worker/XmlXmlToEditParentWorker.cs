/*
 * Finds where an edit should attach. It tries each choose fragment's Parent XPath against the
 * context's container node and records on the context the first fragment that selects anything,
 * together with the first node it selected. If no fragment matches, it throws ObtaLioException
 * with code "XXEP01", so on return ExistChooseFragment and ParentNode are always set.
 */
using System;
using System.Xml;
using System.Collections;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
    class XmlXmlToEditParentWorker
    {

        public static void parseParent(XmlToEditContext context)
        {
            XmlToEdit xmlToEdit = context.XmlToEdit;
            XmlElement root = context.Doc.DocumentElement;
            ArrayList contextIdList = context.ContextIdList;

            ArrayList chooseFragmentList = xmlToEdit.ChooseFragmentList;

            ChooseFragment chooseFragment = null;

            XmlNode parent = null;

            foreach (ChooseFragment fragment in chooseFragmentList)
            {
                String parentPath = fragment.Parent;

                XmlNodeList selNodes = DOMUtil.selectNodes(context.ContainerNode, parentPath, 0, context.NsResolver);

                // List order decides priority: earlier fragments win even if later ones also
                // match.
                if (selNodes.Count > 0)
                {
                    chooseFragment = fragment;
                    parent = selNodes[0];
                    break;
                }
            }

            if ((chooseFragment == null) || (parent == null))
            {
                throw new ObtaLioException("not found parent", "XXEP01");
            }

            context.ExistChooseFragment = chooseFragment;
            context.ParentNode = parent;
        }
    }
}
