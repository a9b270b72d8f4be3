/*
 * Copies XML form data into DataTable rows and checks it for record-order attributes.
 * fillDataTable selects the elements in the d namespace whose name matches the table and adds one
 * row per element, filling columns from same-named attributes; isAllNewRecords reports whether a
 * record-order attribute in the xdado namespace is found from the dataFields element.
 */
using System;
using System.Xml;
using System.Data;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for DBDataTableFiller.
	/// </summary>
	public class DBDataTableFiller
	{
		public static DataTable fillDataTable(
			DataSet dataSet,
			XmlDocument xmlDoc,
			string tableName
			)
		{
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
			nsmgr.AddNamespace("d", JetConstant.URI_D);

			XmlNodeList tableList = DOMUtil.selectNodes(
				xmlDoc.DocumentElement, 
				"//d:"
				+ tableName,
				0,
				nsmgr
			);
			// If the data set has no table with this name, the selected elements are ignored and
			// null is returned.
			DataTable dataTable = dataSet.Tables[tableName];
			if (dataTable != null)
			{
				foreach (XmlElement tableElem in tableList)
				{
					DataRow row = dataTable.NewRow();
					foreach (DataColumn column in dataTable.Columns)
					{
						string columnString = tableElem.GetAttribute(column.ColumnName);
						// GetAttribute returns an empty string for a missing attribute, so missing
						// and empty attributes both leave the column at its default; an element
						// with none of the column attributes still adds a row.
						if ( columnString.Length > 0)
							row[column.ColumnName] = columnString;
					}
					dataTable.Rows.Add(row);
				}
			}
			return dataTable;
		}
		public static bool isAllNewRecords(XmlDocument xmlDoc)
		{
			string[] dataFieldsLocalNames = new String[]{"dataFields"};
			XmlElement element = DOMUtil.findElementByLocalNames(
				xmlDoc,
				dataFieldsLocalNames
				);
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
			nsmgr.AddNamespace("xdado", JetConstant.URI_XDADO);

			XmlNodeList nodeList = DOMUtil.selectNodes(
				element, 
				"//@xdado:"
				+ JetConstant.ObtaLioADORecOrderLocalName,
				0,
				nsmgr
				);
			// Zero matches yields true; one or more matches yields false.
			if (nodeList.Count <= 0)
				return true;
			return false;
		}

	}

}
