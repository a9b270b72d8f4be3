using System.Text;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Quoted-printable (RFC 2045) encoding of text as UTF-8, for the HTML part of MHT files.
	/// </summary>
	internal class QuotedPrintableEncoder
	{
		private const int MaxLineLength = 76;
		private const string CRLF = "\r\n";
		private const string HexDigits = "0123456789ABCDEF";

		/// <summary>
		/// Encodes the UTF-8 bytes of the text. Line breaks of the text become CRLF; longer lines
		/// get soft line breaks ("=" CRLF) so that no encoded line exceeds 76 characters.
		/// </summary>
		public static string encodeQP(string text)
		{
			StringBuilder qp = new StringBuilder();
			// CRLF and LF both count as line breaks. A lone CR stays in the line and is encoded as
			// "=0D".
			string[] lines = text.Replace("\r\n", "\n").Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				// Hard breaks are written between lines only, so no CRLF follows the last line.
				if (i > 0)
				{
					qp.Append(CRLF);
				}
				encodeLine(qp, Encoding.UTF8.GetBytes(lines[i]));
			}
			return qp.ToString();
		}

		private static void encodeLine(StringBuilder qp, byte[] bytes)
		{
			int lineLength = 0;
			for (int i = 0; i < bytes.Length; i++)
			{
				byte b = bytes[i];
				bool isLast = i == bytes.Length - 1;
				// a space or tab at the end of a line must be encoded, else it would be lost
				bool literal = (b >= 33 && b <= 126 && b != '=') || ((b == ' ' || b == '\t') && !isLast);
				// An encoded byte takes three characters. For example, "é" is UTF-8 C3 A9 and
				// becomes "=C3=A9".
				int length = literal ? 1 : 3;
				// keep room for the "=" of a soft line break
				if (lineLength + length > MaxLineLength - 1)
				{
					qp.Append('=').Append(CRLF);
					lineLength = 0;
				}
				if (literal)
				{
					qp.Append((char)b);
				}
				else
				{
					qp.Append('=').Append(HexDigits[b >> 4]).Append(HexDigits[b & 0x0F]);
				}
				lineLength += length;
			}
		}
	}
}
