/*
 * Splits a SQL select or a shape command into per-table select descriptions and looks them up by
 * table name. parseDBSelectCommand builds the list and calls parseTableName on each select text,
 * and findDBSelectCommand searches that list. For a shape command, the first brace-enclosed select
 * becomes the parent, and every later one becomes a child that carries the parent and child column
 * names of its relation.
 */
using System;
using System.Collections;

namespace BravoRo.Service.Util
{
	//
	// BravoRo.Service.Util.DBSelectCommand
	//
	class DBSelectCommand
	{
		private String commandText;
		private String tableName;
		private String childColumnName;
		private String parentColumnName;

		//--------------------------------------------------
		/// <summary>
		/// Sql CommandText
		/// </summary>
		public String CommandText
		{
			get
			{
				return commandText;
			}
			set
			{
				commandText = value;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// Sql table Name
		/// </summary>
		public String TableName
		{
			get
			{
				return tableName;
			}
			set
			{
				tableName = value;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// Sql Child Column Name
		/// </summary>
		public String ChildColumnName
		{
			get
			{
				return childColumnName;
			}
			set
			{
				childColumnName = value;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// Sql parent column name
		/// </summary>
		public String ParentColumnName
		{
			get
			{
				return parentColumnName;
			}
			set
			{
				parentColumnName = value;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// Parse DB select command
		/// </summary>
		/// <param name="commandText">select sql</param>
		/// <returns>select DBSelectCommand arraylist</returns>
		public static ArrayList parseDBSelectCommand(String commandText)
		{
			ArrayList list = new ArrayList();
			// Detection ignores case but needs the text to begin with the word, so leading
			// whitespace makes the text be treated as a plain select.
			if (!commandText.ToLower().StartsWith("shape"))
			{
				DBSelectCommand cmd = new DBSelectCommand();
				cmd.CommandText = commandText;
				cmd.TableName = parseTableName(commandText);
				list.Add(cmd);
			}
			else
			{
				DBSelectCommand pcmd = null;
				int lastEndIndex = 0;
				// Example: SHAPE {select * from "Orders"} APPEND ({select * from "Items"} RELATE
				// "id" TO "orderId") gives Orders as the parent and Items as a child with parent
				// column id and child column orderId.
				int firstStartIndex = commandText.IndexOf("{", lastEndIndex);
				while (firstStartIndex > 0)
				{
					int firstEndIndex = commandText.IndexOf("}", firstStartIndex);
					if (firstEndIndex < 0)
					{
						// A brace that is never closed makes the whole parse return null instead
						// of a partial list.
						return null;
					}
					String cmtxt = commandText.Substring(firstStartIndex + 1, firstEndIndex - firstStartIndex - 1).Trim();
					
					DBSelectCommand cmd = new DBSelectCommand();
					cmd.CommandText = cmtxt;
					cmd.TableName = parseTableName(cmtxt);
					
					if (pcmd == null)
					{
						pcmd = cmd;
					}
					else
					{
						// The relation text runs from this closing brace to the next closing
						// parenthesis; its first quoted value is the parent column and its second
						// the child column, both stored on the child command. For RELATE "id" TO
						// "orderId" the quotes sit at 7, 10, 15 and 23, giving id and orderId.
						String x = commandText.Substring(firstEndIndex + 1, commandText.IndexOf(")", firstEndIndex) - firstEndIndex - 1);
						x = x.Trim();
						x = x.Replace("\r\n", " ");
						x = x.Replace("\n", " ");
						int quot1 = x.IndexOf("\"");
						int quot2 = x.IndexOf("\"", quot1 + 1);
						int quot3 = x.IndexOf("\"", quot2 + 1);
						int quot4 = x.IndexOf("\"", quot3 + 1);
						if (quot1 > 0 && quot2 > 0 && quot3 > 0 && quot4 > 0)
						{
							cmd.ParentColumnName = x.Substring(quot1 + 1, quot2 - quot1 - 1);
							cmd.ChildColumnName = x.Substring(quot3 + 1, quot4 - quot3 - 1);
						}
					}
					list.Add(cmd);
					// The next search starts at this closing brace, so blocks are taken in text
					// order.
					lastEndIndex = firstEndIndex;
					firstStartIndex = commandText.IndexOf("{", lastEndIndex);
				}
			}
			return list;
		}

		//--------------------------------------------------
		/// <summary>
		/// Parse db select table name
		/// </summary>
		/// <param name="select">select sql</param>
		/// <returns>DB table name</returns>
		private static String parseTableName(String select)
		{
			// Positions are found in a lowercased copy and applied to the original text, so the
			// returned name keeps its own case.
			String lowerSelect = select.ToLower();
			int orderByIndex = lowerSelect.LastIndexOf("order by cast(");
			if (orderByIndex>0)
			{
				lowerSelect = lowerSelect.Substring(0, orderByIndex);
			}
			// An alias after the last " as " wins over the table after " from "; for select * from
			// Orders as O the result is O.
			int asIndex = lowerSelect.LastIndexOf(" as ");
			String t = null;
			if (asIndex < 0)
			{
				int fromIndex = lowerSelect.IndexOf(" from ");
				t = select.Substring(fromIndex + 6).Trim();
			}
			else
			{
				t = select.Substring(asIndex + 4).Trim();
			}
			int quotIndex = 0;
			if (t.StartsWith("\""))
			{
				quotIndex = t.IndexOf("\"", 1);
			}
			if (t.StartsWith("["))
			{
				quotIndex = t.IndexOf("]", 1);
			}
			// A name wrapped in double quotes or square brackets is cut to its inside: [T1], T2
			// gives quote index 3 and becomes T1.
			if (quotIndex > 0)
			{
				t = t.Substring(1, quotIndex - 1);
			}
			int spaceIndex = t.IndexOf(",");
			if (spaceIndex > 0)
			{
				t = t.Substring(0, spaceIndex);
			}
			return t;
		}

		//--------------------------------------------------
		/// <summary>
		/// Find DB select command which is table name equals the specified table name
		/// </summary>
		/// <param name="dbSelectCommandList">DB select command list</param>
		/// <param name="tableName">Table name</param>
		/// <returns>Found DB select command or Null</returns>
		public static DBSelectCommand findDBSelectCommand(ArrayList dbSelectCommandList, String tableName)
		{
			// Comparison is exact and case-sensitive, and the first match in list order is
			// returned.
			foreach (DBSelectCommand c in dbSelectCommandList)
			{
				if (c.TableName.Equals(tableName))
				{
					return c;
				}
			}
			return null;
		}
	}
}
