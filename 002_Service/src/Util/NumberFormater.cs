/*
 * Converts a number string between its display form and its stored form. It strips currency
 * symbols and sign markers, parses the result with the current culture, can write a
 * culture-neutral copy back to the XML node through FormUtil, and re-renders the value with a
 * NumberFormat built from the TypeFormat settings. Percentages are stored as fractions and shown
 * multiplied by 100. Input that cannot be parsed is returned unchanged.
 */
using System;
using System.Xml;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for NumberFormater.
	/// </summary>
	internal class NumberFormater
	{
		/// <summary>
		/// Returns "" for blank input and the original text when parsing fails; with setNodeValue
		/// the node is updated before the display string is built. Example for a percentage with
		/// setNodeValue true and nodeValueFormatted false under en-US: "12.5" parses to 12.5, the
		/// node gets 0.125, and 12.5 is formatted for display.
		/// </summary>
		public static string format(Form form, XmlNode node, string value, TypeFormat typeFormat, bool setNodeValue, bool nodeValueFormatted)
		{
			if (value.Trim().Length <= 0)
			{
				return "";
			}

			bool isPercentage = false;
			if (typeFormat.Type!=null && typeFormat.Type.Equals(NumberFormat.Percentage))
			{
				isPercentage = true;
			}

			String deformatedValue = deformat(value, typeFormat);

			double doubleValue = 0.0;
			double doubleNodeValue = 0.0;
			try
			{
				deformatedValue = toLocaleString4Parse(deformatedValue, nodeValueFormatted);
				doubleValue = double.Parse(deformatedValue);

				// When reading from the node (setNodeValue false), the stored fraction is scaled
				// up for display, so 0.25 becomes 25.
				if (isPercentage)
				{
					if (setNodeValue)
					{
						if (nodeValueFormatted)
						{
							doubleNodeValue = doubleValue;
						}
						else
						{
							doubleNodeValue = doubleValue / 100.0;
						}
					}
					else
					{
						doubleNodeValue = doubleValue;
						doubleValue = doubleValue * 100.0;
					}
				}
			}
			catch (FormatException)
			{
				return value;
			}

			if (setNodeValue)
			{
				string nodeValue = null;
				if (isPercentage)
				{
					nodeValue = ""+doubleNodeValue;
				}
				else
				{
					nodeValue = ""+doubleValue;
				}
				nodeValue = toXmlString(nodeValue);
				FormUtil.updateFormattingNode(form, node, nodeValue);
			}

			return format(doubleValue, typeFormat);
		}

		private static String toLocaleString4Parse(String deformatedValue, bool nodeValueFormatted)
		{
			if (nodeValueFormatted)
			{
				// Node text uses '.' as its decimal point, so it is swapped for the culture's
				// separator before double.Parse.
				deformatedValue = deformatedValue.Replace(".",System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				return deformatedValue;
			}

			// User input is already in the culture's format, so only group separators are dropped;
			// "1,234.5" becomes "1234.5" under en-US.
			deformatedValue = deformatedValue.Replace(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator,"");
			return deformatedValue;
		}

		private static String toXmlString(string localeString)
		{
			// Node values are stored with '.' as the decimal point whatever the current culture.
			localeString = localeString.Replace(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator,".");

			return localeString;
		}

		private static NumberFormat TypeFormat2NumberFormat(TypeFormat typeFormat)
		{
			NumberFormat numberFormat = new NumberFormat();
			numberFormat.Type = typeFormat.Type;

			LocaleUtil.setCultureCurrencyLocaleSymbol(typeFormat, numberFormat);

			// A missing Grouping turns grouping on; only the exact text "0" turns it off.
			if (typeFormat.Grouping != null)
			{
				if (!typeFormat.Grouping.Equals("0"))
				{
					numberFormat.GroupingUsed = true;
				}
				else
				{
					numberFormat.GroupingUsed = false;
				}
			}
			else
			{
				numberFormat.GroupingUsed = true;
			}

			// If NumDigits is "auto" or cannot be parsed, MinFractionDigits is left unset.
			if (typeFormat.NumDigits != null && !typeFormat.NumDigits.Equals("auto"))
			{
				try
				{
					int value = int.Parse(typeFormat.NumDigits);
					numberFormat.MinFractionDigits = value;
				}
				catch (FormatException)
				{}
			}

			// Order values that cannot be parsed are ignored, while absent ones fall back to
			// patterns 2 and 0.
			if (typeFormat.NegativeOrder != null)
			{
				try
				{
					int value = int.Parse(typeFormat.NegativeOrder);
					numberFormat.NegativePattern = value;
				}
				catch (FormatException)
				{}
			}
			else
			{
				numberFormat.NegativePattern = 2; // -$ 1,2345.67
			}

			if (typeFormat.PositiveOrder != null)
			{
				try
				{
					int value = int.Parse(typeFormat.PositiveOrder);
					numberFormat.PositivePattern = value;
				}
				catch (FormatException)
				{}
			}
			else
			{
				numberFormat.PositivePattern = 0; // $ 1,2345.67	
			}

			return numberFormat;
		}

		private static String format(double doubleValue, TypeFormat typeFormat)
		{
			NumberFormat nf = TypeFormat2NumberFormat(typeFormat);
			string formatedString = nf.Format(doubleValue);
			return formatedString;
		}

		private static String deformat(String value, TypeFormat typeFormat)
		{
			bool negative = false;
			String currency = LocaleUtil.getCurrencySymbol(typeFormat);

			value = value.Trim();
			// Accounting-style parentheses mark a negative value: with currency "$", "($ 5)"
			// becomes "$ 5", then "5", and finally "-5".
			if (value.StartsWith("(") && value.EndsWith(")"))
			{
				value = value.Substring(1,value.Length-1-1);
				negative = true;
				value = value.Trim();
 				value = trimCurrency(value, currency);
			}
			else
			{
				value = value.Trim();
				value = trimCurrency(value, currency);
				value = value.Trim();
				// A leading or trailing minus is removed and remembered, with currency trimmed
				// both before and after. "-$ 5" loses the minus and then the "$", and "$ 5-" loses
				// the "$" and then the minus; both yield "-5".
				if (value.StartsWith("-") && !value.EndsWith("-"))
				{
					value = value.Substring(1,value.Length-1);
					negative = true;
				}
				if (!value.StartsWith("-") && value.EndsWith("-"))
				{
					value = value.Substring(0,value.Length-1);
					negative = true;
				}
				value = value.Trim();
 				value = trimCurrency(value, currency);
			}
			value = value.Trim();

			if (negative)
			{
				value = "-"+value;
			}

			return value;
		}

		private static String trimCurrency(String value, String currency)
		{
			// Removes the symbol from the start, the end, or both, trimming after each cut.
			if (value.StartsWith(currency))
			{
				value = value.Substring(currency.Length, value.Length-currency.Length);
				value = value.Trim();
			}
			if (value.EndsWith(currency))
			{
				value = value.Substring(0, value.Length-currency.Length);
				value = value.Trim();
			}
			return value;
		}
	}
}
