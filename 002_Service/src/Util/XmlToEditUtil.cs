/*
 * Helpers that link a form's manifest edit entries to nodes in its XML document. They look entries
 * up by name and view, and match nodes by context ids. They build id chains joined by the
 * separator from a node up to the document element, with that element's id last. They also fire
 * DOM event rules for an inserted element, spot image or attachment nodes, and rebuild the form's
 * context node list from its selected node.
 */
using System;
using System.Collections;
using System.Xml;
using System.Security.Cryptography;
using BravoRo.Service.Entity;
using BravoRo.Service.Worker;

namespace BravoRo.Service.Util{
    /// <summary>
	/// Summary description for XmlToEditUtil.
	/// </summary>
	internal class XmlToEditUtil{

		/// <summary>
		/// Returns the first entry with this Name, or null if none has it.
		/// </summary>
		public static XmlToEdit findXmlToEditByName(Form form,string xmlToEditName){
			XmlToEdit foundNode = null;
			ArrayList list = form.Manifest.XmlToEditList;
			foreach(XmlToEdit xmlToEdit in list){
				if(xmlToEdit.Name.Equals(xmlToEditName)){
					foundNode = xmlToEdit;
					break;
				}
			}

			return foundNode;
		}

		/// <summary>
		/// Both Name and ViewName must match; the first entry that matches wins.
		/// </summary>
		public static XmlToEdit findXmlToEditInView(Form form,string xmlToEditName,string viewName){
			XmlToEdit foundNode = null;
			ArrayList list = form.Manifest.XmlToEditList;
			foreach(XmlToEdit xmlToEdit in list){
				if(xmlToEdit.Name.Equals(xmlToEditName)&&xmlToEdit.ViewName.Equals(viewName)){
					foundNode = xmlToEdit;
					break;
				}
			}

			return foundNode;
		}

		/// <summary>
		/// searchs in node array for the contextId array.
		/// </summary>
		/// <param name="nodeList"></param>
		/// <param name="contextIdList"></param>
		/// <returns></returns>
		public static XmlNode findNodeByContextId(XmlNodeList nodeList,ArrayList contextIdList){
			// Context ids are tried in the order given, and the first id that matches any node
			// wins. So with ids ["x","y"] and nodes whose ids are y then x, the second node is
			// returned.
			ArrayList idList = new ArrayList();
			foreach(XmlNode node in nodeList){
				idList.Add(DOMUtil.getNodeJetId(node));
			}
			
			XmlNode contextNode = null;
			foreach(string contextId in contextIdList){
				for(int i=0;i<idList.Count;i++){
					string id = (string) idList[i];
					if(contextId.Equals(id)){
						contextNode = nodeList[i];
						break;
					}
				}
				if(contextNode!=null){
					break;
				}
			}

			return contextNode;
		}


		public static string buildContextIdListByNode(Form form, XmlNode node){
			// The chain starts with the node's own id. For an attribute, the owner element comes
			// next, because an attribute has no ParentNode. The loop below expects the node to lie
			// under the document element.
			string contextIdList = DOMUtil.getNodeJetId(node);
			if(node.Equals(form.XmlDoc.DocumentElement)){
				return contextIdList;
			}

			XmlNode n = null;
			if(node is XmlAttribute){
				n = ((XmlAttribute)node).OwnerElement;
			}
			else{
				n = node.ParentNode;
			}

			while(!n.Equals(form.XmlDoc.DocumentElement)){
				contextIdList = contextIdList + JetConstant.ID_SEPARATOR + DOMUtil.getNodeJetId(n);
				n = n.ParentNode;
			}

			contextIdList = contextIdList + JetConstant.ID_SEPARATOR + DOMUtil.getNodeJetId(form.XmlDoc.DocumentElement);
			return contextIdList;
		}


		public static ArrayList getItemComponents(Form form, XmlNode node){
			ArrayList list = new ArrayList();
			string path = DOMUtil.getNodePath(node);
			foreach(XmlToEdit xmlToEdit in form.Manifest.XmlToEditList){
				if(xmlToEdit.Item.Equals(path)){
					list.Add(xmlToEdit.Component);
				}
			}

			return list;
		}
		
		/// <summary>
		/// Runs a rule for each handler whose Match equals the edit item path. A null element or a
		/// missing handler list does nothing.
		/// </summary>
		public static void domEventHandler(Form form,XmlToEditContext context,XmlElement insertedElement){
			if(insertedElement==null||form.Manifest.DomEventHandlerList==null){
                return;
			}

			foreach(DOMEventHandler domEventHandler in form.Manifest.DomEventHandlerList){
				if(context.XmlToEdit.Item.Equals(domEventHandler.Match)){
					FormRuleSectionWorker.runRule(form,domEventHandler,insertedElement);
				}
			}
		}

			
		/// <summary>
		/// Compares only the last step name of each image or attachment item path with
		/// element.Name, so elements with that name anywhere in the document also count.
		/// </summary>
		public static bool isBASE64Data(Form form,XmlElement element){
			foreach(XmlToEdit xmlToEdit in form.Manifest.XmlToEditList){
				if(xmlToEdit.Component.Equals(JetConstant.CMP_xImage)||xmlToEdit.Component.Equals(JetConstant.CMP_xFileAttachment)){
					string nodeName = ExpressionUtil.parseTargetNodeName(xmlToEdit.Item);
					if(nodeName.Equals(element.Name)){
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// With no selected node, the chain is just the document element's id. With a context list,
		/// it walks the list from the root end toward the selected node and stops at the first node
		/// without an owner. The selected node's chain is used only if every node has an owner;
		/// otherwise the chain starts from the last node that passed.
		/// </summary>
		public static string buildContextIdArray(Form form){
			string contextIdList=null;
			if(form.SelectNode==null){
				contextIdList = DOMUtil.getNodeJetId(form.XmlDoc.DocumentElement);
			}
			else if(form.ContextNodeList!=null){
				ArrayList contextNodeList = new ArrayList();
				contextNodeList.AddRange(form.ContextNodeList);
				contextNodeList.Reverse();
				XmlNode mainNode = form.XmlDoc.DocumentElement;
				bool haveOwnerNode = true;
				foreach(XmlNode node in contextNodeList){
					if(!DOMUtil.hasOwnerNode(node)){
						haveOwnerNode = false;
						break;
					}

					mainNode = node;
				}

				if(haveOwnerNode){
					contextIdList = buildContextIdListByNode(form,form.SelectNode);
				}
				else{
					contextIdList = buildContextIdListByNode(form,mainNode);
				}
			}
			else{
				contextIdList = buildContextIdListByNode(form,form.SelectNode);
			}

			return contextIdList;
		}


		/// <summary>
		/// Rebuilds ContextNodeList as the selected node followed by its owner chain, until a null
		/// or the document is reached. If the chain does not end at the document element, that
		/// element is appended, so the list always ends with it. SelectNode must not be null.
		/// </summary>
		public static void refreshContextNodeListBySelectNode(Form form){
			if(form.ContextNodeList==null){
				form.ContextNodeList = new ArrayList();	
			}
			
			form.ContextNodeList.Clear();

			bool hasAllContextNode = true;
			
			XmlNode currNode = form.SelectNode;
			
			if(currNode.Equals(form.XmlDoc.DocumentElement)){
				//mainNode 
				form.ContextNodeList.Add(currNode);
			}
			else{
				//subNode 
				form.ContextNodeList.Add(currNode);
				currNode = DOMUtil.getOwnerNode(currNode);
				while(currNode!=null && !(currNode is XmlDocument)){
                    form.ContextNodeList.Add(currNode);
					currNode = DOMUtil.getOwnerNode(currNode);
				}

				//broken
				if(!form.ContextNodeList[form.ContextNodeList.Count-1].Equals(form.XmlDoc.DocumentElement)){
					hasAllContextNode = false;
				}
			}

			//combine unknow node to document element.
			if(!hasAllContextNode){
				form.ContextNodeList.Add(form.XmlDoc.DocumentElement);
			}
		}

		
	}
}
