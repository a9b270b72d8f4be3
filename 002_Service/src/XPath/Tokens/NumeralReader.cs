/*
 * Reads a numeric token starting at nextChar, the character at lookahead 1. It consumes digits and
 * at most one fractional part, and returns null without moving when no number starts there.
 */
using System;

namespace BravoRo.Service.XPath.Tokens
{
	internal class NumeralReader
	{
		public static Token Read(TokenReader tokenReader, int nextChar)
		{
			// A leading dot counts only when a digit follows it. The result gets a leading zero,
			// so ".5" yields "0.5".
			if (nextChar == '.')
			{
				int firstDigit = tokenReader.LookupNextChar(2);
				if (CharUtil.IsDigit(firstDigit))
				{
					String number = "0." + Char.ToString((char)firstDigit);
					tokenReader.MoveNextIndex(2);
					int digit = tokenReader.LookupNextChar(1);
					while (digit != -1 && CharUtil.IsDigit(digit))
					{
						number += Char.ToString((char)digit);
						tokenReader.MoveNextIndex(1);
						digit = tokenReader.LookupNextChar(1);
					}
					return new Token(TokenType.Number, number);
				}
			}

			// The integer part comes first: for "12", both digits are consumed.
			if (CharUtil.IsDigit(nextChar))
			{
				String number = Char.ToString((char)nextChar);
				tokenReader.MoveNextIndex(1);
				nextChar = tokenReader.LookupNextChar(1);
				while (nextChar != -1 && CharUtil.IsDigit(nextChar))
				{
					number += Char.ToString((char)nextChar);
					tokenReader.MoveNextIndex(1);
					nextChar = tokenReader.LookupNextChar(1);
				}

				// The dot is consumed only when a digit follows it. So "3.x" returns "3" and
				// leaves ".x" for the next token, while "12.5" returns "12.5".
				if (nextChar == '.')
				{
					int fractionChar = tokenReader.LookupNextChar(2);
					if (fractionChar != -1 && CharUtil.IsDigit(fractionChar))
					{
						number += ".";
						tokenReader.MoveNextIndex(1);
						while (fractionChar != -1 && CharUtil.IsDigit(fractionChar))
						{
							number += Char.ToString((char)fractionChar);
							tokenReader.MoveNextIndex(1);
							fractionChar = tokenReader.LookupNextChar(1);
						}
					}
				}
				return new Token(TokenType.Number, number);
			}

			// Neither a digit nor a dot followed by a digit, including a lone dot: nothing is
			// consumed.
			return null;
		}
	}
}
