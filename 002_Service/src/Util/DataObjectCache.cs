/*
 * Keeps database-loaded data object XML in the ASP.NET application cache under keys taken from the
 * form configuration. The refresh overloads reload all of a manifest's data objects, or one of a
 * form's, through their ADO adapters and insert the results; find returns what is stored, or null
 * when no cache entry is configured for the data object or nothing is cached under its key.
 */
using System.Xml;
using System.Web;
using BravoRo.Service.Entity;
using BravoRo.Service.Worker;

namespace BravoRo.Service.Util
{
	public class DataObjectCache
	{
		public static void refresh(HttpContext context, Manifest manifest)
		{
			foreach (DataObject dataObject in manifest.DataObjectList)
			{
				FormConfigDataObjectCache doc = manifest.FormConfiguration.GetDataObjectCache(dataObject);
				if (doc == null || doc.DataObject == null)
					continue;
				XmlDocument dataObjectXmlDoc = null;
				// Data objects without an ADO adapter are skipped, and a null load result leaves
				// any earlier cached document under that key in place.
				if (doc.DataObject.AdoAdapter != null)
				{
					dataObjectXmlDoc = DataObjectDBLoadWorker.loadDBDataObject(doc.DataObject.AdoAdapter);
				}
				if (dataObjectXmlDoc != null)
					context.Cache.Insert(doc.Key, dataObjectXmlDoc);
			}
		}
		public static void refresh(HttpContext context, Form form, DataObject dataObject)
		{
			FormConfigDataObjectCache doc = form.Manifest.FormConfiguration.GetDataObjectCache(dataObject);
			if (doc == null || doc.DataObject == null)
				return;
			XmlDocument dataObjectXmlDoc = null;
			if (dataObject.AdoAdapter != null)
				dataObjectXmlDoc = DataObjectDBLoadWorker.loadDBDataObject(doc.DataObject.AdoAdapter);
			if (dataObjectXmlDoc != null)
				context.Cache.Insert(doc.Key, dataObjectXmlDoc);
		}
		public static XmlDocument find(Form form, DataObject dataObject)
		{
			FormConfigDataObjectCache doc = form.Manifest.FormConfiguration.GetDataObjectCache(dataObject);
			if (doc == null || doc.DataObject == null)
				return null;
			// The cast relies on only XmlDocument values being stored under these keys, as both
			// refresh overloads do.
			return (XmlDocument)form.HttpContext.Cache.Get(doc.Key);
		}
	}
}
