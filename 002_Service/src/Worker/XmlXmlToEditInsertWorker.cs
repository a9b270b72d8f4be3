/*
 * Inserts the nodes of an existing choose fragment under the context's parent node, checking each
 * step with SchemaUtil. Attributes are copied onto the parent when allowed. Elements are cloned
 * into the form's document and placed first, last, before or after the context's item node,
 * depending on pos. Each element that is placed goes through inserted, which runs the
 * master-detail, DOM event, calculated-field, OnAfterChange and attachment-cache steps; each
 * refusal goes through cannotInsert, which adds a modal message.
 */
using System;
using System.Collections;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    class XmlXmlToEditInsertWorker
    {
        /// <summary>
        /// Position codes for pos; any other value makes insertElementByPos return null, which is
        /// reported as cannot-insert.
        /// </summary>
        public static int Insert_First = 0;
        public static int Insert_Last = 1;
        public static int Insert_Before = 2;
        public static int Insert_After = 3;


        /// <summary>
        /// Nothing happens when the parent is not an element. Each fragment node is handled on its
        /// own, so a fragment with several elements can end up partly inserted and can add several
        /// messages.
        /// </summary>
        public static void insert(Form form, XmlToEditContext context, int pos)
        {
            XmlDocument xmlDoc = context.Doc;
            XmlNode parentNode = context.ParentNode;
            XmlNode itemNode = context.ItemNode;
            ChooseFragment chooseFragment = context.ExistChooseFragment;
            ArrayList xmlNodeList = chooseFragment.XmlNodeList;

            if (parentNode is XmlElement)
            {
                XmlElement parentElement = (XmlElement)parentNode;

                foreach (XmlNode node in xmlNodeList)
                {
                    if (node is XmlAttribute)
                    {
                        XmlAttribute srcAttribute = (XmlAttribute)node;

                        if (SchemaUtil.canSetAttr(form, parentElement, srcAttribute))
                        {
                            // The attribute is created in context.Doc, whereas element clones are
                            // made in form.XmlDoc.
                            XmlAttribute attribute = xmlDoc.CreateAttribute(srcAttribute.Name, srcAttribute.NamespaceURI);
                            attribute.Value = srcAttribute.Value;

                            parentElement.SetAttributeNode(attribute);
                        }
                    }
                    else if (node is XmlElement)
                    {
                        XmlElement srcElement = (XmlElement)node;
                        XmlElement createElement = CloneUtil.cloneElement(form.XmlDoc, srcElement);

                        // When the parent already has child elements, pos decides the place. An
                        // empty parent can only take the element by appending, and pos is ignored.
                        if (SchemaUtil.getChildElementCount(parentElement) > 0)
                        {
                            XmlElement insertElement = insertElementByPos(form, parentElement, createElement, pos, itemNode);
                            if (insertElement != null)
                            {
                                inserted(form, context, insertElement);
                            }
                            else
                            {
                                cannotInsert(form, context);
                            }
                        }
                        else
                        {
                            if (SchemaUtil.canAppendChild(form, parentElement, createElement))
                            {
                                parentElement.AppendChild(createElement);
                                inserted(form, context, createElement);
                            }
                            else
                            {
                                cannotInsert(form, context);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>An element inserted into the form's XML: its structure, events, calculations and files.</summary>
        internal static void inserted(Form form, XmlToEditContext context, XmlElement insertElement)
        {
            // Namespace formatting and recording the node as the new structure node come before
            // the context, event and calculation steps that work on it.
            EmptyXmlnsFormater.formatEmptyXmlns(insertElement);
            form.NewStructureNode = insertElement;

            FormMasterDetailContextWorker.updateMasterDetailContext(form, context, insertElement, false);
            XmlToEditUtil.domEventHandler(form, context, insertElement);
            FormCalculatedFieldWorker.calculateStructureNode(form, insertElement);

            //Form OnAfterChange event added 2010-09-13                      
            string xpath = DOMUtil.getNodePath(insertElement);
            // OnAfterChange receives the inserted element's path and the Updated code.
            FormCodeDispatchWorker.OnAfterChange(form, xpath, insertElement, FormCodeDispatchWorker.Updated, false);

            XFileAttachmentDecoder.try2CacheFile(form, context.XmlToEdit, insertElement);
        }

        /// <summary>The schema does not let the section or row be inserted: the form's message, or the default one.</summary>
        internal static void cannotInsert(Form form, XmlToEditContext context)
        {
            string err = form.Manifest.FormConfiguration.GetCannotInsertSectionOrRowMessage(context.XmlToEdit.Name);
            if (err == null)
            {
                err = MessageUtil.CannotInsertSectionOrRowMessage();
            }
            // Messages are appended, so several refused elements in one insert add several
            // messages.
            form.ModalMessageList.Add(err);
        }

        private static XmlElement insertElementByPos(Form form, XmlElement parentElement, XmlElement insertElement, int pos, XmlNode itemNode)
        {
            if (pos == Insert_First)
            {
                return insertElementFirst(form, parentElement, insertElement);
            }
            else if (pos == Insert_Last)
            {
                return insertElementLast(form, parentElement, insertElement);
            }
            else if (pos == Insert_Before)
            {
                return insertElementBefore(form, parentElement, insertElement, itemNode);
            }
            else if (pos == Insert_After)
            {
                return insertElementAfter(form, parentElement, insertElement, itemNode);
            }
            return null;
        }

        /// <summary>
        /// Walks the children in document order and inserts before the first child element that the
        /// schema accepts. For example, with children a, b and c, where the new element may only
        /// precede c, it goes before c. If none accepts it, the element is appended when allowed;
        /// otherwise null is returned.
        /// </summary>
        private static XmlElement insertElementFirst(Form form, XmlElement parentElement, XmlElement insertElement)
        {
            XmlNodeList childNodeList = parentElement.ChildNodes;
            foreach (XmlNode xmlNode in childNodeList)
            {
                if (xmlNode is XmlElement)
                {
                    XmlElement elementNode = (XmlElement)xmlNode;
                    if (SchemaUtil.canInsertBefore(form, parentElement, insertElement, elementNode))
                    {
                        parentElement.InsertBefore(insertElement, elementNode);
                        return insertElement;
                    }
                }
            }
            
            if (SchemaUtil.canAppendChild(form, parentElement, insertElement))
            {
                parentElement.AppendChild(insertElement);
                return insertElement;
            }

            return null;
        }

        private static XmlElement insertElementLast(Form form, XmlElement parentElement, XmlElement insertElement)
        {
            // The element's qualified name serves as a relative XPath to find existing siblings of
            // the same name, and the new element goes after the last one. For example, with three
            // existing rows it goes after the third. If the schema refuses that spot, null is
            // returned and no other place is tried.
            string xpath = insertElement.Name;
            XmlNodeList xmlNodeList = DOMUtil.selectNodes(parentElement, xpath, 0, form.XmlNsResolver);

            if (xmlNodeList.Count > 0)
            {
                XmlElement lastElement = (XmlElement)xmlNodeList[xmlNodeList.Count - 1];
                if (SchemaUtil.canInsertAfter(form, parentElement, insertElement, lastElement))
                {
                    parentElement.InsertAfter(insertElement, lastElement);
                    return insertElement;
                }
            }
            else
            {
                //non-recurring node
                return insertElementFirst(form, parentElement, insertElement);
            }
            return null;
        }

        /// <summary>
        /// Only the item node itself is tried, and only if it is a direct child element of the
        /// parent; otherwise, or if the schema refuses, the result is null.
        /// </summary>
        private static XmlElement insertElementBefore(Form form, XmlElement parentElement, XmlElement insertElement, XmlNode itemNode)
        {
            XmlNodeList childNodeList = parentElement.ChildNodes;
            foreach (XmlNode xmlNode in childNodeList)
            {
                if (xmlNode.Equals(itemNode) && (xmlNode is XmlElement))
                {
                    XmlElement currElement = (XmlElement)xmlNode;
                    if (SchemaUtil.canInsertBefore(form, parentElement, insertElement, currElement))
                    {
                        parentElement.InsertBefore(insertElement, currElement);
                        return insertElement;
                    }
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the item node among the direct children and tries only the position right after
        /// it; null is returned when it is not found or the schema refuses.
        /// </summary>
        private static XmlElement insertElementAfter(Form form, XmlElement parentElement, XmlElement insertElement, XmlNode itemNode)
        {
            XmlNodeList childNodeList = parentElement.ChildNodes;
            foreach (XmlNode xmlNode in childNodeList)
            {
                if (xmlNode.Equals(itemNode))
                {
                    XmlElement currElement = (XmlElement)xmlNode;
                    if (SchemaUtil.canInsertAfter(form, parentElement, insertElement, currElement))
                    {
                        parentElement.InsertAfter(insertElement, currElement);
                        return insertElement;
                    }
                    break;
                }
            }
            return null;
        }
    }
}
