/*
 * Parses a date/time string with the pattern and locale taken from the format. If that fails, it
 * tries a fixed chain of fallback patterns, then returns the parsed value rendered again with the
 * format's own pattern. When isDeformat is true, it also writes a canonical ISO-style form of the
 * value back into the node through FormUtil. A value that matches no pattern comes back unchanged.
 */
using System;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for DateTimeFormater.
	/// </summary>
    public class DateTimeFormater
	{
		public static string format(Form form, System.Xml.XmlNode node, String value, TypeFormat format, bool isDeformat)
		{
            // Blank or whitespace-only input gives an empty string.
            if(value.Trim().Length<=0)
			{
				return "";
			}

			string dateFormat = format.DateFormat;
			if(dateFormat==null)
			{
				dateFormat="yyyy-M-d";
			}

			string timeFormat = format.TimeFormat;
			if(timeFormat==null)
			{
				timeFormat = "H:mm:ss";
			}

			if(format.NoSeconds!=null&&format.NoSeconds.Equals("1"))
			{
                  timeFormat = timeFormat.Replace(":ss","");
			}

			string dateTimeFormat;
			dateTimeFormat = dateFormat+" "+timeFormat;
            // Trim drops the trailing space when TimeFormat is an empty string, so the pattern is
            // "yyyy-M-d" instead of "yyyy-M-d ".
            dateTimeFormat = dateTimeFormat.Trim();

			System.Globalization.CultureInfo locale = LocaleUtil.getLocale(format);
			SimpleDateFormat sdf = new SimpleDateFormat(dateTimeFormat,locale);
            DateTime date;
			try
			{
				date = sdf.parse(value);
			}
			catch(FormatException)
			{
				// The second attempt uses DdddDateTime with only the date pattern and the locale.
				// The fixed pattern chain below runs only if this attempt reports the value
				// invalid.
				DdddDateTime ddddFormatDateTime = DdddDateTime.ddddParse(value,dateFormat,locale);
				if(ddddFormatDateTime.Valid)
				{
					date = ddddFormatDateTime.DateTime;
				}
				else
				{
					// The chain tries these patterns in order: date and time with a space, date
					// and time with T, date only, year-month, time with seconds, hour-minute, and
					// compact yyyyMd. The first pattern that parseExact accepts wins. These
					// formatters are built without a locale.
					try
					{
						string mydateTimeFormat = "yyyy-M-d H:mm:ss";
						if(format.NoSeconds!=null&&format.NoSeconds.Equals("1"))
						{
							mydateTimeFormat = mydateTimeFormat.Replace(":ss","");
						}
						SimpleDateFormat mysdf = new SimpleDateFormat(mydateTimeFormat);
						date = mysdf.parseExact(value);
					}
					catch(FormatException)
					{
						try
						{
							string mydateTimeFormat = "yyyy-M-d'T'H:mm:ss";
							if(format.NoSeconds!=null&&format.NoSeconds.Equals("1"))
							{
								mydateTimeFormat = mydateTimeFormat.Replace(":ss","");
							}							
							SimpleDateFormat mysdf = new SimpleDateFormat(mydateTimeFormat);
							date = mysdf.parseExact(value);
						}
						catch(FormatException)
						{
							try
							{
								string mydateFormat = "yyyy-M-d";
								SimpleDateFormat mysdf = new SimpleDateFormat(mydateFormat);
								date = mysdf.parseExact(value);
							}
							catch(FormatException)
							{
								try
								{
									string mydateFormat = "yyyy-M";
									SimpleDateFormat mysdf = new SimpleDateFormat(mydateFormat);
									date = mysdf.parseExact(value);
								}
								catch(FormatException)
								{
									try
									{
										string mydateFormat = "H:mm:ss";
										if(format.NoSeconds!=null&&format.NoSeconds.Equals("1"))
										{
											mydateFormat = mydateFormat.Replace(":ss","");
										}										
										SimpleDateFormat mysdf = new SimpleDateFormat(mydateFormat);
										date = mysdf.parseExact(value);
									}
									catch(FormatException)
									{
										try
										{
											string mydateFormat = "H:mm";
											SimpleDateFormat mysdf = new SimpleDateFormat(mydateFormat);
											date = mysdf.parseExact(value);
										}
										catch(FormatException)
										{
											try
											{
												SimpleDateFormat mysdf = new SimpleDateFormat("yyyyMd");
												date = mysdf.parseExact(value);
											}
											catch(FormatException)
											{
												// Nothing matched, so the original text is returned
												// and the node is left as it was.
												return value;
											}
										}
									}
								}
							}          
						}
					}
				}				
			}


			// The canonical form comes from the parsed date in a fixed pattern and goes through
			// formatDateTimeZ before it is stored.
			SimpleDateFormat dmtFormat =new SimpleDateFormat("yyyy-MM-dd'T'HH:mm:ss");
			String dmtStr = dmtFormat.format(date);
			dmtStr=FormatUtil.formatDateTimeZ(dmtStr);

			if(isDeformat)
			{
				FormUtil.updateFormattingNode(form,node,dmtStr);
			}
			
			// The output always uses the first formatter, so the form's display pattern and locale
			// apply no matter which pattern parsed the input.
			return sdf.format(date);
		}
	}
}
