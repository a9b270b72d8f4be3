using System.Xml;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Applies posted values of secondary data source fields (jet ids "_s_&lt;dataObjectId&gt;_...") to the documents of form.DataTable.
	/// </summary>
	internal class SDSUpdater
	{
		private static string SDSPrefix = "_s_";

		/// <summary>
		/// Sets every posted field DocId + "_s_..." into its node of the secondary data source document.
		/// </summary>
		public static void updateSDS(Form form)
		{
			string keyPrefix = JetConstant.DocId + SDSPrefix;
			foreach (string key in form.ParamTable.Keys)
			{
				if (!key.StartsWith(keyPrefix))
				{
					continue;
				}
				string jetId = FieldUtil.getPureJetId(key.Substring(JetConstant.DocId.Length));
				XmlDocument sdsDataDoc = findSDSDataDoc(form, jetId);
				if (sdsDataDoc == null || sdsDataDoc.DocumentElement == null)
				{
					continue;
				}
				XmlNode node = DOMUtil.findNodeByJetId(sdsDataDoc, jetId);
				if (node != null)
				{
					DOMUtil.setNodeValue(node, (string)form.ParamTable[key]);
				}
			}
		}

		/// <summary>
		/// Returns the document of the data object named by the jet id "_s_&lt;dataObjectId&gt;_...", or null.
		/// </summary>
		public static XmlDocument findSDSDataDoc(Form form, string jetId)
		{
			if (jetId == null || !jetId.StartsWith(SDSPrefix))
			{
				return null;
			}
			string rest = jetId.Substring(SDSPrefix.Length);
			int end = rest.IndexOf('_');
			string dataObjectId = end < 0 ? rest : rest.Substring(0, end);
			foreach (DataObject dataObject in form.Manifest.DataObjectList)
			{
				if (dataObjectId.Equals(dataObject.Id))
				{
					return form.DataTable[dataObject.Name] as XmlDocument;
				}
			}
			return null;
		}
	}
}
