/*
 * Writes the record elements under a form's dataFields element back to a database through ADO.NET.
 * When the session holds a DataSet, submitDoc merges the XML into the adapter's table in update,
 * delete and insert passes, which recurse through child relations. It then calls updateTable to
 * save that table and its child tables. Without a session DataSet, it only accepts a document
 * whose records are all new. Each select command then fetches an empty table, which is filled from
 * the XML, saved and stored in the session.
 */
using System;
using System.Data;
using System.Collections;
using System.Xml;
using BravoRo.Service;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

/// <summary>
/// Summary description for DataObjectDBSubmitWorker.
/// </summary>
namespace BravoRo.Service.Worker
{
	internal class DataObjectDBSubmitWorker
	{
		public static void submitDoc(Form form, DataADOAdapter adoAdapter)
		{
			if (form.HttpContext.Session == null)
				throw new ObtaLioException("Http Session is requiried.", "DODBSW01");

			DataSet ds = FormSession.findDataSet(form);
			if (ds != null)
			{
				string[] names = new string[] {"dataFields"};
				XmlElement dataFieldsElement = DOMUtil.findElementByLocalNames(form.XmlDoc, names);
				XmlNodeList recordElementList = dataFieldsElement.SelectNodes("./*");

				try
				{
					foreach (DataTable table in ds.Tables)
					{
						if (table.TableName.Equals(adoAdapter.TableName))
						{
							// Inserts must come after deletes. New rows have no row order and sit
							// in table.Rows, so the delete pass would otherwise remove them as
							// unlisted candidates.
							updateRows(adoAdapter, recordElementList, table);
							deleteRows(adoAdapter, recordElementList, table, table.Rows);
							insertRows(adoAdapter, recordElementList, table, null);
							break;
						}
					}

					DataTable table1 = ds.Tables[adoAdapter.TableName];
					updateTable(adoAdapter, table1, adoAdapter.TableName);
				}
				catch (Exception e)
				{
					throw e;
				}
			}
			else
			{
				if (DBDataTableFiller.isAllNewRecords(form.XmlDoc))
				{
					foreach (DBSelectCommand dbSelectCmd in adoAdapter.DBSelectCommandList)
					{
						DBContext dbContext = null;

						try
						{
							// "where 1 = 2" matches no rows, so Fill brings back only the columns.
							// fillDataTable then fills this empty table from the XML.
							string commandText = DBUtil.buildQuerySQL(dbSelectCmd.CommandText, " where 1 = 2 ");
							dbContext = new DBContext(adoAdapter, commandText);

							DataSet ds1 = new DataSet();
							dbContext.DbDataAdapter.Fill(ds1, dbSelectCmd.TableName);

							DataTable table1 = DBDataTableFiller.fillDataTable(ds1, form.XmlDoc, dbSelectCmd.TableName);
							dbContext.DbDataAdapter.Update(table1);

							FormSession.updateDataSet(form, ds1);
						}
						catch (Exception e)
						{
							throw e;
						}
						finally
						{
							if (dbContext!= null) dbContext.close();
						}
					}
				}
				else
					throw new ObtaLioException("Please query first.", "DODBSW02");
			}
		}

		/// <summary>
		/// Saves one table through the DataAdapter built from its select command, then recurses
		/// into each child table, so parents are written before children. A null originalTableName
		/// (the recursive case) is read from the table's extended properties. If none is found, or
		/// no select command matches, the table and all its children are skipped.
		/// </summary>
		private static void updateTable(DataADOAdapter adoAdapter, DataTable table, string originalTableName)
		{
			if (originalTableName == null)
			{
				originalTableName = (string) table.ExtendedProperties[JetConstant.ObtaLioOriginalTableName];
				if (originalTableName == null) return;
			}

			DBSelectCommand dbSelectCmd = DBSelectCommand.findDBSelectCommand(adoAdapter.DBSelectCommandList, originalTableName);
			if (dbSelectCmd == null) return;

			DBContext dbContext = null;

			try
			{
				dbContext = new DBContext(adoAdapter, dbSelectCmd.CommandText);
                dbContext.DbDataAdapter.Update(table);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (dbContext != null) dbContext.close();
			}

			foreach (DataRelation relation in table.ChildRelations)
			{
				updateTable(adoAdapter, relation.ChildTable, null);
			}
		}

		/// <summary>
		/// Copies edited values into existing rows. Each record's row-order attribute is an index
		/// into the whole table.Rows. Empty, missing or out-of-range orders are skipped, and
		/// non-numeric ones make Convert.ToInt32 throw.
		/// </summary>
		private static void updateRows(DataADOAdapter adoAdapter, XmlNodeList recordElementList, DataTable table)
		{
			foreach (XmlElement recordElement in recordElementList)
			{
				string rowOrder = recordElement.GetAttribute(JetConstant.ObtaLioADORecOrder);
				if (rowOrder != null && rowOrder.Length > 0)
				{
					int row = Convert.ToInt32(rowOrder);
					if (row < 0 || row >= table.Rows.Count)
						continue;

					DataRow dataRow = table.Rows[row];
					foreach (DataColumn col in dataRow.Table.Columns)
					{
						XmlAttribute valueAttr = recordElement.GetAttributeNode(col.ColumnName);
						if (valueAttr != null)
						{
							string valueStr = valueAttr.Value;
							// Concatenating with "" turns DBNull into an empty string. An empty
							// attribute on a null cell therefore counts as unchanged and is not
							// written.
							string dbValueStr = "" + dataRow[col.ColumnName];

							if (!valueStr.Equals(dbValueStr))
							{
								dataRow[col.ColumnName] = valueAttr.Value;
							}
						}
					}

					foreach (DataRelation relation in table.ChildRelations)
					{
						DataTable childTable = relation.ChildTable;
						string childTableName = (string) childTable.ExtendedProperties[JetConstant.ObtaLioOriginalTableName];
						// Child records are the direct child elements whose local name equals the
						// child table's original name. This row's existing child rows are the
						// delete candidates, and the row is passed as the parent for inserts.
						XmlNodeList childRecordElementList = recordElement.SelectNodes("./*[local-name()='" + childTableName + "']");
						updateRows(adoAdapter, childRecordElementList, relation.ChildTable);
						deleteRows(adoAdapter, childRecordElementList, relation.ChildTable, dataRow.GetChildRows(relation));
						insertRows(adoAdapter, childRecordElementList, relation.ChildTable, dataRow);
					}
				}
			}
		}

		/// <summary>
		/// Deletes each candidate row that no record element references by row order. For example,
		/// with candidate rows 0–2 and records ordered 0 and 2, only row 1 is deleted. With no
		/// ordered records, every candidate is deleted.
		/// </summary>
		private static void deleteRows(DataADOAdapter adoAdapter, XmlNodeList recordElementList, DataTable table, IEnumerable candidateRows)
		{
			ArrayList exclusiveRowList = new ArrayList();
			foreach (XmlElement recordElement in recordElementList)
			{
				string rowOrder = recordElement.GetAttribute(JetConstant.ObtaLioADORecOrder);
				if (rowOrder != null && rowOrder.Length > 0)
				{
					int row = Convert.ToInt32(rowOrder);
					if (row < 0 || row >= table.Rows.Count)
						continue;

					exclusiveRowList.Add(table.Rows[row]);
				}
			}

			// Rows are collected before any Delete so that candidateRows, which at the top level
			// is table.Rows itself, is not changed while it is being enumerated.
			ArrayList deleteRowList = new ArrayList();
			foreach (DataRow existsRow in candidateRows)
			{
				bool findFlag = false;
				foreach (DataRow exclusiveRow in exclusiveRowList)
				{
					if (existsRow.Equals(exclusiveRow))
					{
						findFlag = true;
						break;
					}
				}

				if (!findFlag)
				{
					deleteRowList.Add(existsRow);
				}
			}

			foreach (DataRow deleteRow in deleteRowList)
			{
				deleteRow.Delete();
			}
		}
		
		/// <summary>
		/// Creates a row for each record element with no row order, taking each column from the
		/// attribute of the same name. For a child table, an empty column that matches the select
		/// command's child column gets the parent row's parent-column value, linking the new row to
		/// its parent.
		/// </summary>
		private static void insertRows(DataADOAdapter adoAdapter, XmlNodeList recordElementList, DataTable table, DataRow parentRow)
		{
			DBSelectCommand selectCmd = null;
			if (parentRow != null)
			{
				string tableName = (string) table.ExtendedProperties[JetConstant.ObtaLioOriginalTableName];
				selectCmd = DBSelectCommand.findDBSelectCommand(adoAdapter.DBSelectCommandList, tableName);
			}

			foreach (XmlElement recordElement in recordElementList)
			{
				string rowOrder = recordElement.GetAttribute(JetConstant.ObtaLioADORecOrder);
				if (rowOrder == null || rowOrder.Length <= 0)
				{
					DataRow dataRow = table.NewRow();
					foreach (DataColumn col in table.Columns)
					{
						string valueStr = recordElement.GetAttribute(col.ColumnName);
						if (valueStr.Length > 0)
						{
							dataRow[col] = valueStr;
						}
						else
						{
							if (selectCmd != null
								&& selectCmd.ChildColumnName != null
								&& selectCmd.ParentColumnName != null)
							{
								if (col.ColumnName.Equals(selectCmd.ChildColumnName))
								{
									dataRow[col] = parentRow[selectCmd.ParentColumnName];
								}
							}
						}
					}

					table.Rows.Add(dataRow);

					foreach (DataRelation relation in table.ChildRelations)
					{
						DataTable childTable = relation.ChildTable;
						string childTableName = (string) childTable.ExtendedProperties[JetConstant.ObtaLioOriginalTableName];
						XmlNodeList childRecordElementList = recordElement.SelectNodes("./*[local-name()='" + childTableName + "']");
						insertRows(adoAdapter, childRecordElementList, relation.ChildTable, dataRow);
					}
				}
			}
		}
	}
}
