using System;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// ×ª»»¹¤¾ßÀà
	/// </summary>
	public class ConvertUtil
	{
		/// <summary>
		/// °ÑÒ»¸ö×Ö·û´®×ª»»³É double£¨ÕâÀïÔö¼Ó¶Ô Culture µÄÅÐ¶Ï£©
		/// </summary>
		/// <param name="doubleValue"></param>
		/// <returns></returns>
		public static double parseDoubleWithLocalDecimalSeparator(string doubleValue)
		{
			// Input always uses '.'; swapping in the current culture's separator lets double.Parse
			// read "1.5" as 1.5 under a comma culture.
			doubleValue = doubleValue.Replace(".", 
				System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);
			return double.Parse(doubleValue);
		}
	}
}
