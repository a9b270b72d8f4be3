/*
 * Parses a date string with the type format's pattern and locale, falling back to other parsers,
 * and returns the date rendered again in that same pattern. When isDeformat is set, it also writes
 * the date, in yyyy-MM-dd form passed through formatDateTimeZ, back to the form node.
 */
namespace BravoRo.Service.Util {
	using System;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.XPath;
	using System.Globalization;
	
	using BravoRo.Service.Entity;
	
	public class DateFormater {
		public static string format(Form form, XmlNode node, string value, 
			TypeFormat format, bool isDeformat) {
			
			// Blank or whitespace-only input gives an empty string before any parsing.
			if (value.Trim().Length <= 0) {
				return "";
			}
			
			string dateFormat = format.DateFormat;
			if (dateFormat == null) {
				dateFormat = "yyyy-M-d";
			}
			CultureInfo locale = LocaleUtil.getLocale(format);
			
			SimpleDateFormat sdf = new SimpleDateFormat(dateFormat, locale);
			DateTime date;
			
			try {
				date = sdf.parse(value);
			}
			catch (FormatException) {
				// If the configured pattern fails, the dddd-aware parser is tried next, then exact
				// yyyy-M-d, yyyy-M and yyyyMMdd, in that order.
				DdddDateTime ddate = DdddDateTime.ddddParse(value, dateFormat, locale);
				if (!ddate.Valid) {
					try {
						SimpleDateFormat sdf1 = new SimpleDateFormat("yyyy-M-d");
						date = sdf1.parseExact(value);
					}
					catch (FormatException) {
						try {
							SimpleDateFormat sdf2 = new SimpleDateFormat("yyyy-M");
							date = sdf2.parseExact(value);
						}
						catch (FormatException) {
							try {
								SimpleDateFormat sdf3 = new SimpleDateFormat("yyyyMMdd");
								date = sdf3.parseExact(value);
							}
							catch (FormatException) {
								// Input that no parser accepts is returned unchanged, and the node
								// is not updated.
								return value;
							}
						}
					}
				}
				else {
					date = ddate.DateTime;
				}
			}
			
			SimpleDateFormat sdf4 = new SimpleDateFormat("yyyy-MM-dd");
			string reformattedDate = sdf4.format(date);
			reformattedDate = FormatUtil.formatDateTimeZ(reformattedDate);
			if (isDeformat) {
				FormUtil.updateFormattingNode(form, node, reformattedDate);
			}
			
			// The output uses the configured pattern, so a value accepted by a fallback parser
			// comes back in the configured format.
			return sdf.format(date);
		}
	}
}
