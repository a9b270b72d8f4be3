/*
 * Loads a database-backed data object into the form's DataTable, keyed by the data object's name.
 * Depending on the form configuration it either reads the document from DataObjectCache,
 * refreshing that cache first when Refresh is Form, or runs the adapter's command into a DataSet,
 * converts it to XML and rewraps the rows under a dfs:dataFields element. Two lookups by name
 * report whether a data object is cached and fetch its cached document.
 */
using System;
using System.Data;

using System.Resources;
using System.Xml;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	internal class DataObjectDBLoadWorker
	{
		#region loadDBDataObject()

		/// <summary>
		/// Empty template for every built document; it declares the d prefix used by the cloned row
		/// elements.
		/// </summary>
		private static string DataFormXml=
			@"<?xml version='1.0' encoding='utf-8'?> 
		<dfs:myFields 
		xmlns:d='http://schemas.microsoft.com/office/infopath/2003/ado/dataFields' 
		xmlns:dfs='http://schemas.microsoft.com/office/infopath/2003/dataFormSolution'>
			<dfs:dataFields></dfs:dataFields>
		</dfs:myFields>";


		public static void loadDBDataObject(Form form, DataObject dataObject, DataADOAdapter adoAdapter)
		{
			FormConfigDataObjectCache dataObjectCache=form.Manifest.FormConfiguration.GetDataObjectCache(dataObject);

			if(dataObjectCache !=null)
			{
				// Refresh equal to Form rebuilds the cache entry before it is read below, while
				// Template reads whatever is already cached; any other Refresh value leaves
				// DataTable without an entry.
				if(dataObjectCache.Refresh.Equals(FormConfigDataObjectCache.Form))
				{
					DataObjectCache.refresh(form.HttpContext, form, dataObject);
				}

				if(dataObjectCache.Refresh.Equals(FormConfigDataObjectCache.Template) 
					||dataObjectCache.Refresh.Equals(FormConfigDataObjectCache.Form))
				{
					XmlDocument cachedDataDoc=DataObjectCache.find(form, dataObject);
					if(cachedDataDoc !=null)
					{
						HashtableUtil.addSafety(form.DataTable, dataObject.Name,cachedDataDoc);
					}
					else throw new ObtaLioException("Cannot find "+dataObject.Name+ " in Cache.", "DODBL01");
				}
			}
			else
			{
				XmlDocument dataDoc=loadDBDataObject(adoAdapter);
				HashtableUtil.addSafety(form.DataTable, dataObject.Name, dataDoc);
				// Calculated fields run only for freshly loaded documents, not for cached ones.
				FormCalculatedFieldWorker.calculateDataSource(form, dataObject.Name);
			}
		}

		public static XmlDocument loadDBDataObject(DataADOAdapter adoAdapter)
		{
			//load DataSet
			DataSet dataSet=new DataSet();
			DBContext dbContext;
			try
			{
				dbContext=new DBContext(adoAdapter, adoAdapter.CommandText);
				// The filled table is named after TableName, which writeDataSet uses again to turn
				// it into XML.
				dbContext.DbDataAdapter.Fill(dataSet, adoAdapter.TableName);
				dbContext.close();
			}
			catch(Exception ex)
			{
				throw ex;
			}

			XmlDocument xmlDoc=DBDataSetXMLWriter.writeDataSet(dataSet, adoAdapter.TableName); 
			XmlDocument dataDoc=buildDataDoc(xmlDoc);
			return dataDoc;
		}

		private static XmlDocument buildDataDoc(XmlDocument dataDoc)
		{
			XmlDocument myDataDoc=new XmlDocument();
			myDataDoc.LoadXml(DataFormXml);
			NamespaceResolver mynsResolver=new NamespaceResolver(myDataDoc);

			XmlElement dataDocDataFieldsEle=(XmlElement)DOMUtil.selectOneNode(myDataDoc.DocumentElement, "/dfs:myFields/dfs:dataFields",mynsResolver);
			//create InfoPath data doc

			foreach(XmlNode node in dataDoc.DocumentElement.ChildNodes)
			{
				// Only element children of the DataSet XML root are copied, so text and whitespace
				// between rows are skipped; each is cloned into the new document with the d prefix
				// and JetConstant.URI_D.
				if(node is XmlElement)
				{
					XmlElement element=(XmlElement)node;
					XmlElement groupElement=CloneUtil.cloneNsElement(myDataDoc, element, "d", JetConstant.URI_D);
					dataDocDataFieldsEle.AppendChild(groupElement);
				}
			}

			return myDataDoc;
		}

		public static bool isCachedDataObject(Form form, String name)
		{
			foreach (DataObject dataObject in form.Manifest.DataObjectList)
			{
				// Only data objects with an ADO adapter and a cache configuration count as cached.
				if (dataObject.AdoAdapter!=null && dataObject.Name.Equals(name) && form.Manifest.FormConfiguration.GetDataObjectCache(dataObject)!=null) 
				{
					return true;
				}
			}

			return false;
		}

		public static XmlDocument getCachedDataObject(Form form, String name)
		{
			foreach (DataObject dataObject in form.Manifest.DataObjectList)
			{
				// The first data object with this name decides the result: a missing cache entry
				// throws, while a name that matches no data object returns null.
				if (dataObject.Name.Equals(name)) 
				{
					XmlDocument cachedDataDoc=DataObjectCache.find(form, dataObject);
					if(cachedDataDoc ==null) throw new ObtaLioException("Cannot find "+dataObject.Name+ " in Cache.", "DODBL02");
					return cachedDataDoc;
				}
			}

			return null;
		}
			
		#endregion
	}
	
}
