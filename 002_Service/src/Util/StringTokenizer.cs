/*
 * Splits a string into tokens separated by runs of any delimiter characters, moving a single read
 * position forward. NextToken advances that position, while Count and HasMoreTokens only look
 * ahead from it.
 */
using System;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Port of java.util.StringTokenizer: every character of the delimiter string is a delimiter,
	/// and empty tokens are skipped.
	/// </summary>
	class StringTokenizer
	{
		private string source;
		private string delimiters;
		private int position;

		public StringTokenizer(string source, string delimiters)
		{
			this.source = source;
			this.delimiters = delimiters;
			this.position = 0;
		}

		/// <summary>the number of tokens not read yet</summary>
		public int Count
		{
			get
			{
				// Counts from the current position without moving it; for "a,,b," with delimiter
				// "," the count is 2.
				int count = 0;
				int pos = skipDelimiters(position);
				while (pos < source.Length)
				{
					count++;
					pos = skipDelimiters(scanToken(pos));
				}
				return count;
			}
		}

		public bool HasMoreTokens()
		{
			return skipDelimiters(position) < source.Length;
		}

		public bool HasMoreElements()
		{
			return HasMoreTokens();
		}

		public string NextToken()
		{
			int start = skipDelimiters(position);
			if (start >= source.Length)
			{
				// Reading past the last token throws instead of returning null or an empty string.
				throw new InvalidOperationException("No more tokens in \"" + source + "\"");
			}
			position = scanToken(start);
			return source.Substring(start, position - start);
		}

		private int skipDelimiters(int pos)
		{
			while (pos < source.Length && delimiters.IndexOf(source[pos]) >= 0)
			{
				pos++;
			}
			return pos;
		}

		private int scanToken(int pos)
		{
			while (pos < source.Length && delimiters.IndexOf(source[pos]) < 0)
			{
				pos++;
			}
			return pos;
		}
	}
}
