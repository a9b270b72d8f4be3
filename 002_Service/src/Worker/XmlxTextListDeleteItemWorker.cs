/*
 * Deletes an item from a text list. When the xmlToEdit has a multi-select list box reference, the
 * value and context id come from the form's request parameters, and every matching item node under
 * that context is removed. Otherwise the item resolved from the context is removed, unless it is
 * the first or only one. Each removal is first checked against the schema, then followed by
 * recalculation and an after-change event that carries the node's path taken before removal.
 */
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using System;
using System.Web.SessionState;
using System.Xml;
using System.Xml.XPath;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.Manager;

namespace BravoRo.Service.Worker
{
    class XmlxTextListDeleteItemWorker
    {
        public static void deleteItem(Form form, XmlToEditContext context)
        {

            //
            // 多选列表删除处理
            //
            if (context.XmlToEdit.MultiSelectListBoxRef != null)
            {
                // Multi-select lists take priority and skip the index check below.
                doDeleteMultiSelectListItem(form, context);
                return;
            }


            // xmlToEdit target 所指的文本节点的序号， 从 1 开始计
            int index = XmlXmlToEditItemWorker.parseItem(context);

            // 该功能不适用于单个项目
            if (index <= 1) return;

            doDeleteItem(form, context);
        }


        /// <summary>
        /// Throws XXTLNIW01 or XXTLNIW02 when the value or context id parameter is missing, and
        /// XXTLDIW01 when no node under the reference has the given value.
        /// </summary>
        private static void doDeleteMultiSelectListItem(Form form, XmlToEditContext context)
        {
            // 新文本值
            string value = form.ParamTable[JetConstant.XDOC_PARAM_MULTI_SELECT_LIST_ITEM_VALUE] as string;
            if (value == null)
            {
                throw new ObtaLioException("Cannot find the new item value.", "XXTLNIW01");
            }
            // 当前jetID
            string jetId = form.ParamTable[JetConstant.XDOC_PARAM_MULTI_SELECT_LIST_CONTEXT_ID] as string;
            if (jetId == null)
            {
                throw new ObtaLioException("Cannot find the context id.", "XXTLNIW02");
            }

            // 当前节点
            XmlNode contextNode = DOMUtil.findNodeByJetId(form, jetId);

            // The reference XPath is evaluated relative to the node found by the context id.
            XmlNodeList items = DOMUtil.selectNodes(contextNode,
                context.XmlToEdit.MultiSelectListBoxRef, 0, form.XmlNsResolver);
            if (items.Count > 0)
            {
                bool deleted = false;
                String itemValue;
                foreach (XmlNode xmlNode in items)
                {
                    itemValue = DOMUtil.getNodeValue(xmlNode);
                    // Every node whose value equals the parameter is handled, so duplicate items
                    // of one value are all removed.
                    if (itemValue.Equals(value))
                    {

                        XmlElement parentElement = (XmlElement)(xmlNode.ParentNode);
                        XmlElement element = (XmlElement)xmlNode;
                        if (SchemaUtil.canRemoveChild(form, parentElement, element))
                        {
                            // The path is read before RemoveChild, because once detached the
                            // element no longer has its ancestors.
                            String fullPath = DOMUtil.getNodePath(element);

                            parentElement.RemoveChild(element);
                            FormCalculatedFieldWorker.calculateStructureNode(form, element);
                            FormCodeDispatchWorker.OnAfterChange(form, fullPath, element, FormCodeDispatchWorker.Updated, false);
                        }

                        // A match counts as deleted even when the schema check refused the
                        // removal, so no exception is raised in that case.
                        deleted = true;
                    }
                }

                if (!deleted)
                {
                    throw new ObtaLioException("Cannot find the item node.", "XXTLDIW01");
                }
            }
            else
            {
                throw new ObtaLioException("Cannot find the item node.", "XXTLDIW01");
            }
        }


        private static void doDeleteItem(Form form, XmlToEditContext context)
        {
            XmlDocument doc = context.Doc;


            // 当前节点
            XmlNode contextNode = context.ItemNode;

            XmlNode parentNode = contextNode.ParentNode;
            // Non-element parents or items, and removals the schema forbids, are skipped silently.
            if (parentNode is XmlElement)
            {

                XmlElement collectionElement = (XmlElement)parentNode;
                if (contextNode is XmlElement)
                {
                    XmlElement itemElement = (XmlElement)contextNode;
                    if (SchemaUtil.canRemoveChild(form, collectionElement, itemElement))
                    {
                        String fullPath = DOMUtil.getNodePath(itemElement);

                        collectionElement.RemoveChild(itemElement);
                        FormCalculatedFieldWorker.calculateStructureNode(form, itemElement);
                        FormCodeDispatchWorker.OnAfterChange(form, fullPath, itemElement, FormCodeDispatchWorker.Updated, false);
                    }
                }
            }
        }
    }
}
