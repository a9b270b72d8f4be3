/*
 * Rewrites menu markup so that only read-only actions remain, then renumbers ids in each menu
 * table.
 */
using System;
using System.Xml;
using System.Collections;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for MenuUtil.
	/// </summary>
	internal class MenuUtil
	{
		/// <summary>
		/// True only for the file-attachment component's open and save-as actions, written as
		/// component::action.
		/// </summary>
		public static bool isReadonlyMenuButton(XmlElement menuButtonElement){
			string action = menuButtonElement.GetAttribute("action");
			if(action.Equals(JetConstant.CMP_xFileAttachment + "::" +JetConstant.MNU_ACT_OPEN) || action.Equals(JetConstant.CMP_xFileAttachment + "::" +JetConstant.MNU_ACT_SAVEAS)){
				return true;
			}
			return false;
		}

		public static string format2ReadonlyMenu(string menuHtml){
			XmlDocument menuDoc = new XmlDocument();
			// menuHtml must be well-formed XML, or LoadXml throws XmlException.
			menuDoc.LoadXml(menuHtml);
			ArrayList actionMenuComponentList = new ArrayList();
			// Rows from all tables are scanned in one pass, so the flags below carry over from one
			// table into the next.
			XmlNodeList menuButtons = menuDoc.SelectNodes("/div/table/tr");
			bool lastMenuIsAction = false;
			bool isInData = false;
			foreach(XmlElement menuButton in menuButtons){
				string action = menuButton.GetAttribute("action");
				// Rows with no action, or with a view or formatting action, are kept, and they
				// stop a following separator from being removed.
				if(action.Length==0 || action.Equals(JetConstant.MNU_ACT_NOERRORFORMATTING) || action.Equals(JetConstant.MNU_ACT_SWITCHVIEW) || action.Equals(JetConstant.MNU_ACT_PRINTABLEVERSION)){
					lastMenuIsAction = false;
					continue;
				}
				// A separator directly after a removed action row is dropped. Once any open or
				// save-as row has been seen, isInData stays true and no later separator is
				// removed.
				if(action.Equals(JetConstant.MNU_ACT_NONE)){
					if(lastMenuIsAction && !isInData){
						actionMenuComponentList.Add(menuButton);
					}
					lastMenuIsAction = false;
					continue;
				}
				// Open and save-as rows are kept, while every other action row is queued for
				// removal.
				if(action.Equals(JetConstant.MNU_ACT_OPEN) || action.Equals(JetConstant.MNU_ACT_SAVEAS)){
					isInData = true;
				}
				else{
					actionMenuComponentList.Add(menuButton);
				}
				lastMenuIsAction = true;
			}//foreach
			// Rows are removed only after the scan, so the node list being enumerated is not
			// modified during the loop.
			foreach(XmlElement menu in actionMenuComponentList){
				menu.ParentNode.RemoveChild(menu);
			}

			int menuIndex = 0;
			XmlNodeList menuTableList = menuDoc.SelectNodes("/div/table");
			foreach(XmlElement menuTable in menuTableList){
				int index = 0;
				menuButtons = menuTable.SelectNodes("tr");
				foreach(XmlElement menuButton in menuButtons){
					string id = menuButton.GetAttribute(JetConstant.HTML_id);
					if(id.Length>0){
						// Only rows that already have an id are renumbered, with a per-table
						// counter. For example, the third such row in the second table becomes
						// "2.menu1" and its text cell becomes "2.text1".
						menuButton.SetAttribute(JetConstant.HTML_id, index + ".menu" + menuIndex);
						XmlNodeList menuComponents = menuButton.SelectNodes("td");
						foreach(XmlElement menuComponent in menuComponents){
							string menuComponentId = menuComponent.GetAttribute(JetConstant.HTML_id);
							// IndexOf must be greater than 0, so a cell id that starts with
							// "check" is not renamed.
							if(menuComponentId.IndexOf("check")>0){							
								menuComponent.SetAttribute(JetConstant.HTML_id, index + ".check" + menuIndex);
							}
							else if(menuComponentId.IndexOf("text")>0){							
								menuComponent.SetAttribute(JetConstant.HTML_id, index + ".text" + menuIndex);
							}
							else if(menuComponentId.IndexOf("arrow")>0){
								menuComponent.SetAttribute(JetConstant.HTML_id, index + ".arrow" + menuIndex);
							}
						}//menuComponent
						index++;
					}
				}//menuButton
				menuIndex++;
			}//menu table
			return menuDoc.OuterXml;
		}
	}
}
