/*
 * Routes an xmlToEdit request to the worker for its component and action. It checks the name and
 * action, finds the xmlToEdit definition on the form, and calls the update logger. It then packs
 * the request into an XmlToEditContext holding the definition, the parsed context ids, and the
 * form's XML document and namespace resolver. The action is compared against strings of the form
 * component::action built from constants; a pair that matches no branch falls through without
 * doing anything.
 */
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using System;
using System.Xml.XPath;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    class XmlXmlToEditWorker
    {
        /// <summary>
        /// Throws ObtaLioException for a null name (XXE01), a null action (XXE02) or an xmlToEdit
        /// without a component (XXE03), and returns quietly when the name matches no xmlToEdit.
        /// </summary>
        public static void doXmlToEditAction(Form form, String xmlToEditName, String xmlToEditAction, string contextIdArray)
        {
            if (xmlToEditName == null)
            {
                throw new ObtaLioException("no xmlToEdit name", "XXE01");
            }
            if (xmlToEditAction == null)
            {
                throw new ObtaLioException("no xmlToEdit action", "XXE02");
            }

            XmlToEdit xmlToEdit = XmlToEditUtil.findXmlToEditByName(form, xmlToEditName);
            // An unknown name is not an error, and nothing is logged or changed.
            if (xmlToEdit == null) return;

            String component = xmlToEdit.Component;
            if (component == null)
            {
                throw new ObtaLioException("xmlToEdit no component", "XXE03");
            }

            // LogUpdate is reached only after every check passes, so rejected or unknown requests
            // never call it.
            form.Logger.LogUpdate(null);

            XmlToEditContext context = new XmlToEditContext();

            context.XmlToEditName = xmlToEditName;
            context.XmlToEditAction = xmlToEditAction;

            // 模板参数
            context.XmlToEdit = xmlToEdit;
            // 当前节点
            context.ContextIdList = ContextUtil.parseContextIdList(contextIdArray);
            context.Doc = form.XmlDoc;
            context.NsResolver = form.XmlNsResolver;

            // string.Equals is an ordinal, case-sensitive comparison, so component and action must
            // match the constants exactly.
            if (component.Equals(JetConstant.CMP_xOptional))
            {

                // xOptional.Remove
                if (xmlToEditAction.Equals(JetConstant.CMP_xOptional + "::" + JetConstant.ACT_Remove))
                {
                    XmlxOptionalRemoveWorker.xOptionalRemove(form, context);
                }

                // xOptional.Insert
                else
                {
                    // Any xOptional action other than Remove, including an unrecognized one, is
                    // treated as an insert.
                    XmlxOptionalInsertWorker.xOptionalInsert(form, context);
                }
            }

            else if (component.Equals(JetConstant.CMP_xCollection))
            {

                // xCollection.Insert
                if (xmlToEditAction.Equals(JetConstant.CMP_xCollection + "::" + JetConstant.ACT_Insert))
                {
                    XmlxCollectionInsertWorker.xCollectionInsert(form, context);
                }

                // xCollection.InsertBefore
                else if (xmlToEditAction.Equals(JetConstant.CMP_xCollection + "::" + JetConstant.ACT_InsertBefore))
                {
                    XmlxCollectionInsertBeforeWorker.xCollectionInsertBefore(form, context);
                }

                // xCollection.InsertAfter
                else if (xmlToEditAction.Equals(JetConstant.CMP_xCollection + "::" + JetConstant.ACT_InsertAfter))
                {
                    XmlxCollectionInsertAfterWorker.xCollectionInsertAfter(form, context);
                }

                // xCollection.Remove
                else if (xmlToEditAction.Equals(JetConstant.CMP_xCollection + "::" + JetConstant.ACT_Remove))
                {
                    XmlxCollectionRemoveWorker.xCollectionRemove(form, context);
                }

                // xCollection.RemoveAll
                else if (xmlToEditAction.Equals(JetConstant.CMP_xCollection + "::" + JetConstant.ACT_RemoveAll))
                {
                    XmlxCollectionRemoveAllWorker.xCollectionRemoveAll(form, context);
                }
            }

            else if (component.Equals(JetConstant.CMP_xTextList))
            {

                // xTextList.NewItem
                if (xmlToEditAction.Equals(JetConstant.CMP_xTextList + "::" + JetConstant.ACT_NewItem) ||
                        xmlToEditAction.Equals(JetConstant.CMP_xTextList + "::" + JetConstant.ACT_Insert))
                {
                    // NewItem and Insert are both handled as adding a text list item.
                    XmlxTextListNewItemWorker.newItem(form, context);
                }

                // xTextList.DeleteItem
                else if (xmlToEditAction.Equals(JetConstant.CMP_xTextList + "::" + JetConstant.ACT_DeleteItem))
                {
                    XmlxTextListDeleteItemWorker.deleteItem(form, context);
                }
            }

            // xReplace.Replace
            else if (component.Equals(JetConstant.CMP_xReplace))
            {
                // Any other action on an xReplace component is ignored.
                if (xmlToEditAction.Equals(JetConstant.CMP_xReplace + "::" + JetConstant.ACT_Replace))
                {
                    XmlxReplaceReplaceWorker.xReplaceReplace(form, context);
                }
            }
        }
    }
}
