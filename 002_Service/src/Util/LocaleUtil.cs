using System;
using System.Globalization;
using System.Threading;

namespace BravoRo.Service.Util
{
	/// <summary>Cultures named by the LCIDs of an InfoPath format string (locale:1033; currencyLocale:1033)</summary>
	internal class LocaleUtil
	{
		/// <summary>the culture of TypeFormat.Locale, else the current culture</summary>
		public static CultureInfo getLocale(TypeFormat format)
		{
			CultureInfo culture = toCulture(format.Locale);
			if (culture == null)
			{
				return Thread.CurrentThread.CurrentCulture;
			}
			return culture;
		}

		/// <summary>the currency symbol of TypeFormat.CurrencyLocale, else that of the current culture</summary>
		public static string getCurrencySymbol(TypeFormat format)
		{
			CultureInfo culture = toCulture(format.CurrencyLocale);
			if (culture == null)
			{
				culture = Thread.CurrentThread.CurrentCulture;
			}
			return culture.NumberFormat.CurrencySymbol;
		}

		/// <summary>gives the number format the currency symbol of the format's currency locale</summary>
		public static void setCultureCurrencyLocaleSymbol(TypeFormat format, NumberFormat numberFormat)
		{
			numberFormat.CurrencySymbol = getCurrencySymbol(format);
		}

		private static CultureInfo toCulture(string lcid)
		{
			if (lcid == null || lcid.Length <= 0)
			{
				return null;
			}
			try
			{
				return CultureInfo.GetCultureInfo(int.Parse(lcid));
			}
			catch (FormatException)
			{
				return null;
			}
			catch (OverflowException)
			{
				return null;
			}
			catch (ArgumentException)
			{
				// unknown LCID (CultureNotFoundException)
				return null;
			}
		}
	}
}
