/*
 * Splices a WHERE fragment into a query string. The fragment goes before the first "}" that
 * follows " as " after " from "; otherwise it is appended. A query with no " from " after index 0
 * is returned unchanged.
 */
using System;
using System.Xml.Xsl;
using System.Web;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// DBUtil
	/// </summary>
	public class DBUtil
	{
		/// <summary>
		/// buildQuerySQL
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="where"></param>
		/// <returns></returns>
		public static string buildQuerySQL(string sql, string where)
		{
			int asIndex = sql.IndexOf(" from ");
			if (asIndex > 0)
			{
				int fromIndex = sql.IndexOf(" as ", asIndex);
				int rightIndex = fromIndex >= 0 ? sql.IndexOf("}", fromIndex) : -1;
				string nsql = "";
				if (rightIndex > 0)
				{
					// For example, "select * from {t as x}" plus " where a=1" gives "select * from
					// {t as x where a=1}".
					nsql = sql.Substring(0, rightIndex) + where + sql.Substring(rightIndex);
				}
				else
				{
					nsql = sql + where;
				}
				return nsql;
			}
			return sql;
		}
	}
}
