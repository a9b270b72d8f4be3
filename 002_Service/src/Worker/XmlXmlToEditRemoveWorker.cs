/*
 * Removes nodes selected by an XmlToEdit item from the form's XML data, one at a time or all
 * together. Each removal is first checked against the schema through SchemaUtil. Refused single
 * removals add a message to ModalMessageList. After a removal, up to RemoveAncestors levels of
 * now-empty ancestry can be removed as well. Single removals also recalculate structure-dependent
 * fields and raise the after-change event.
 */
using System;
using System.Xml;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
	internal class XmlXmlToEditRemoveWorker
	{
        /// <summary>
        /// Only nodes whose owner is an element are handled; an attribute's owner is its owner
        /// element, an element's is its parent.
        /// </summary>
        public static void remove(Form form, XmlToEditContext context)
		{
			XmlDocument doc = context.Doc;
			XmlNode foundNode = context.ItemNode;
			XmlNode foundParentNode = DOMUtil.getOwnerNode(foundNode);
			if ( foundParentNode is XmlElement ){
				XmlElement foundParentElement = (XmlElement)foundParentNode;
				if ( foundNode is XmlAttribute ){
					XmlAttribute foundAttr = (XmlAttribute)foundNode;

                    if (SchemaUtil.canRemoveAttr(form, foundParentElement, foundAttr))
					{
						// The path is taken before removal because the detached node no longer has
						// ancestors to build it from.
						String nodePath = DOMUtil.getNodePath( foundAttr );
						foundParentElement.RemoveAttributeNode(foundAttr);

						if (context.XmlToEdit.RemoveAncestors > 0)
						{
							// Ancestors are removed only once the item XPath matches nothing
							// anywhere in the document, i.e. the last matching item was just
							// removed.
							if (getXmlToEditItemXmlNodeList(context).Count <= 0)
							{
								doRemoveAncestors(form, foundParentElement, context.XmlToEdit.RemoveAncestors);
							}
						}
						FormCalculatedFieldWorker.calculateStructureNode( form, foundAttr);
	                    FormCodeDispatchWorker.OnAfterChange(form, nodePath, foundAttr, FormCodeDispatchWorker.Updated, false);
					}
					else
					{
                        String msg = "The item cannot be removed.\nContent for element '" + foundAttr.OwnerElement.LocalName + "' is incomplete according to the DTD/Schema.";
                        form.ModalMessageList.Add(msg);
					}
				}
				else if (foundNode is XmlElement ){
					XmlElement foundElement = (XmlElement)foundNode;

                    if (SchemaUtil.canRemoveChild(form, foundParentElement, foundElement))
					{
                        String nodePath = DOMUtil.getNodePath(foundElement);
						// The master-detail context is updated while the element is still attached
						// to its parent.
						FormMasterDetailContextWorker.updateMasterDetailContext(form, context, foundElement, true);
						foundParentElement.RemoveChild(foundElement);

						if (context.XmlToEdit.RemoveAncestors > 0)
						{
							if (getXmlToEditItemXmlNodeList(context).Count <= 0)
							{
								doRemoveAncestors(form, foundParentElement, context.XmlToEdit.RemoveAncestors);
							}
						}
						FormCalculatedFieldWorker.calculateStructureNode( form, foundElement);
                        FormCodeDispatchWorker.OnAfterChange(form, nodePath, foundElement, FormCodeDispatchWorker.Updated, false);
					}
					else
					{
                        String msg = "The item cannot be removed.\nContent for element '" + foundElement.ParentNode.LocalName + "' is incomplete according to the DTD/Schema.";
						form.ModalMessageList.Add( msg );
					}
				} 
			}
		}

        /// <summary>
        /// Removes every node the item XPath selects that the schema allows, without per-node
        /// messages or after-change events; ancestor removal runs once, starting from the parent of
        /// the last node removed.
        /// </summary>
        public static void removeAll(Form form, XmlToEditContext context)
		{
			XmlDocument doc = context.Doc;
			XmlToEdit xmlToEdit = context.XmlToEdit;
			XmlNodeList nodeList = getXmlToEditItemXmlNodeList(context);
			
			XmlElement needRemoveAncestorsParentElement = null;
			
			foreach (XmlNode foundNode in nodeList){
				XmlNode foundParentNode = DOMUtil.getOwnerNode(foundNode);
				if ( foundParentNode is XmlElement ){
					XmlElement foundParentElement = (XmlElement)foundParentNode;
					if ( foundNode is XmlAttribute ){
						XmlAttribute foundAttr = (XmlAttribute)foundNode;
						if ( SchemaUtil.canRemoveAttr( form, foundParentElement, foundAttr ) ){
							foundParentElement.RemoveAttributeNode( foundAttr );
							needRemoveAncestorsParentElement = foundParentElement;
							FormCalculatedFieldWorker.calculateStructureNode( form, foundAttr);
						}
					}
					else if (foundNode is XmlElement ){
						XmlElement foundElement = (XmlElement)foundNode;
						if ( SchemaUtil.canRemoveChild( form, foundParentElement, foundElement ) ){
							foundParentElement.RemoveChild( foundElement );
							needRemoveAncestorsParentElement = foundParentElement;
							FormCalculatedFieldWorker.calculateStructureNode( form, foundElement);
						}
					} 
				}
			}
			if ( needRemoveAncestorsParentElement != null ){
				doRemoveAncestors( form, needRemoveAncestorsParentElement, xmlToEdit.RemoveAncestors );
			}
		}

        private static XmlNodeList getXmlToEditItemXmlNodeList(XmlToEditContext context)
		{
			XmlToEdit xmlToEdit = context.XmlToEdit;
			XmlDocument doc = context.Doc;
            XmlNodeList nodeList = DOMUtil.selectNodes(doc, xmlToEdit.Item, 0, context.NsResolver);
			return nodeList;
		}

        /// <summary>
        /// Climbs removeAncestors - 1 levels from parentElement and removes the element reached, if
        /// the schema allows it. Example: with 1, parentElement itself is removed from its parent;
        /// with 2, its parent is removed. Stops without removing anything if the climb reaches a
        /// non-element such as the document node.
        /// </summary>
        private static void doRemoveAncestors(Form form, XmlElement parentElement, int removeAncestors)
		{
            if (removeAncestors <= 0)
                return;
			XmlElement lastParentElement = parentElement;
			for ( int i = 0; i < removeAncestors - 1; ++i ){
				if ( lastParentElement.ParentNode is XmlElement ){
					lastParentElement = (XmlElement)lastParentElement.ParentNode;
					if ( lastParentElement != null ) continue;
				}
				return;
			}
			if ( lastParentElement.ParentNode is XmlElement ){
				XmlElement foundParentElement = (XmlElement)lastParentElement.ParentNode;
				if ( foundParentElement != null && SchemaUtil.canRemoveChild(form, foundParentElement, lastParentElement ) ){
					foundParentElement.RemoveChild( lastParentElement );
				}
			}
		}
	}
}
