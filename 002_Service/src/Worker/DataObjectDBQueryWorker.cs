/*
 * Runs the ADO query of the main data source and writes the records into the form. queryDoc builds
 * a where clause from the query element named after the adapter's table, fills a DataSet,
 * serializes it, and stamps each record with its row index. It then replaces the content of
 * dataFields with copies in the d namespace and stores the DataSet in the form session.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using System.Xml;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// ADO query of the main data source: the values of dfs:queryFields filter the query,
	/// the records replace the content of dfs:dataFields.
	/// </summary>
	internal class DataObjectDBQueryWorker
	{
		public static void queryDoc(Form form, DataADOAdapter adoAdapter)
		{
			XmlElement queryFieldsElement=DOMUtil.findElementByLocalNames(form.XmlDoc, new string[]{"queryFields"});
			XmlElement dataFieldsElement=DOMUtil.findElementByLocalNames(form.XmlDoc, new string[]{"dataFields"});
			if(dataFieldsElement==null) throw new ObtaLioException("No dataFields in the form.", "DODBQ01");

			string where="";
			if(queryFieldsElement !=null)
			{
				XmlElement queryElement=DOMUtil.findChildElementByLocalName(queryFieldsElement, adoAdapter.TableName);
				// Without queryFields or a matching query element, where stays empty and the query
				// runs unfiltered.
				if(queryElement !=null) where=buildWhere(adoAdapter, queryElement);
			}

			//load DataSet
			DataSet dataSet=new DataSet();
			DBContext dbContext=new DBContext(adoAdapter, DBUtil.buildQuerySQL(adoAdapter.CommandText, where));
			try
			{
				dbContext.DbDataAdapter.Fill(dataSet, adoAdapter.TableName);
			}
			finally
			{
				// close is in finally so the connection is released even when Fill throws.
				dbContext.close();
			}

			XmlDocument resultDoc=DBDataSetXMLWriter.writeDataSet(dataSet, adoAdapter.TableName);
			DataTable mainTable=dataSet.Tables[adoAdapter.TableName];
			DataRow[] rows=new DataRow[mainTable.Rows.Count];
			mainTable.Rows.CopyTo(rows, 0);
			setRecOrder(resultDoc.DocumentElement, 0, mainTable, rows);

			//replace the records of the form
			XmlElement root=form.XmlDoc.DocumentElement;
			// GetPrefixOfNamespace gives an empty string when no prefix is bound, so the xdado
			// declaration is added only when missing.
			if(root.GetPrefixOfNamespace(JetConstant.URI_XDADO).Length <=0)
			{
				root.SetAttribute("xmlns:xdado", JetConstant.URI_XDADO);
			}
			string prefix=root.GetPrefixOfNamespace(JetConstant.URI_D);
			if(prefix.Length <=0) prefix="d";

			DOMUtil.removeChildNodes(dataFieldsElement);
			foreach(XmlNode node in resultDoc.DocumentElement.ChildNodes)
			{
				if(node is XmlElement)
				{
					dataFieldsElement.AppendChild(CloneUtil.cloneNsElement(form.XmlDoc, (XmlElement)node, prefix, JetConstant.URI_D));
				}
			}

			//DataObjectDBSubmitWorker maps the records to these rows by their order attribute
			FormSession.updateDataSet(form, dataSet);
		}

		//the non-empty attributes of q:table as "column = value" conditions
		private static string buildWhere(DataADOAdapter adoAdapter, XmlElement queryElement)
		{
			DBSelectCommand mainCmd=(DBSelectCommand)adoAdapter.DBSelectCommandList[0];
			// A "[" anywhere in the select text switches column quoting to brackets; otherwise
			// double quotes are used.
			bool bracketQuote=mainCmd.CommandText.IndexOf("[") >=0;
			DataTable schemaTable=null;

			StringBuilder where=new StringBuilder();
			foreach(XmlAttribute attr in queryElement.Attributes)
			{
				// Namespaced attributes, the jet id and empty values are skipped, so an empty
				// query field adds no condition.
				if(attr.NamespaceURI.Length >0 || attr.Name.Equals(JetConstant.JetId) || attr.Value.Length <=0) continue;

				// The columns are fetched at most once, and not at all when no attribute
				// qualifies; attributes that name no column are dropped.
				if(schemaTable==null) schemaTable=loadSchemaTable(adoAdapter, mainCmd);
				DataColumn column=schemaTable.Columns[attr.LocalName];
				if(column==null) continue;

				where.Append(where.Length==0 ? " where " : " and ");
				if(bracketQuote) where.Append("[" + column.ColumnName + "]");
				else where.Append("\"" + column.ColumnName + "\"");
				where.Append(" = ");
				where.Append(toSqlValue(column, attr.Value));
			}
			return where.ToString();
		}

		//the columns of the main table, without rows
		private static DataTable loadSchemaTable(DataADOAdapter adoAdapter, DBSelectCommand mainCmd)
		{
			DataSet dataSet=new DataSet();
			// The always-false condition returns the columns and their types with no rows.
			DBContext dbContext=new DBContext(adoAdapter, DBUtil.buildQuerySQL(mainCmd.CommandText, " where 1 = 2 "));
			try
			{
				dbContext.DbDataAdapter.Fill(dataSet, mainCmd.TableName);
			}
			finally
			{
				dbContext.close();
			}
			return dataSet.Tables[mainCmd.TableName];
		}

		private static string toSqlValue(DataColumn column, string value)
		{
			TypeCode typeCode=Type.GetTypeCode(column.DataType);
			// This TypeCode range covers the integer, floating and decimal types. For example,
			// id="5" on an Int32 column gives [id] = 5, and name="O'Neil" gives [name] =
			// 'O''Neil'; non-numeric text on a numeric column is quoted too.
			if(typeCode >=TypeCode.SByte && typeCode <=TypeCode.Decimal)
			{
				double number;
				if(double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
					&& !double.IsNaN(number) && !double.IsInfinity(number))
				{
					return value.Trim();
				}
			}
			return "'" + value.Replace("'", "''") + "'";
		}

		//writes the row index of every record as xdado:ObtaLioRecOrder, in the order DBDataSetXMLWriter wrote them
		private static int setRecOrder(XmlElement parentElement, int index, DataTable table, DataRow[] rows)
		{
			foreach(DataRow row in rows)
			{
				// index is the record's position among the parent's child elements. This relies on
				// the writer emitting records in the same row order.
				XmlElement element=(XmlElement)parentElement.ChildNodes[index];
				index++;

				XmlAttribute orderAttr=element.OwnerDocument.CreateAttribute(JetConstant.ObtaLioADORecOrder, JetConstant.URI_XDADO);
				// The value is the row's index in its DataTable, such as "0" for the first row,
				// not its place among its siblings.
				orderAttr.Value=table.Rows.IndexOf(row).ToString();
				element.SetAttributeNode(orderAttr);

				int childIndex=0;
				foreach(DataRelation relation in table.ChildRelations)
				{
					// childIndex carries over between relations, so children of a second relation
					// are expected right after those of the first.
					childIndex=setRecOrder(element, childIndex, relation.ChildTable, row.GetChildRows(relation));
				}
			}
			return index;
		}
	}
}
