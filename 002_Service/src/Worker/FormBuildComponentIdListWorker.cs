/*
 * Rebuilds the form's NoBreakIdList and ListIdList from the manifest's XmlToEdit entries for the
 * current view, replacing any earlier lists. Each entry's Item path is selected against the form
 * document and the JetId values of the matched nodes are collected; entries lacking a component or
 * type are skipped.
 */
using System;
using System.Collections;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;


namespace BravoRo.Service.Worker
{
	//this is only for normal form (not for SDS)
	internal class FormBuildComponentIdListWorker
	{
		public static void buildComponentIdList(Form form)
		{
			XmlElement docEl=form.XmlDoc.DocumentElement;
			ArrayList xmlToEditList=form.Manifest.XmlToEditList;

			ArrayList noBreakIdList=new ArrayList();
			ArrayList listIdList=new ArrayList();

			foreach(XmlToEdit xte in xmlToEditList)
			{
				if(xte.ViewName.Equals(form.View.Name))
				{
					String component=xte.Component;
					String type=xte.Type;
					if(component != null && type !=null)
					{
						// Plain and formatted xField entries add the JetId of each matched
						// element.
						if(component.Equals(JetConstant.CMP_xField))
						{
							if( type.Equals(JetConstant.xField_Plain) || type.Equals(JetConstant.xField_Formatted))
							{
								String item=xte.Item;
								XmlNodeList xklist=DOMUtil.selectNodes(docEl, item, 0, form.XmlNsResolver);
								foreach(XmlNode k in xklist)
								{
									if(k is XmlElement)
									{
										String jetId=DOMUtil.getNodeJetId(k);
										noBreakIdList.Add(jetId);
									}
								}
							}
						}
						else if(component.Equals(JetConstant.CMP_xTextList) && xte.MultiSelectListBoxRef==null)
						{
							String item=xte.Item;
							XmlNodeList xlist=DOMUtil.selectNodes(docEl, item, 0, form.XmlNsResolver);
							foreach(XmlNode x in xlist)
							{
								String jetId=DOMUtil.getNodeJetId(x);
								// Text-list entries without a MultiSelectListBoxRef add one id per
								// matched node of any kind: its JetId joined to the entry's Name
								// by JetConstant.INNER_SEPARATOR.
								jetId=jetId+JetConstant.INNER_SEPARATOR+xte.Name;
								listIdList.Add(jetId);
							}
						}
					}
				}
			}			
			form.NoBreakIdList=noBreakIdList;
			form.ListIdList=listIdList;
		}
	}
}
