/*
 * Recognizes XPath punctuation at the tokenizer's current position: brackets, @, comma, $, the
 * two-character :: and .. symbols, and a single dot. nextChar is the current character,
 * LookupNextChar(2) peeks at the character after it, and MoveNextIndex consumes the token's
 * length. When no symbol applies, for example a lone ':', it returns null without moving the
 * reader.
 */
namespace BravoRo.Service.XPath.Tokens
{
	/// <summary>
	/// Summary description for SymbolReader.
	/// </summary>
	class SymbolReader
	{
		public static Token Read(TokenReader tokenReader, int nextChar)
		{
			if(nextChar == '(')
			{
				tokenReader.MoveNextIndex(1);
				return new Token(TokenType.Symbol, "(");
			}
			if(nextChar == ')')
			{
				tokenReader.MoveNextIndex(1);
				return new Token(TokenType.Symbol, ")");
			}
			if(nextChar == '[')
			{
				tokenReader.MoveNextIndex(1);
				return new Token(TokenType.Symbol, "[");
			}
			if(nextChar == ']')
			{
				tokenReader.MoveNextIndex(1);
				return new Token(TokenType.Symbol, "]");
			}
			if(nextChar == '@')
			{
				tokenReader.MoveNextIndex(1);
				return new Token(TokenType.Symbol, "@");
			}
			if(nextChar == ',')
			{
				tokenReader.MoveNextIndex(1);
				return new Token(TokenType.Symbol, ",");
			}
			if(nextChar == '$')
			{
				tokenReader.MoveNextIndex(1);
				return new Token(TokenType.Symbol, "$");
			}
			if(nextChar == ':')
			{
				int nextNextChar = tokenReader.LookupNextChar(2);
				if(nextNextChar == ':')
				{
					tokenReader.MoveNextIndex(2);
					return new Token(TokenType.Symbol, "::");
				}
			}
			if(nextChar == '.')
			{
				// ".." takes priority over ".". A dot followed by a digit returns null, so ".5" is
				// not split into a dot and a number here.
				int nextNextChar = tokenReader.LookupNextChar(2);
				if(nextNextChar == '.')
				{
					tokenReader.MoveNextIndex(2);
					return new Token(TokenType.Symbol, "..");
				}
				else if(!CharUtil.IsDigit(nextNextChar))
				{
					tokenReader.MoveNextIndex(1);
					return new Token(TokenType.Symbol, ".");
				}
			}			
			return null;
		}
	}
}
