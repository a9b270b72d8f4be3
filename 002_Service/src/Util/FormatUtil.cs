/*
 * Appends a trailing Z to a date-time string only when the BravoRo.Service.DateTimeZ setting is
 * true, ignoring case. A missing setting counts as false.
 */
using System;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// FormatUtil ï¿½Ç¹ï¿½ï¿½ï¿½ï¿½ï¿½Ö¸Ê½ï¿½Ä¹ï¿½ï¿½ß¼ï¿½ï¿½ï¿½
	/// </summary>
	public class FormatUtil
	{
		public static string formatDateTimeZ(string dtValue)
		{
			string flag = ConfigUtil.GetSetting("BravoRo.Service.DateTimeZ");
			if (flag == null)
			{
				flag = "false";
			}
			if (flag.ToLower().Equals("true"))
			{
				dtValue += "Z";
			}
			return dtValue;
		}
	}
}
