/*
 * Merges items posted from the client into one BDC entity field of the form's XML. Request
 * parameters name the context node by jet id, the EXI configuration and the added items as XML.
 * The container is emptied when MultiItem is "0", and entities with a blank first id are removed.
 * Each posted item whose id is not already present is appended as a new pc:BDCEntity holding its
 * display name, reference and first id.
 */
using System;
using System.Xml;
using System.Collections;


using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	internal class EXIAddItemsWorker
	{
		public static void addItems(Form form)
		{
			string contextId = form.ParamTable [ "xdoc_param_exi_context_id" ] as string;
			string exiId=form.ParamTable["xdoc_param_exi_id"] as string;
			XmlElement contextNode = DOMUtil.findNodeByJetId(form,contextId) as XmlElement;
			if(contextNode!=null)
			{
				// Entities live under the pc:BDCAssociatedEntity child, not under the context node
				// itself.
				contextNode = DOMUtil.selectOneNode(contextNode,"pc:BDCAssociatedEntity",form.XmlNsResolver) as XmlElement;
				
				string addedXml = form.ParamTable["xdoc_param_exi_added_xml"] as string;
				XmlDocument addedDoc = new XmlDocument();
				// With no resolver, the posted XML cannot pull in external resources.
				addedDoc.XmlResolver = null;
				addedDoc.LoadXml(addedXml);
				EXIInfo exiInfo = (EXIInfo)form.Manifest.EXIInfoTable[exiId];
				if(exiInfo.MultiItem.Equals("0"))
				{
					// After this clear, every posted item counts as new below.
					contextNode.InnerXml="";
				}
				/** delete first **/
				string xpath="pc:BDCEntity/pc:EntityId1";
				ArrayList idList = new ArrayList();
				XmlNodeList nodeList = DOMUtil.selectNodes(contextNode,xpath,0,form.XmlNsResolver);
				// Collects the existing non-blank ids. An entity whose first id is blank is
				// removed from the container.
				foreach(XmlElement node in nodeList)
				{
					string id = node.InnerText.Trim();
					if(id.Length>0)
					{
						idList.Add(id);
					}
					else
					{
						 contextNode.RemoveChild(node.ParentNode);
					}
				}
				
				// Expected input shape: /Items/Item, each with Id, DisplayName and EIR children.
				XmlNodeList itemNodes=addedDoc.SelectNodes("/Items/Item");
				foreach(XmlElement itemNode in itemNodes)
				{
					string id = DOMUtil.getNodeValue(itemNode.SelectSingleNode("Id"));
					string displayName = DOMUtil.getNodeValue(itemNode.SelectSingleNode("DisplayName"));
					string eir = DOMUtil.getNodeValue(itemNode.SelectSingleNode("EIR"));
					bool found=false;
					
					foreach(string idStr in idList)
					{
						if(id.Equals(idStr))
						{
							found=true;
						}					
					}
					
					// Only unseen ids are added. For example, existing ids A and B with posted
					// items B and C add only C.
					if(!found)
					{
						// Elements are created in the form document so they can be appended to
						// contextNode. EntityId2 to EntityId5 are left empty.
						XmlElement entityElem = form.XmlDoc.CreateElement("pc","BDCEntity","http://schemas.microsoft.com/office/infopath/2007/PartnerControls");
						contextNode.AppendChild(entityElem);
			
			
						XmlElement displayNameElem = form.XmlDoc.CreateElement("pc","EntityDisplayName","http://schemas.microsoft.com/office/infopath/2007/PartnerControls");
						displayNameElem.InnerText = displayName;
						entityElem.AppendChild(displayNameElem);
						
						XmlElement eirElem = form.XmlDoc.CreateElement("pc","EntityInstanceReference","http://schemas.microsoft.com/office/infopath/2007/PartnerControls");
						eirElem.InnerText = eir;
						entityElem.AppendChild(eirElem);
	
						XmlElement id1Elem = form.XmlDoc.CreateElement("pc","EntityId1","http://schemas.microsoft.com/office/infopath/2007/PartnerControls");
						id1Elem.InnerText=id;
						entityElem.AppendChild(id1Elem);
	
						XmlElement id2Elem = form.XmlDoc.CreateElement("pc","EntityId2","http://schemas.microsoft.com/office/infopath/2007/PartnerControls");
						entityElem.AppendChild(id2Elem);
	
						XmlElement id3Elem = form.XmlDoc.CreateElement("pc","EntityId3","http://schemas.microsoft.com/office/infopath/2007/PartnerControls");
						entityElem.AppendChild(id3Elem);
	
						XmlElement id4Elem = form.XmlDoc.CreateElement("pc","EntityId4","http://schemas.microsoft.com/office/infopath/2007/PartnerControls");
						entityElem.AppendChild(id4Elem);
	
						XmlElement id5Elem = form.XmlDoc.CreateElement("pc","EntityId5","http://schemas.microsoft.com/office/infopath/2007/PartnerControls");
						entityElem.AppendChild(id5Elem);
					}	   
				}

			}

		}
	}
}
