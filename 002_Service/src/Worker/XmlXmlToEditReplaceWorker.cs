/*
 * Carries out a replace on the item in the context. The fragment's element nodes are cloned into
 * the form's document and inserted before the item, and the item is removed if the schema allows
 * it. The fragment's attribute nodes are then set on the context's parent. Events run in a fixed
 * order: the removal is recalculated and reported first, then each inserted element is passed to
 * XmlXmlToEditInsertWorker.inserted.
 */
using System;
using System.Collections;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// xReplace::replace: the item is replaced by the elements of the chosen fragment;
    /// the attributes of the fragment are set on the parent.
    /// </summary>
    class XmlXmlToEditReplaceWorker
    {
        public static void replace(Form form, XmlToEditContext context)
        {
            XmlDocument xmlDoc = context.Doc;
            XmlElement itemElement = context.ItemNode as XmlElement;
            // An attribute or text item, or a root element whose parent is the document, throws
            // XXER01.
            if (itemElement == null || !(itemElement.ParentNode is XmlElement))
            {
                throw new ObtaLioException("item is not an element", "XXER01");
            }
            XmlElement itemParentElement = (XmlElement)itemElement.ParentNode;
            ArrayList xmlNodeList = context.ExistChooseFragment.XmlNodeList;

            // replace the item, then check the parent against the schema
            ArrayList createElementList = new ArrayList();
            foreach (XmlNode node in xmlNodeList)
            {
                if (node is XmlElement)
                {
                    XmlElement createElement = CloneUtil.cloneElement(form.XmlDoc, (XmlElement)node);
                    // Inserting each clone before the item keeps fragment order: fragment A, B
                    // gives A, B, item.
                    itemParentElement.InsertBefore(createElement, itemElement);
                    createElementList.Add(createElement);
                }
            }
            // Taken while the item is still in the tree, since it is reported only after removal.
            string removedPath = DOMUtil.getNodePath(itemElement);
            // Checked with the new elements already in place, so the schema sees the parent as it
            // will be. On refusal the clones are taken out again, leaving the parent as it was.
            if (!SchemaUtil.canRemoveChild(form, itemParentElement, itemElement))
            {
                foreach (XmlElement createElement in createElementList)
                {
                    itemParentElement.RemoveChild(createElement);
                }
                XmlXmlToEditInsertWorker.cannotInsert(form, context);
                return;
            }
            itemParentElement.RemoveChild(itemElement);

            // the removed item
            FormCalculatedFieldWorker.calculateStructureNode(form, itemElement);
            FormCodeDispatchWorker.OnAfterChange(form, removedPath, itemElement, FormCodeDispatchWorker.Updated, false);

            // the attributes of the fragment
            if (context.ParentNode is XmlElement)
            {
                XmlElement parentElement = (XmlElement)context.ParentNode;
                foreach (XmlNode node in xmlNodeList)
                {
                    if (node is XmlAttribute)
                    {
                        XmlAttribute srcAttribute = (XmlAttribute)node;
                        // An attribute the schema rejects is skipped without error; one whose name
                        // the parent already has replaces the old value.
                        if (SchemaUtil.canSetAttr(form, parentElement, srcAttribute))
                        {
                            XmlAttribute attribute = xmlDoc.CreateAttribute(srcAttribute.Name, srcAttribute.NamespaceURI);
                            attribute.Value = srcAttribute.Value;
                            parentElement.SetAttributeNode(attribute);
                        }
                    }
                }
            }

            // the inserted elements
            foreach (XmlElement createElement in createElementList)
            {
                XmlXmlToEditInsertWorker.inserted(form, context, createElement);
            }
        }
    }
}
