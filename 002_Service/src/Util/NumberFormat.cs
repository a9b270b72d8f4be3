using System;
using System.Globalization;
using System.Threading;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Port of java.text.NumberFormat for the InfoPath number formats (number, double, percentage, currency).
	/// Separators come from the current culture; the negative pattern of numbers and percentages is the
	/// .NET NumberNegativePattern (0-4), the patterns of currencies are CurrencyNegativePattern (0-15)
	/// and CurrencyPositivePattern (0-3), as InfoPath's negativeOrder and positiveOrder.
	/// </summary>
	class NumberFormat
	{
		public const string Number = "number";
		public const string Double = "double";
		public const string Percentage = "percentage";
		public const string Currency = "currency";

		private static readonly string[] numberNegativePatterns = { "({0})", "{1}{0}", "{1} {0}", "{0}{1}", "{0} {1}" };

		private string type;
		private bool groupingUsed = true;
		private int minFractionDigits = -1;
		private int negativePattern = -1;
		private int positivePattern = -1;
		/// <summary>
		/// Taken from the culture of the thread that creates the instance, not the one that
		/// formats.
		/// </summary>
		private string currencySymbol = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;

		public string Type
		{
			get { return type; }
			set { type = value; }
		}

		public bool GroupingUsed
		{
			get { return groupingUsed; }
			set { groupingUsed = value; }
		}

		/// <summary>the number of fraction digits; negative: as many as the value has (numDigits:auto)</summary>
		public int MinFractionDigits
		{
			get { return minFractionDigits; }
			set { minFractionDigits = value; }
		}

		/// <summary>the pattern of negative values; out of range: the current culture's</summary>
		public int NegativePattern
		{
			get { return negativePattern; }
			set { negativePattern = value; }
		}

		/// <summary>the pattern of positive currency values; out of range: the current culture's</summary>
		public int PositivePattern
		{
			get { return positivePattern; }
			set { positivePattern = value; }
		}

		public string CurrencySymbol
		{
			get { return currencySymbol; }
			set { currencySymbol = value; }
		}

		public string Format(double value)
		{
			// Cloned because the current culture's NumberFormatInfo can be read-only and is
			// shared.
			NumberFormatInfo nfi = (NumberFormatInfo)Thread.CurrentThread.CurrentCulture.NumberFormat.Clone();
			if (!groupingUsed)
			{
				nfi.NumberGroupSeparator = "";
				nfi.CurrencyGroupSeparator = "";
			}
			// Example: -12.50 with numDigits auto gives 1 digit.
			int digits = minFractionDigits >= 0 ? minFractionDigits : countFractionDigits(value);

			if (Currency.Equals(type))
			{
				nfi.CurrencySymbol = currencySymbol;
				if (negativePattern >= 0 && negativePattern <= 15)
				{
					nfi.CurrencyNegativePattern = negativePattern;
				}
				if (positivePattern >= 0 && positivePattern <= 3)
				{
					nfi.CurrencyPositivePattern = positivePattern;
				}
				return value.ToString("C" + digits, nfi);
			}

			// The absolute value is formatted so that the negative pattern can be applied here.
			// Percentages are not scaled, so 0.5 becomes "0.5%".
			string text = Math.Abs(value).ToString("N" + digits, nfi);
			if (Percentage.Equals(type))
			{
				text = text + nfi.PercentSymbol;
			}
			if (value < 0)
			{
				int pattern = negativePattern;
				if (pattern < 0 || pattern >= numberNegativePatterns.Length)
				{
					pattern = nfi.NumberNegativePattern;
				}
				// Example: pattern 0 gives "(1,234.50)" and pattern 1 gives "-1,234.50". The array
				// order follows NumberNegativePattern.
				text = String.Format(numberNegativePatterns[pattern], text, nfi.NegativeSign);
			}
			return text;
		}

		private static int countFractionDigits(double value)
		{
			// Uses at most 15 decimals in the invariant culture, so '.' is always the point and
			// trailing zeros are dropped.
			string text = Math.Abs(value).ToString("0.###############", CultureInfo.InvariantCulture);
			int point = text.IndexOf('.');
			if (point < 0)
			{
				return 0;
			}
			return text.Length - point - 1;
		}
	}
}
