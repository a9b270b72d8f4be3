/*
 * Static string helpers for splicing a substring, testing XML name characters, cutting a path down
 * to its last segment, escaping XML text, percent-encoding a few URL characters and null-aware
 * comparison.
 */
using System.Text.RegularExpressions;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for StringUtil.
	/// </summary>
	internal class StringUtil
	{
		/// <summary>
		/// Keeps the text before begin and after begin + length, with replaceStr between them. For
		/// example, ("abcdef", 2, 3, "X") gives "abXf".
		/// </summary>
		public static string replace(string str, int begin, int length, string replaceStr)
		{
			string str1 = str.Substring(0, begin);
			string str2 = str.Substring(begin + length);

			return (str1 + replaceStr + str2);
		}

		public static bool isXmlNameChar(char c)
		{
			if (char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.') return true;

			return false;
		}

		// C:\samples\Budget 2002.xml = > Budget 2002.xml
		public static string formatLocation(string location)
		{
			int iSepPos = location.LastIndexOf(@"/");
			if (iSepPos > 0) return location.Substring(iSepPos + 1);

			iSepPos = location.LastIndexOf(@"\");
			if (iSepPos > 0) return location.Substring(iSepPos + 1);

			return location;
		}

        public static string formatXmlField(string fieldValue)
        {
            // Ampersands are escaped first so the & in the entities added below is not escaped
            // again.
            fieldValue = fieldValue.Replace("&", "&amp;");
            fieldValue = fieldValue.Replace("<", "&lt;");
            fieldValue = fieldValue.Replace(">", "&gt;");

			return fieldValue;
		}

        public static string formatUrl(string url)
        {
            MatchEvaluator me = new MatchEvaluator(formatUrlMatch);
            return Regex.Replace(url,"[ ,!&+]",me);
        }

        private static string formatUrlMatch(Match match)
        {
			// Each matched character becomes % followed by two uppercase hex digits of its code.
			// For example, a space (32) gives %20 and + gives %2B.
			char c = match.Value[0];
			return string.Format("%{0:X2}", (int)c);
		}

        public static bool EqualsNotNull(string value1, string value2)
        {
            // Two nulls count as not equal.
            if (value1 != null && value2 != null && value1.Equals(value2)) return true;

            return false;
        }

        public static bool IsNullOrEmpty(string str)
        {
            if (str == null || str.Length <= 0) return true;

            return false;
        }
    }
}
