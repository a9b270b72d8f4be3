/*
 * Parses a time string with the form's display pattern and returns it in that pattern. When
 * isDeformat is set, it also writes the same time back in "HH:mm:ss" form through
 * FormUtil.updateFormattingNode.
 */
using System;
using Entry=BravoRo.Service.Entity;
using System.Xml;
namespace BravoRo.Service.Util
{
	/// <summary> Provide convenient method to format date for display</summary>
	internal class TimeFormater
	{
		
		public static string format(BravoRo.Service.Entity.Form form, XmlNode node, System.String value_Renamed, TypeFormat format, bool isDeformat)
		{
			
			// A blank or whitespace-only value returns "" without parsing.
			if (value_Renamed.Trim().Length <= 0)
			{
				return "";
			}
			System.String formatStr = format.TimeFormat;
			if (formatStr == null)
				formatStr = "H:mm:ss";
			if (format.NoSeconds != null && format.NoSeconds.Equals("1"))
			{
				formatStr = formatStr.Replace(":ss", "");
				formatStr = formatStr.Replace(":s", "");
			}
			
			SimpleDateFormat formater = new SimpleDateFormat(formatStr, LocaleUtil.getLocale(format));
			System.DateTime date;
			try
			{
				date = formater.parse(value_Renamed);
			}
			catch (System.FormatException)
			{
				// Falls back to "H:mm:ss" (or "H:mm" when seconds are off), then to "H:mm", both
				// without the locale. If every attempt fails, the input is returned unchanged and
				// the node is not updated.
				try
				{
					System.String formatStr2 = "H:mm:ss";
					if (format.NoSeconds != null && format.NoSeconds.Equals("1"))
						formatStr2 = formatStr2.Replace(":ss", "");
					SimpleDateFormat formater2 = new SimpleDateFormat(formatStr2);
					date = formater2.parse(value_Renamed);
				}
				catch (System.FormatException)
				{
					try
					{
						System.String formatStr2 = "H:mm";
						SimpleDateFormat formater2 = new SimpleDateFormat(formatStr2);
						date = formater2.parse(value_Renamed);
					}
					catch (System.FormatException)
					{
						return value_Renamed;
					}
				}
			}
			
			
			// Storage form is 24-hour with seconds, regardless of the display pattern.
			SimpleDateFormat formater3 = new SimpleDateFormat("HH:mm:ss");
			System.String deformattedValue = formater3.format(date);
			if (isDeformat)
			{
				FormUtil.updateFormattingNode(form, node, deformattedValue);
			}
			
			return formater.format(date);
		}
	}
}
