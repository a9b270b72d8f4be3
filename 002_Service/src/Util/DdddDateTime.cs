/*
 * Parses date strings whose format begins with dddd and a space by skipping the value's first word
 * and parsing the rest with the remaining format, reporting the outcome through Valid instead of
 * throwing.
 */
using System;
using System.Globalization;

namespace BravoRo.Service.Util {
	public class DdddDateTime {

		private DateTime dateTime;
		private bool valid;

		public bool Valid {
			get { return valid; }
			set { valid = value; }
		}

		public DateTime DateTime {
			get { return dateTime; }
			set { dateTime = value; }
		}

		public static DdddDateTime ddddParse(string value, string dateFormat,
			CultureInfo locale) {
			DdddDateTime ddddDateTime = new DdddDateTime();
			SimpleDateFormat sdf = null;
			if (dateFormat.StartsWith("dddd ")) {
				// The substring starts at the space itself, so the parsed text keeps a leading
				// space; a value with no space, or one that begins with a space, is parsed whole.
				int arawIndex = value.IndexOf(" ");
				if (arawIndex > 0) {
					value = value.Substring(arawIndex);
				}
				try {
					sdf = new SimpleDateFormat(dateFormat.Substring(5), locale);
					DateTime dt = sdf.parse(value);
					ddddDateTime.DateTime = dt;
					ddddDateTime.Valid = true;
					return ddddDateTime;
				} catch (FormatException) {
					//fall through
				}
			}

			// Failed
			ddddDateTime.Valid = false;
			// Any other format prefix, or a FormatException, leaves Valid false and DateTime at
			// its default value; other exception types propagate.
			return ddddDateTime; 
		}

	}
}
