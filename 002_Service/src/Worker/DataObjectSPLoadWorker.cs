/*
 * Loads a SharePoint list into the form's DataTable as an InfoPath-style data document. The rows
 * come from the Lists web service GetListItems call; each z:row becomes one group element under
 * dfs:dataFields, holding one value per configured field read from the row's ows_ attribute. The
 * short overload looks up the login connection and passes it to the long one, which also runs the
 * form's calculated fields for the new data source.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;

using BravoRo.Service.Entity;
using BravoRo.SharePointLists;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	internal class DataObjectSPLoadWorker
	{
		#region loadSPDataObject()
		private static string DataFormXml=
			@"<?xml version='1.0' encoding='utf-8'?> 
		<dfs:myFields 
		xmlns:dfs='http://schemas.microsoft.com/office/infopath/2003/dataFormSolution'>
			<dfs:dataFields></dfs:dataFields>
		</dfs:myFields>";


		public static void loadSPDataObject(Form form, DataObject dataObject, DataSPListAdapter spListAdapter)
		{
			UnauthorizedConnection loginConnection=DataWebUnauthorizedWorker.findLoginConnection(form, spListAdapter);
			loadSPDataObject(form, dataObject, spListAdapter, loginConnection);
		}

		public static void loadSPDataObject(Form form, DataObject dataObject, DataSPListAdapter spListAdapter, UnauthorizedConnection loginConnection)
		{
			//get spListXml
			XmlNode spListXml=queryList(form, spListAdapter, loginConnection);
			// A null reply from the service is treated as a failed load.
			if(spListXml==null) throw new ObtaLioException("Cannot load SharePoint List "+dataObject.Name, "DOSPL");


			XmlNamespaceManager manager=new XmlNamespaceManager(spListXml.OwnerDocument.NameTable);
			manager.AddNamespace("sp", "http://schemas.microsoft.com/sharepoint/soap/");
			manager.AddNamespace("z", "#RowsetSchema");
			manager.AddNamespace("y", "http://schemas.microsoft.com/sharepoint/soap/ois/");
			manager.AddNamespace("w", "http://schemas.microsoft.com/WebPart/v2");
			manager.AddNamespace("d", "http://schemas.microsoft.com/sharepoint/soap/directory/");
			// Only the z prefix is used in the query; rows are selected at any depth below the
			// reply.
			XmlNodeList spListNodes=spListXml.SelectNodes(".//z:row", manager);
			
			
			//create InfoPath data doc
			XmlDocument dataDoc=new XmlDocument();
			dataDoc.LoadXml(DataFormXml);
			NamespaceResolver mynsResolver=new NamespaceResolver(dataDoc);
			XmlElement dataDocDataFieldsEle=(XmlElement)DOMUtil.selectOneNode(dataDoc.DocumentElement, "/dfs:myFields/dfs:dataFields",mynsResolver);

			//dateTime pattern
			Regex myRegEx=new Regex("^\\d+;#");
			foreach(XmlElement element in spListNodes)
			{	
				XmlElement groupEle=null;
				// IsRW decides the layout: a d-prefixed group in JetConstant.URI_RWD with one
				// child element per field, otherwise a dfs-prefixed group carrying the values as
				// attributes.
				if(spListAdapter.IsRW) groupEle=dataDoc.CreateElement("d", spListAdapter.Group, JetConstant.URI_RWD);
				else groupEle=dataDoc.CreateElement("dfs", spListAdapter.Group, JetConstant.URI_DFS);

				foreach(DataField dataField in spListAdapter.FieldList)
				{
					string columnValue=element.GetAttribute("ows_"+dataField.SharePointName);

					// GetAttribute returns an empty string for a missing attribute; an empty Title
					// falls back to ows_LinkTitle.
					if(columnValue ==null || columnValue.Length <=0)
					{
						if(dataField.SharePointName.Equals("Title"))
						{
							columnValue=element.GetAttribute("ows_LinkTitle");
						}
					}	

					//handle dateTime pattern
					if(myRegEx.IsMatch(columnValue))
					{
						// Values starting with digits and ";#" keep only the part after the first
						// #, so "12;#Smith" becomes "Smith".
						columnValue=columnValue.Substring(columnValue.IndexOf("#")+1);
					}

					if(spListAdapter.IsRW)
					{
						XmlElement columnElement=groupEle.OwnerDocument.CreateElement("d", dataField.InfoPathName,  JetConstant.URI_RWD);
						columnElement.InnerText=columnValue;
						groupEle.AppendChild(columnElement);
					}
					else 
					{
						groupEle.SetAttribute(dataField.InfoPathName, columnValue);
					}					
				}
				
				dataDocDataFieldsEle.AppendChild(groupEle);
			}

			//store InfoPath data doc
			HashtableUtil.addSafety(form.DataTable, dataObject.Name, dataDoc);
			FormCalculatedFieldWorker.calculateDataSource(form, dataObject.Name);		
		}


		//queryList
		private static XmlNode queryList(Form form, DataSPListAdapter spListAdapter, UnauthorizedConnection loginConnection)
		{
			Lists lists=new Lists();
			// SiteUrl is joined directly to the service path, so it needs a trailing slash.
			lists.Url=spListAdapter.SiteUrl+"_vti_bin/Lists.asmx";
			lists.PreAuthenticate=true;
						
			lists.Credentials = DataWebUnauthorizedWorker.getCredentialCache(form.HttpContext, new Uri(lists.Url), loginConnection);

			XmlDocument doc=new XmlDocument();
			XmlNode node = doc.CreateNode(XmlNodeType.Element, "ViewFields", "");

			XmlNode ndQuery=lists.GetListItems(spListAdapter.Guid, null, null,node, null, null, null);

			// After the request returns, the login connection is kept in the session under the
			// adapter's Id when a session exists.
			if(form.HttpContext.Session !=null) form.HttpContext.Session[spListAdapter.Id]=loginConnection;

			return ndQuery;
		}

		#endregion
	}
}
