/*
 * Parses a semicolon-separated list of name:value pairs into read-only format settings for a field
 * type, such as digit count, sign orders, locale, and date and time patterns. Date and time values
 * go through converters that map an empty value, "none" and, for dates, the names Short Date, Long
 * Date and Year Month to .NET format strings.
 */
namespace BravoRo.Service.Util {
	using System;
	using System.Text;
	using System.Globalization;
	using System.Threading;
	
	using BravoRo.Service.Entity;
	
	public class TypeFormat {
		private string type;
		private string numDigits;
		private string negativeOrder;
		private string positiveOrder;
		private string currencyLocale;
		private string percentage;
		private string grouping;
		private string locale;
		private string dateFormat;
		private string timeFormat;
		private string noSeconds;
		
		public string Type {
			get {
				return(type);
			}
		}
		public string NumDigits {
			get {
				return(numDigits);
			}
		}
		public string NegativeOrder {
			get {
				return(negativeOrder);
			}
		}
		public string PositiveOrder {
			get {
				return(positiveOrder);
			}
		}
		public string CurrencyLocale {
			get {
				return(currencyLocale);
			}
		}
		public string Grouping {
			get {
				return(grouping);
			}
		}
		public string Locale {
			get {
				return(locale);
			}
		}
		public string DateFormat {
			get {
				return(dateFormat);
			}
		}
		public string TimeFormat {
			get {
				return(timeFormat);
			}
		}
		public string NoSeconds {
			get {
				return(noSeconds);
			}
		}
		public string Percentage {
			get {
				return percentage;
			}
			set {
				percentage = value;
			}
		}
		public TypeFormat(string type, string format) {
			this.type = type;
			// A "percentage" type presets Percentage to "1"; Percentage is the only setting that
			// can also be changed after construction.
			if (type.Equals("percentage")) {
				this.percentage = "1";
			}
			
			StringTokenizer tokens = new StringTokenizer(format, ";");
			while (tokens.HasMoreTokens()) {
				string str = tokens.NextToken();
				str = str.Trim();
				if (str.Length > 0) {
					// A pair needs a colon after at least one character, and tokens without one
					// are ignored, as are unknown names. Names are compared exactly after trimming
					// the whole token, so "numDigits : 2" is skipped because its name ends in a
					// space. The value keeps everything after the first colon, so
					// "timeFormat:H:mm" gives "H:mm". A repeated name overwrites the earlier
					// value.
					int pos = str.IndexOf(":");
					if (pos > 0) {
						string name = str.Substring(0, pos);
						string value = str.Substring(pos + 1, str.Length - (pos + 1));
						if (name.Equals("numDigits")) {
							this.numDigits = value.Trim();
						}
						else if (name.Equals("negativeOrder")) {
							this.negativeOrder = value.Trim();
						}
						else if (name.Equals("positiveOrder")) {
							this.positiveOrder = value.Trim();
						}
						else if (name.Equals("currencyLocale")) {
							this.currencyLocale = value.Trim();
						}
						else if (name.Equals("grouping")) {
							this.grouping = value.Trim();
						}
						else if (name.Equals("locale")) {
							this.locale = value.Trim();
						}
						else if (name.Equals("dateFormat")) {
							this.dateFormat = convertDateFormat(value.Trim());
						}
						else if (name.Equals("timeFormat")) {
							this.timeFormat = convertTimeFormat(value.Trim());
						}
						else if (name.Equals("noSeconds")) {
							this.noSeconds = value.Trim();
						}
					}
				}
			}
		}
		
		private static string convertDateFormat(string dateFormat) {
			// An empty value gives the default yyyy-M-d.
			if (dateFormat.Equals("")) {
				return "yyyy-M-d";
			}
			
			if (dateFormat.Equals("Short Date")) {
				// Named patterns are read from the current thread's culture at construction time,
				// so the same format text can yield different patterns under different cultures.
				CultureInfo locale = Thread.CurrentThread.CurrentCulture;
				return locale.DateTimeFormat.ShortDatePattern;
			}
			if (dateFormat.Equals("Long Date")) {
				CultureInfo locale = Thread.CurrentThread.CurrentCulture;
				return locale.DateTimeFormat.LongDatePattern;
			}
			if (dateFormat.Equals("Year Month")) {
				CultureInfo locale = Thread.CurrentThread.CurrentCulture;
				return locale.DateTimeFormat.YearMonthPattern;
			}
			
			// "none" maps to an empty pattern; any other text is returned exactly as written.
			if (dateFormat.Equals("none")) {
				return "";
			}
			
			StringBuilder buffer = new StringBuilder(dateFormat);
			return buffer.ToString();
		}
		/// <summary>
		/// An empty value gives H:mm:ss, "none" gives an empty pattern, and anything else is kept
		/// as written.
		/// </summary>
		private static string convertTimeFormat(string dateFormat) {
			if (dateFormat.Equals("")) {
				return "H:mm:ss";
			}
			if (dateFormat.Equals("none")) {
				return "";
			}
			
			StringBuilder buffer = new StringBuilder(dateFormat);
			return buffer.ToString();
		}
		
		private static void replaceSymbol(StringBuilder formatBuffer, string symbolStr, char symbolChar, string replaceStr) {
			int strLength = symbolStr.Length;
			for (int pos = formatBuffer.ToString().IndexOf(symbolStr);
				pos >= 0; pos = formatBuffer.ToString().IndexOf(symbolStr)) {
				
				int count = 0;
				while (true) {
					if (pos + strLength + count < formatBuffer.Length) {
						if (formatBuffer[pos + strLength + count] == symbolChar)
							count++;
						else {
							formatBuffer.Replace(formatBuffer.ToString(pos, pos + strLength + count - pos), 
								replaceStr, 
								pos, 
								pos + strLength + count - pos);
							break;
						}
					}
					else {
						formatBuffer.Replace(formatBuffer.ToString(pos, pos + strLength - pos), 
							replaceStr, 
							pos, 
							pos + strLength - pos);
						break;
					}
				}
			}
		}
		
		[STAThread]
		public static void Main(string[] args) {
			Console.Out.WriteLine(convertDateFormat("ddd aaa tt"));
		}
	}
}
