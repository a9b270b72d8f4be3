/*
 * Builds the form's XML document from XML strings in the form's parameter table, stored under
 * numbered merge keys. The first string becomes the main document. Each later string is merged
 * into it, either by the script handler or by the local merge routines below. The local merge
 * takes one merge document through a fixed sequence: manifest import actions, then xmlToEdit
 * items, then leftover attributes, then leftover text-bearing elements. Each stage removes the
 * nodes it handled from the merge document, so later stages see only leftovers. After merging,
 * context values are updated according to the command parameter, post-processing runs, and the
 * ready and completed events are raised.
 */
using System;
using System.Collections;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service
{
    namespace Worker
    {
        /// <summary>
        /// Responsible for building XMLDocument by MergeXml.
        /// </summary>
        internal class FormBuildXMLDocByMergerWorker
        {
            /// <summary>
            /// Merge strings are read under the merge prefix plus 0, 1, 2, and so on, stopping at
            /// the first missing or empty value. A gap ends the scan: with values under 0, 1 and 3,
            /// only 0 and 1 are used.
            /// </summary>
            public static void buildXMLDocByMerger(Form form)
            {
                Hashtable paramTable = form.ParamTable;
                ArrayList mergeList = new ArrayList();
                int i = 0;
                while (true)
                {
                    String value = (string)paramTable[JetConstant.XDOC_PARAM_MERGE_XML_ + i];
                    if (value == null || value.Length <= 0)
                    {
                        break;
                    }
                    mergeList.Add(value);
                    i++;
                }
                if (mergeList.Count <= 0)
                {
                    // Reached when even the key ending in 0 is missing or empty.
                    throw new ObtaLioException("No merge doc.", "FBXDBMW01");
                }
                string mainXml = (string)mergeList[0];
                // The first string builds form.XmlDoc. Removing it from the list leaves only the
                // documents still to be merged, which is an empty list when a single string was
                // supplied.
                FormBuildXMLDocByXMLWorker.buildXMLDoc(form, mainXml);
                mergeList.RemoveAt(0);
                // With the script handler enabled, the remaining strings go to the dispatcher and
                // none of the local merge methods in this class run.
                if (form.Manifest.ImportParameters.UseScriptHandler)
                {
                    FormCodeDispatchWorker.OnMergeRequest(form, mergeList);
                }
                else
                {
                    mergeXmlList(form, mergeList);
                }

                // The command parameter must be present, because Equals is called on it directly.
                // Commands other than the two tested here skip the context-value update but still
                // run the steps that follow.
                string buildXMLMode = (string)form.ParamTable[JetConstant.XDOC_PARAM_COMMAND];
                if (buildXMLMode.Equals(JetConstant.CMD_BUILD_BY_TEMPLATEMERGER))
                {
                    FormConfigContextValue.UpdateWhileOpenTemplate(form);
                }
                else if (buildXMLMode.Equals(JetConstant.CMD_BUILD_BY_MERGER))
                {
                    FormConfigContextValue.UpdateWhileOpenXml(form);
                }

                FormUtil.formatPiHref(form);
                SchemaPSVI.clearXsiNil(form);

                // The ready event is raised before the completed event, and both come after
                // post-processing, so handlers see the merged and processed document.
                form.JetContext.OnXmlDocumentReadyEvent(form);
                form.JetContext.OnXmlDocumentCompletedEvent(form);

                ScriptControlContext.updateContext(form);
            }
            /// <summary>
            /// Each string is parsed from its UTF-8 bytes and merged in list order, so every later
            /// document merges into the result of the earlier ones.
            /// </summary>
            private static void mergeXmlList(Form form, ArrayList xmlList)
            {
                foreach (string xml in xmlList)
                {
                    XmlDocument mergeDoc = DOMUtil.buildDoc(System.Text.Encoding.UTF8.GetBytes(xml));
                    mergeXmlDoc(form, mergeDoc);
                }
            }
            /// <summary>
            /// Merges one parsed document into form.XmlDoc. The same merge document is queried at
            /// every stage, and nodes are detached from it after each use. This means the final
            /// attribute and text stages only pick up content that no import action or xmlToEdit
            /// covered.
            /// </summary>
            private static void mergeXmlDoc(Form form, XmlDocument mergeDoc)
            {
                NamespaceResolver mergeDocNsResolver = new NamespaceResolver(mergeDoc);

                //merge xmlToEdit nodes.
                ArrayList xmlToEditList = form.Manifest.XmlToEditList;
                // The de-duplicated list is a new ArrayList, so entries removed from it below do
                // not change the manifest's own list.
                xmlToEditList = removeDuplicateXmlToEdit(xmlToEditList);

                //merge import action nodes.
                if (form.Manifest.ImportParameters != null && form.Manifest.ImportParameters.ImportSource != null &&
                    form.Manifest.ImportParameters.ImportSource.ActionList != null)
                {
                    // Actions are taken one at a time from getNext, in the order ImportActionOrder
                    // yields them, until it returns null.
                    ImportActionOrder actionOrder = new ImportActionOrder(form.Manifest.ImportParameters.ImportSource.ActionList);
                    ImportAction action = actionOrder.getNext();
                    int count = 1;
                    while (action != null)
                    {
                        //1.remove named importAciton xmlToEdit from List.
                        removeXmlToEditByImportAction(xmlToEditList, action);

                        //2.merge import Action node.
                        XmlNodeList originalNodesFromAction = DOMUtil.selectNodes(form.XmlDoc, action.source.fullXPath, 0, form.XmlNsResolver);
                        XmlNodeList mergeNodesFromAction = DOMUtil.selectNodes(mergeDoc, action.source.fullXPath, 0, mergeDocNsResolver);
                        // Actions marked skip or keepAttribute merge nothing. Their nodes are
                        // still removed from the merge document below, so the attribute and text
                        // stages do not copy them either.
                        if (!action.skip && !action.keepAttribute)
                        {                            
                            // An action can carry both insert and concatenate, in which case both
                            // merges run, insert first.
                            if (action.insert != null)
                            {
                                ImportActionRepeatingContext FileContext = new ImportActionRepeatingContext(form, action, originalNodesFromAction, mergeNodesFromAction, mergeDocNsResolver);
                                FileContext.doMerge();
                            }
                            if (action.concatenate != null)
                            {
                                ImportActionTextFieldContext TextContext = new ImportActionTextFieldContext(form, action, originalNodesFromAction, mergeNodesFromAction, mergeDocNsResolver);
                                TextContext.doMerge();
                            }
                        }
                        //3.remove merge nodes from mergeDoc.
                        removeMergeItemNodeList(mergeNodesFromAction);

                        action = actionOrder.getNext();
                        count++;
                    }
                }
                //merge xmlToEdit item/container.
                XmlToEditOrder xmlToEditOrder = new XmlToEditOrder(xmlToEditList);
                int indexXmlToEdit = 1;
                XmlToEdit xmlToEdit = xmlToEditOrder.getNext();
                while (xmlToEdit != null)
                {
                    XmlNodeList originalItemNodeList = DOMUtil.selectNodes(form.XmlDoc, xmlToEdit.Item, 0, form.XmlNsResolver);
                    XmlNodeList mergeItemNodeList = DOMUtil.selectNodes(mergeDoc, xmlToEdit.Item, 0, mergeDocNsResolver);
                    // Collection and text-list items both use the repeating merge. Optional and
                    // replace both use mergexOptional. Only an xField with type "rich" uses the
                    // text-field merge. Any other component merges nothing here, but its nodes are
                    // still detached below.
                    if (xmlToEdit.Component.Equals(JetConstant.CMP_xCollection))
                    {                        
                        ImportActionRepeatingContext RepeatingContext = new ImportActionRepeatingContext(form, xmlToEdit, originalItemNodeList, mergeItemNodeList, mergeDocNsResolver);
                        RepeatingContext.doMerge();                        
                    }
                    else if (xmlToEdit.Component.Equals(JetConstant.CMP_xTextList))
                    {
                        ImportActionRepeatingContext RepeatingContext = new ImportActionRepeatingContext(form, xmlToEdit, originalItemNodeList, mergeItemNodeList, mergeDocNsResolver);                        
                        RepeatingContext.doMerge();
                    }
                    else if (xmlToEdit.Component.Equals(JetConstant.CMP_xOptional))
                    {
                        mergexOptional(form, originalItemNodeList, mergeItemNodeList);
                    }
                    else if (xmlToEdit.Component.Equals(JetConstant.CMP_xReplace))
                    {
                        mergexOptional(form, originalItemNodeList, mergeItemNodeList);
                    }
                    else if (xmlToEdit.Component.Equals(JetConstant.CMP_xField) && xmlToEdit.Type != null && xmlToEdit.Type.Equals("rich"))
                    {
                        ImportActionTextFieldContext TextFieldContext = new ImportActionTextFieldContext(form, xmlToEdit, originalItemNodeList, mergeItemNodeList, mergeDocNsResolver);
                        TextFieldContext.doMerge();
                    }
                    removeMergeItemNodeList(mergeItemNodeList);
                    xmlToEdit = xmlToEditOrder.getNext();
                    indexXmlToEdit++;
                }
                //merge single attribute nodes
                XmlNodeList mergeAttrNodeList = DOMUtil.selectNodes(mergeDoc, "//@*", 0, mergeDocNsResolver);
                mergeSingleAttrNodes(form, mergeAttrNodeList);
                //merge single text nodes
                XmlNodeList mergeTextNodeList = DOMUtil.selectNodes(mergeDoc, "//text()", 0, mergeDocNsResolver);
                mergeSingleTextNodes(form, mergeTextNodeList);
            }
            /// <summary>
            /// Each attribute is located in the main document by its owner element's path. If that
            /// element exists, the value is set there, replacing or adding the attribute. If the
            /// element does not exist, the attribute is dropped. Attributes in the URI_XMLNS or
            /// URI_XSI namespaces are skipped, and so is xml:lang.
            /// </summary>
            private static void mergeSingleAttrNodes(Form form, XmlNodeList mergeAttrNodeList)
            {
                foreach (XmlAttribute mergeAttr in mergeAttrNodeList)
                {
                    if (mergeAttr.NamespaceURI == null || (!mergeAttr.NamespaceURI.Equals(JetConstant.URI_XMLNS)
                        && !mergeAttr.NamespaceURI.Equals(JetConstant.URI_XSI)))
                    {
                        if (!mergeAttr.Name.Equals("xml:lang"))
                        {
                            string path = DOMUtil.getElementPath(mergeAttr.OwnerElement);
                            XmlElement node = DOMUtil.selectANode(form.XmlDoc, path, form.XmlNsResolver) as XmlElement;
                            if (node != null)
                            {                                

                                // The namespace-aware SetAttribute puts a namespaced attribute
                                // into the same namespace URI on the main element.
                                node.SetAttribute(mergeAttr.LocalName, mergeAttr.NamespaceURI, mergeAttr.Value);
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Copies elements that hold text and are missing from the main document. The parent
            /// elements are gathered first, without duplicates, so an element with several text
            /// children is handled once. When the element already exists in the main document, its
            /// text is left as it is.
            /// </summary>
            private static void mergeSingleTextNodes(Form form, XmlNodeList mergeTextNodeList)
            {
                ArrayList textParentNodeList = new ArrayList();
                foreach (XmlText mergeTextNode in mergeTextNodeList)
                {
                    if (mergeTextNode.ParentNode is XmlElement && !textParentNodeList.Contains(mergeTextNode.ParentNode))
                    {
                        textParentNodeList.Add(mergeTextNode.ParentNode);
                    }
                }
                foreach (XmlElement mergeElem in textParentNodeList)
                {
                    String path = DOMUtil.getElementPath(mergeElem);
                    XmlElement node = DOMUtil.selectANode(form.XmlDoc, path, form.XmlNsResolver) as XmlElement;
                    if (node == null)
                    {
                        // The parent path is cut at the last "/"; for example, "/a/b/c" gives
                        // "/a/b". If that parent is also missing, the element is not added.
                        String parentPath = path.Substring(0, path.LastIndexOf("/"));                        
                        XmlElement parentNode = DOMUtil.selectANode(form.XmlDoc, parentPath, form.XmlNsResolver) as XmlElement;
                        if (parentNode != null)
                        {
                            // The clone is created in form.XmlDoc, so it can be inserted there.
                            XmlElement clone = CloneUtil.cloneElement(form.XmlDoc, mergeElem);
                            bool append = true;
                            // The clone goes before the first child element where the schema check
                            // allows it. Otherwise it is appended if allowed, and it is dropped
                            // when neither check passes.
                            foreach (XmlNode child in parentNode.ChildNodes)
                            {
                                if (child is XmlElement && SchemaUtil.canInsertBefore(form, parentNode, clone, child as XmlElement))
                                {
                                    parentNode.InsertBefore(clone, child);
                                    append = false;
                                    break;
                                }
                            }
                            if (append && SchemaUtil.canAppendChild(form, parentNode, clone))
                            {
                                parentNode.AppendChild(clone);
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Detaches each node from the merge document. Elements are removed from their parent
            /// and attributes from their owner element. Nodes that have no parent or owner are left
            /// alone.
            /// </summary>
            private static void removeMergeItemNodeList(XmlNodeList mergeItemNodeList)
            {
                foreach (XmlNode originalNode in mergeItemNodeList)
                {
                    if (originalNode is XmlElement)
                    {
                        XmlElement xmlElement = originalNode as XmlElement;
                        if (xmlElement.ParentNode != null)
                        {
                            xmlElement.ParentNode.RemoveChild(xmlElement);
                        }
                    }
                    else if (originalNode is XmlAttribute)
                    {
                        XmlAttribute xmlAttribute = originalNode as XmlAttribute;
                        if (xmlAttribute.OwnerElement != null)
                        {
                            xmlAttribute.OwnerElement.Attributes.Remove(xmlAttribute);
                        }
                    }
                }
            }
            /// <summary>
            /// Keeps only the outermost entry among nested or equal item paths, and the first one
            /// wins on equal paths. For items "/a/b", "/a", "/c": "/a/b" is added; "/a" then
            /// removes "/a/b" because it is nested in "/a", and "/a" is added; "/c" is added. The
            /// result is "/a", "/c".
            /// </summary>
            private static ArrayList removeDuplicateXmlToEdit(ArrayList xmlToEditList)
            {
                ArrayList newXmlToEditList = new ArrayList();
                foreach (XmlToEdit current in xmlToEditList)
                {
                    bool isNew = true;
                    for (int i = 0; i < newXmlToEditList.Count; i++)
                    {
                        XmlToEdit newXmlToEdit = (XmlToEdit)newXmlToEditList[i];
                        if (isSameOrNestedPath(current.Item, newXmlToEdit.Item))
                        {
                            isNew = false;
                            break;
                        }
                        else if (isSameOrNestedPath(newXmlToEdit.Item, current.Item))
                        {
                            //remove newXmlToEdit, because it is nested in current.
                            newXmlToEditList.Remove(newXmlToEdit);
                            // Stepping the index back compensates for the removal shifting later
                            // entries left, so the next entry is not skipped.
                            i--;
                        }
                    }
                    if (isNew)
                    {
                        newXmlToEditList.Add(current);
                    }
                }
                return newXmlToEditList;
            }
            private static bool isSameOrNestedPath(string path, string parentPath)
            {
                // The appended "/" stops sibling prefixes from matching: "/a/bc" is not treated as
                // nested in "/a/b", while "/a/b/c" is.
                return path.Equals(parentPath) || path.StartsWith(parentPath + "/");
            }
            /// <summary>
            /// Matches are gathered first and removed afterwards, because removing from an
            /// ArrayList while enumerating it with foreach throws InvalidOperationException. The
            /// comparison is exact string equality, so an entry for a path nested under the
            /// action's path is kept.
            /// </summary>
            private static void removeXmlToEditByImportAction(ArrayList xmlToEditList, ImportAction importAction)
            {
                ArrayList removeXmlToEditList = new ArrayList();
                foreach (XmlToEdit xmlToEdit in xmlToEditList)
                {
                    if (xmlToEdit.Item.Equals(importAction.source.fullXPath))
                    {
                        removeXmlToEditList.Add(xmlToEdit);
                    }
                }
                foreach (XmlToEdit removeXmlToEdit in removeXmlToEditList)
                {
                    xmlToEditList.Remove(removeXmlToEdit);
                }
            }
            /// <summary>
            /// Acts only when the main document has no matching node and the merge document has at
            /// least one. Only the first merge node is copied, under the element at the same parent
            /// path in the main document. Existing optional content in the main document is never
            /// replaced. If that parent is missing, nothing happens.
            /// </summary>
            private static void mergexOptional(Form form, XmlNodeList mainItemNodeList, XmlNodeList mergeItemNodeList)
            {
                if (mainItemNodeList.Count <= 0 && mergeItemNodeList.Count > 0)
                {
                    XmlNode mergeNode = mergeItemNodeList.Item(0);
                    if (mergeNode is XmlElement)
                    {                        
                        XmlElement mergeElement = (XmlElement)mergeNode;                        
                        XmlElement mergeParentElement = (XmlElement)mergeNode.ParentNode;
                        string mainParentPath = DOMUtil.getElementPath(mergeParentElement);
                        XmlElement mainParentElement = (XmlElement)DOMUtil.selectANode(form.XmlDoc, mainParentPath, form.XmlNsResolver);
                        if (mainParentElement != null)
                        {                            
                            XmlElement clone = CloneUtil.cloneElement(form.XmlDoc, mergeElement);
                            
                            bool append = true;

                            // With no child elements, the insert loop is skipped and the clone is
                            // only considered for appending.
                            if (SchemaUtil.getChildElementCount(mainParentElement) > 0)
                            {                                
                                foreach (XmlNode child in mainParentElement.ChildNodes)
                                {
                                    if (child is XmlElement)
                                    {
                                        XmlElement childElement = (XmlElement)child;                                        
                                        if (SchemaUtil.canInsertBefore(form, mainParentElement, clone, childElement))
                                        {
                                            mainParentElement.InsertBefore(clone, childElement);
                                            append = false;
                                            break;
                                        }
                                    }
                                }
                            }

                            // The clone is dropped when no insert position was allowed and
                            // appending is refused too.
                            if (append && SchemaUtil.canAppendChild(form, mainParentElement, clone))
                            {                                
                                mainParentElement.AppendChild(clone);
                            }
                        }
                    }
                }
            }
        }
    }
}
