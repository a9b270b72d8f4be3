/*
 * Adds a new entry to a text list in the form's XML. Every successful insertion is followed by the
 * same steps: recording it as the form's NewStructureNode, calling the DOM event handler,
 * recalculating calculated fields and raising an Updated after-change event with the node's path.
 * Multi-select list boxes take the item value and context id from form.ParamTable, while other
 * lists get an empty copy of the current item. Every insertion is checked against the schema
 * first; when no position is allowed, nothing changes and no error is raised.
 */
using System;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	internal class XmlxTextListNewItemWorker
	{
		/// <summary>
		/// Uses the multi-select path when MultiSelectListBoxRef is set. Otherwise parseItem runs
		/// before doNewItem, which reads context.ItemNode.
		/// </summary>
		public static void newItem(Form form, XmlToEditContext context)
		{
			if(context.XmlToEdit.MultiSelectListBoxRef != null)
			{
                doNewMultiSelectListItem(form, context);
			}
			else
			{
				XmlXmlToEditItemWorker.parseItem(context);
				doNewItem(form, context);
			}
		}

        /// <summary>
        /// Both ParamTable values must be present, else XXTLNIW01 or XXTLNIW02 is thrown.
        /// MultiSelectListBoxRef is evaluated from the node with that jet id to find the existing
        /// items.
        /// </summary>
        private static void doNewMultiSelectListItem(Form form, XmlToEditContext context)
        {
            String newItemValue = form.ParamTable[JetConstant.XDOC_PARAM_MULTI_SELECT_LIST_ITEM_VALUE] as String;
            if (newItemValue == null)
                throw new ObtaLioException("Cannot find the new item value.", "XXTLNIW01");

            String jetId = form.ParamTable[JetConstant.XDOC_PARAM_MULTI_SELECT_LIST_CONTEXT_ID] as String;
            if (jetId == null)
                throw new ObtaLioException("Cannot find the context id.", "XXTLNIW02");

            System.Xml.XmlNode contextNode = Util.DOMUtil.findNodeByJetId(form, jetId);

            System.Xml.XmlNodeList contextNodeList = Util.DOMUtil.selectNodes(contextNode,
                context.XmlToEdit.MultiSelectListBoxRef, 0, form.XmlNsResolver); 

            // With existing items, the new one is a shallow copy of the last match, keeping its
            // attributes but not its content. It goes right after that match if the schema allows.
            if (contextNodeList.Count > 0)
            {
                System.Xml.XmlElement oldItemElement = contextNodeList[contextNodeList.Count - 1] as System.Xml.XmlElement;

                System.Xml.XmlElement parentElement = oldItemElement.ParentNode as System.Xml.XmlElement;

                System.Xml.XmlElement newItemElement = oldItemElement.CloneNode(false) as System.Xml.XmlElement;
                Util.DOMUtil.setNodeValue(newItemElement, newItemValue);

                if (Util.SchemaUtil.canInsertAfter(form, parentElement, newItemElement, oldItemElement))
                {
                    parentElement.InsertAfter(newItemElement, oldItemElement);

                    form.NewStructureNode = newItemElement;

                    Util.XmlToEditUtil.domEventHandler(form, context, newItemElement);
                    FormCalculatedFieldWorker.calculateStructureNode(form, newItemElement);

                    String path = DOMUtil.getNodePath(newItemElement);
                    FormCodeDispatchWorker.OnAfterChange(form, path, newItemElement,
                        FormCodeDispatchWorker.Updated, false);
                }
            }
            else 
            {
                // With no items yet, the parent path is the ref minus its last step: for ref
                // my:list/my:value and target name my:value, the length arithmetic gives my:list.
                // A ref no longer than the name gives the context node itself.
                String childNodeName = Util.ExpressionUtil.parseTargetNodeName(context.XmlToEdit.Item);

                String parentPath = context.XmlToEdit.MultiSelectListBoxRef.Length > childNodeName.Length
                    ? context.XmlToEdit.MultiSelectListBoxRef.Substring(0,
                    context.XmlToEdit.MultiSelectListBoxRef.Length - childNodeName.Length - 1)
                    : ".";

                System.Xml.XmlElement parentElement = Util.DOMUtil.selectOneNode(contextNode, parentPath,
                    form.XmlNsResolver) as System.Xml.XmlElement;

                // The new element takes the parent's namespace.
                System.Xml.XmlElement newItemElement = form.XmlDoc.CreateElement(childNodeName, parentElement.NamespaceURI);
                Util.DOMUtil.setNodeValue(newItemElement, newItemValue);

                System.Collections.ArrayList elementChildList = new System.Collections.ArrayList();

                foreach (System.Xml.XmlNode elementChildNode in parentElement.ChildNodes)
                {
                    if (elementChildNode is System.Xml.XmlElement)
                        elementChildList.Add(elementChildNode);
                }

                bool isInsertted = false;

                // Tries each element child in document order and inserts before the first one the
                // schema permits, so the new item lands as early as the schema allows.
                if (elementChildList.Count > 0)
                {
                    foreach (System.Xml.XmlElement nextElement in elementChildList)
                    {
                        if (Util.SchemaUtil.canInsertBefore(form, parentElement, newItemElement, nextElement))
                        {
                            parentElement.InsertBefore(newItemElement, nextElement);
                            form.NewStructureNode = newItemElement;

                            Util.XmlToEditUtil.domEventHandler(form, context, newItemElement);
                            FormCalculatedFieldWorker.calculateStructureNode(form, newItemElement);

                            String path = DOMUtil.getNodePath(newItemElement);
                            FormCodeDispatchWorker.OnAfterChange(form, path, newItemElement,
                                FormCodeDispatchWorker.Updated, false);

                            isInsertted = true;
                            break;
                        }
                    }
                }

                // Appending is the fallback when no earlier position was allowed or the parent has
                // no element children.
                if (!isInsertted)
                {
                    if (Util.SchemaUtil.canAppendChild(form, parentElement, newItemElement))
                    {
                        parentElement.AppendChild(newItemElement);
                        form.NewStructureNode = newItemElement;

                        Util.XmlToEditUtil.domEventHandler(form, context, newItemElement);
                        FormCalculatedFieldWorker.calculateStructureNode(form, newItemElement);

                        String path = DOMUtil.getNodePath(newItemElement);
                        FormCodeDispatchWorker.OnAfterChange(form, path, newItemElement,
                            FormCodeDispatchWorker.Updated, false);
                    }
                }
            }
        }

		/// <summary>
		/// Inserts an empty shallow copy of context.ItemNode next to it: before the element
		/// returned by SchemaUtil.getNextSiblingElement, or appended to the parent when that is
		/// null. Nothing happens when the item, the copy or the parent is not an element, or when
		/// the schema check fails.
		/// </summary>
		private static void doNewItem(Form form, XmlToEditContext context)
		{
			System.Xml.XmlNode itemNode = context.ItemNode;
			System.Xml.XmlNode parentNode = itemNode.ParentNode;
			System.Xml.XmlNode newItemNode = itemNode.CloneNode(false);

			System.Xml.XmlElement nextItemElement = Util.SchemaUtil.getNextSiblingElement(itemNode);
		
			if((itemNode is System.Xml.XmlElement)&&(newItemNode is System.Xml.XmlElement)
				&&(parentNode is System.Xml.XmlElement))
			{
				System.Xml.XmlElement newItemElm = (System.Xml.XmlElement)newItemNode;
				System.Xml.XmlElement parentElement = (System.Xml.XmlElement)parentNode;

				// The copy keeps the item's attributes, but its value is cleared.
				Util.DOMUtil.setNodeValue(newItemElm, "");
					
				if(nextItemElement != null)
				{
					if(Util.SchemaUtil.canInsertBefore(form, parentElement, newItemElm, nextItemElement))
					{
						parentElement.InsertBefore(newItemElm, nextItemElement);
						form.NewStructureNode = newItemElm;

						Util.XmlToEditUtil.domEventHandler(form, context, newItemElm);
						FormCalculatedFieldWorker.calculateStructureNode(form, newItemElm);
                        
						String path = DOMUtil.getNodePath(newItemElm);
						FormCodeDispatchWorker.OnAfterChange(form, path, newItemElm,
							FormCodeDispatchWorker.Updated, false);
					}
				}
				else
				{
					if(Util.SchemaUtil.canAppendChild(form, parentElement, newItemElm))
					{
						parentElement.AppendChild(newItemElm);
						form.NewStructureNode = newItemElm;

						Util.XmlToEditUtil.domEventHandler(form, context, newItemElm);
						FormCalculatedFieldWorker.calculateStructureNode(form, newItemElm);
                        
						String path = DOMUtil.getNodePath(newItemElm);
						FormCodeDispatchWorker.OnAfterChange(form, path, newItemElm,
							FormCodeDispatchWorker.Updated, false);
					}
				}
			}
		}
	}
}
