/*
 * Wraps a format string and a culture's DateTimeFormatInfo for formatting and parsing dates. parse
 * ignores the format string and accepts any layout the culture allows, while parseExact requires
 * the exact format and throws FormatException otherwise.
 */
using System;
using System.Threading;
using System.Globalization;

namespace BravoRo.Service.Util
{
        class SimpleDateFormat {
        private string dateTimeFormat;
        private DateTimeFormatInfo dateTimeFormatInfo;

        public SimpleDateFormat(string format, CultureInfo locale) {
            this.dateTimeFormat = format;
            this.dateTimeFormatInfo = locale.DateTimeFormat;
        }

        public SimpleDateFormat(string format) {
            this.dateTimeFormat = format;
            // The culture is captured once here, so later changes to the thread's culture do not
            // affect this instance.
            this.dateTimeFormatInfo = Thread.CurrentThread.CurrentCulture.DateTimeFormat;
        }

        public DateTime parse(string value) {
            return Convert.ToDateTime(value, this.dateTimeFormatInfo);
        }
        public DateTime parseExact(string value) {
            return DateTime.ParseExact(value,this.dateTimeFormat,this.dateTimeFormatInfo);
        }

        public string format(DateTime dateTime) {
            return dateTime.ToString(this.dateTimeFormat, this.dateTimeFormatInfo);
        }
    }
}
