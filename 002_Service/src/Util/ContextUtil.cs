/*
 * Splits a string of context ids on JetConstant.ID_SEPARATOR into an ArrayList of trimmed tokens,
 * dropping blank ones, so doubled or trailing separators add no entries.
 */
using System;
using System.Collections;
using BravoRo.Service.Util;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for ContextUtil.
	/// </summary>
	public class ContextUtil
	{
		public static ArrayList parseContextIdList(String contextIdArray)
		{
			ArrayList contextIds = new ArrayList();
			StringTokenizer tokenizer = new StringTokenizer(contextIdArray,JetConstant.ID_SEPARATOR);
			while (tokenizer.HasMoreTokens()) 
			{
				String token = tokenizer.NextToken().Trim();
				if (token.Length>0)
				{
					contextIds.Add(token);
				}
			}
			return contextIds;
		}
	}
}
