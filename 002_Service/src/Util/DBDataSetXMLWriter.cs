/*
 * Turns a DataSet into an XmlDocument under a NewDataSet root. Each row of the main table becomes
 * an element whose attributes are its column values, and rows reached through child relations are
 * nested depth-first inside their parent row's element. Before any rows are written, each
 * relation's child table is given an extended property holding its element name, found by cutting
 * the parent table's name off the child's name. Columns that carry relation links are left out of
 * the attributes.
 */
using System;
using System.Xml;
using System.Data;
using System.Collections;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for DBDataSetXMLWriter.
	/// </summary>
	public class DBDataSetXMLWriter
	{
		/// <summary>
		/// mainTableName has to name a table in the set; otherwise mainTable is null and reading
		/// its Rows throws.
		/// </summary>
		public static XmlDocument writeDataSet(DataSet dataSet, string mainTableName){
			// Element names must be stored for every child table before writeRows reads them.
			// PropertyCollection.Add throws on an existing key, so a child table can receive its
			// name only once per DataSet.
			foreach(DataRelation dataRelation in dataSet.Relations){
				parseOriginalChildTableName(dataRelation);
			}

			XmlDocument doc = new XmlDocument();
			XmlElement rootElement = doc.CreateElement("NewDataSet");
			doc.AppendChild(rootElement);
			DataTable mainTable = dataSet.Tables[mainTableName];

			// The rows are copied into an array because writeRows takes the same DataRow[] shape
			// that GetChildRows returns for nested rows.
			DataRow[] rows = new DataRow[mainTable.Rows.Count];
			int rowIndex = 0;
			foreach(DataRow row in mainTable.Rows){
				rows[rowIndex] = row;
				rowIndex++;
			}
			writeRows(rootElement, mainTable, rows);
			return doc;
		}

		private static void writeRows(XmlElement parentElement, DataTable table, DataRow[] rows){
			// The main table normally has no stored name, so it falls back to its own TableName.
			string elementName = (string)table.ExtendedProperties[JetConstant.ObtaLioOriginalTableName];
			if(elementName == null)
				elementName = table.TableName;
			// Collects column names to skip. For a table "Order" with child table "OrderItem",
			// this adds "Item"; it also adds each parent relation's RelationName. Child table
			// names must be at least as long as this table's name, or Substring throws.
			ArrayList columnNames = new ArrayList();
			foreach(DataRelation relation in table.ChildRelations){
				columnNames.Add(relation.ChildTable.TableName.Substring(table.TableName.Length));
			}
			foreach(DataRelation relation in table.ParentRelations){
				columnNames.Add(relation.RelationName);
			}
			foreach(DataRow row in rows){
				XmlElement element = parentElement.OwnerDocument.CreateElement(elementName);
				foreach(DataColumn column in table.Columns){
					bool isContinue = false;
					foreach(string columnName in columnNames){
						if(columnName.Equals(column.ColumnName)){
							isContinue = true;
						}
					}
					if(isContinue)
						continue;

					object objTemp = row[column.ColumnName];
					string textValue = null;
					if(objTemp is DateTime){
						DateTime dateTemp = (DateTime)objTemp;
						// DateTime values use the pattern yyyy-MM-ddTHH:mm:ss. Every other value
						// is converted by concatenation, so DBNull gives an empty attribute.
						SimpleDateFormat sdf = new SimpleDateFormat("yyyy-MM-ddTHH:mm:ss");
						textValue = sdf.format(dateTemp);
					}
					else{
						textValue = objTemp + "";
					}
					// Line breaks become spaces, e.g. "a\nb" is written as "a b".
					textValue = textValue.Replace("\n", " ");
					element.SetAttribute(column.ColumnName, textValue);
				}
				parentElement.AppendChild(element);
				// Each child relation recurses with only this row's child rows, placing them
				// inside this row's element.
				foreach(DataRelation relation in table.ChildRelations){
					writeRows(element, relation.ChildTable, row.GetChildRows(relation));
				}
			}//row			
		}

		/// <summary>
		/// Picks the element name for a child table. It takes the suffix left after the parent's
		/// name and checks whether that suffix is a parent column name followed by a number N. If
		/// the parent also has columns name1 through nameN, the bare column name is used; otherwise
		/// the suffix is used. Example: parent "Order" with columns Item, Item1 and Item2, and
		/// child "OrderItem2": the suffix is "Item2", N is 2, both columns exist, so the name is
		/// "Item".
		/// </summary>
		private static void parseOriginalChildTableName(DataRelation relation){
			string parentName = relation.ParentTable.TableName;
			string childName = relation.ChildTable.TableName;
			childName = childName.Substring(parentName.Length);
			ArrayList conflictedNames = new ArrayList();
			foreach(DataColumn dc in relation.ParentTable.Columns){
				if(childName.StartsWith(dc.ColumnName) && !childName.Equals(dc.ColumnName)){
					conflictedNames.Add(dc.ColumnName);
					// Because of the break, only the first column that prefixes the suffix is
					// considered, so the list holds at most one name.
					break;
				}
			}
			if(conflictedNames.Count <= 0){
				relation.ChildTable.ExtendedProperties.Add(JetConstant.ObtaLioOriginalTableName, childName);
				return;
			}

			foreach(string tempName in conflictedNames){
				string tempIdx = childName.Substring(tempName.Length);
				int idx = 0;
				try{
					// If the rest of the suffix is not a number, the candidate is dropped and the
					// plain suffix becomes the name further down.
					idx = System.Convert.ToInt32(tempIdx);
				}
				catch(Exception){
					continue;
				}
				// A numeric tail of 0 keeps the full suffix as the name.
				if(idx == 0){
					relation.ChildTable.ExtendedProperties.Add(JetConstant.ObtaLioOriginalTableName, childName);
					return;
				}
				bool isMatch = true;
				for(int i=1;i<=idx;i++){
					bool isHasColumn = false;
					foreach(DataColumn dc in relation.ParentTable.Columns){
						if(dc.ColumnName.Equals(tempName + i)){
							isHasColumn = true;
							break;
						}
					}
					if(!isHasColumn)
						isMatch = false;
				}
				if(isMatch){
					relation.ChildTable.ExtendedProperties.Add(JetConstant.ObtaLioOriginalTableName, tempName);
					return;
				}
			}
			relation.ChildTable.ExtendedProperties.Add(JetConstant.ObtaLioOriginalTableName, childName);
		}
	}
}
