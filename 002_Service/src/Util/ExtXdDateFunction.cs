/*
 * Supplies date functions for XPath expressions: the current date, the current date-time, and
 * adding days or seconds to a date taken from a string or a node set. AddDays and AddSeconds
 * follow one path. parseDateValue extracts the text, DateTime.ParseExact accepts either pattern in
 * DateTimeFormats, and parseAddValue turns the amount into a one-element array. Missing input
 * yields an empty string, while any exception inside the try yields "ERR?".
 */
using System;
using System.Xml.XPath;
using System.Threading;
using BravoRo.Service.Entity;
using System.Globalization;


namespace BravoRo.Service.Util
{
	/// <summary>
	/// ´ËÀà¶¨ÒåÕë¶ÔxdÃüÃû¿Õ¼äµÄ¸ø³ö²ÎÊýµÄº¯Êý¡£
	/// </summary>
	public class ExtXdDateFunction
	{
		/// <summary>
		/// JAVAÖÐÊ¹ÓÃDateTimeFormat
		/// .net ÖÐµÄÈÕÆÚÊ±¼ä¸ñÊ½Óë java ²»Í¬£¬
		/// ÈÕÆÚÒªÇóÊÇ yyyy-MM-dd£¬Ê±¼äÒªÇóÊÇ 24 Ð¡Ê±½øÎÆÒõÀúµÄÐ¡Ð´ hh£¬·ÖÉëÊÇ mm£¬ÃëÊÇ ss£¬
		/// ÃëºóÈç¹ûÒªÇó¸ú¿É·ÖÀëµÄ SSSÎå¸úÁ½¸ö¼òµ¥ÒýºÅ µÄºÁÃë¸ñÊ½£¬.net Öº³ÆÊÇ fff£¬
		/// ×îºóÒ»¸ö²»Í³Ò»µÄµØ·½ÊÇµÚÒ»¸ö°ë½ÇÒýºÅ '
		/// </summary>
		public static string[] DateTimeFormats = new string[]{"yyyy-MM-dd'T'HH:mm:ss", "yyyy-MM-dd"};

		private Form form;

		public ExtXdDateFunction(Form frm)
		{
			form = frm;
		} 


		/// <summary>
		/// È¡µÃ½ñÌì
		/// </summary>
		/// <returns></returns>
		public string Today()
		{
			return DateTime.Now.ToString("yyyy-MM-dd");
		}

		/// <summary>
		/// È¡µÃ½ñÌì
		/// </summary>
		/// <returns></returns>
		public string Now()
		{
			// Uses 24-hour HH and a quoted literal T, matching the first entry of DateTimeFormats,
			// so the result can be passed back into AddDays or AddSeconds.
			return DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss");
		}



		/// <summary>
		/// ¸øÖ¸¶¨ÈÕÆÚÉÏ¼ÓÉÏÌìÊý£¬²¢·µ»Ø½á¹û
		/// ¹Ì¶¨Ïî¼°±äÁ¿Ïî¶¼¿É½ÓÊÜ£¡
		/// </summary>
		/// <param name="param1">ÈÕÆÚ£¬¹Ì¶¨ÈÕÆÚ¡¢±äÁ¿±í´ïÊ½</param>
		/// <param name="param12">Ç°¼ÓÌìÊý£¬¿ÉÒÔÊÇÊý×Ö¡¢¹Ì¶¨Öµ¡¢±äÁ¿</param>
		/// <returns></returns>
		public string AddDays(object param1, object param2)
		{
			string dateValue = this.parseDateValue(param1);
			// parseDateValue returns an empty string for a value that is neither a string nor a
			// node set, for an empty node set and for blank text, so these give an empty result
			// rather than ERR?.
			if (dateValue.Trim().Length <= 0)
			{
				return "";
			}
			try
			{
				// Both accepted patterns are tried: a value with a time part matches the first and
				// a bare date the second. Anything else throws and is caught below.
				DateTime date = DateTime.ParseExact(dateValue, DateTimeFormats, 
					System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat, 
					DateTimeStyles.None);
				double[] addValue = this.parseAddValue(param2);
				// Null means the amount came from an empty node set or from blank node text, which
				// is treated as no input.
				if (addValue == null)
				{
					return "";
				}
				date = date.AddDays(addValue[0]);
				// Only the date part is printed, so adding 1.5 days to a midnight value moves the
				// date by one day and drops the 12 hours.
				return date.ToString("yyyy-MM-dd"); // ½á¹û²»º¬Ê±¼ä
			}
			catch (Exception)
			{
				return "ERR?";
			}
		}


		/// <summary>
		/// ¸øÖ¸¶¨ÈÕÆÚÉÏ¼ÓÉÏÃëÊý£¬²¢·µ»Ø½á¹û
		/// ¹Ì¶¨Ïî¼°±äÁ¿Ïî¶¼¿É½ÓÊÜ£¡
		/// </summary>
		/// <param name="param1">ÈÕÆÚ£¬¹Ì¶¨ÈÕÆÚ¡¢±äÁ¿±í´ïÊ½</param>
		/// <param name="param12">Ç°¼ÓÃëÊý£¬¿ÉÒÔÊÇÊý×Ö¡¢¹Ì¶¨Öµ¡¢±äÁ¿</param>
		/// <returns></returns>
		public string AddSeconds(object param1, object param2)
		{
			string dateValue = this.parseDateValue(param1);
			if (dateValue.Trim().Length <= 0)
			{
				return "";
			}
			try
			{
				DateTime date = DateTime.ParseExact(dateValue, DateTimeFormats, 
					System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat, 
					DateTimeStyles.None);
				double[] addValue = this.parseAddValue(param2);
				if (addValue == null)
				{
					return "";
				}
				date = date.AddSeconds(addValue[0]);
				// The time is kept here: a bare date plus 90 seconds prints with T00:01:30.
				return date.ToString("yyyy-MM-dd'T'HH:mm:ss");
			}
			catch (Exception)
			{
				return "ERR?";
			}
		}

		private string parseDateValue(object param1)
		{
			string dateValue = null;
			if (param1 is XPathNodeIterator)
			{
				XPathNodeIterator iterator = (XPathNodeIterator)param1;
                if (iterator.MoveNext())
				{
					dateValue = iterator.Current.Value;
				}
			}
			else if (param1 is string)
			{
				dateValue = (string)param1;
			}
			if (dateValue == null || dateValue.Trim().Length <= 0) 
			{
				dateValue = "";
			}
			return dateValue;
		}

		/// <summary>
		/// The amount is wrapped in an array so that null can signal a missing value. A null param2
		/// throws from ToString, and the caller's catch turns that into ERR?.
		/// </summary>
		private double[] parseAddValue(object param2)
		{
			double addValue = 0;
			if (param2 is Double)
			{
				addValue = (double)param2;
			}
			else if (param2 is XPathNodeIterator)
			{
				XPathNodeIterator iterator = (XPathNodeIterator)param2;
                if (iterator.MoveNext())
				{
					if (iterator.Current.Value.Trim().Length <= 0)
					{
						return null;
					}
					addValue = ConvertUtil.parseDoubleWithLocalDecimalSeparator(iterator.Current.Value);
				}
				else
				{
					return null;
				}
			}
			else
			{
				addValue = ConvertUtil.parseDoubleWithLocalDecimalSeparator(param2.ToString());
			}
			double[] result = new double[]{addValue};
			return result;
		}
	}
}
