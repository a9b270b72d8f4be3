/*
 * Turns the characters at the reader's position into one operator token, consuming one or two
 * characters. It looks one character ahead so that two-character operators are tried before their
 * one-character prefixes. Returns null, consuming nothing, when the character starts no operator.
 */
namespace BravoRo.Service.XPath.Tokens
{
	/// <summary>
	/// Reads the symbol operators of XPath: / // | + - = != &lt; &lt;= &gt; &gt;= and *.
	/// The word operators (and, or, div, mod) are read by WordReader.
	/// </summary>
	class OperatorReader
	{
		public static Token Read(TokenReader tokenReader, int nextChar)
		{
			// Only peeked; it is consumed just when a two-character operator matches, e.g. for
			// "<=" it is '=' and both characters are taken.
			int nextNextChar = tokenReader.LookupNextChar(2);
			if(nextChar == '/')
			{
				if(nextNextChar == '/')
				{
					tokenReader.MoveNextIndex(2);
					return new Token(TokenType.Operator, "//");
				}
				tokenReader.MoveNextIndex(1);
				return new Token(TokenType.Operator, "/");
			}
			if(nextChar == '|')
			{
				tokenReader.MoveNextIndex(1);
				return new Token(TokenType.Operator, "|");
			}
			if(nextChar == '+')
			{
				tokenReader.MoveNextIndex(1);
				return new Token(TokenType.Operator, "+");
			}
			if(nextChar == '-')
			{
				tokenReader.MoveNextIndex(1);
				return new Token(TokenType.Operator, "-");
			}
			if(nextChar == '=')
			{
				tokenReader.MoveNextIndex(1);
				return new Token(TokenType.Operator, "=");
			}
			// A '!' not followed by '=' is no operator and falls through to null, leaving the
			// index where it was.
			if(nextChar == '!' && nextNextChar == '=')
			{
				tokenReader.MoveNextIndex(2);
				return new Token(TokenType.Operator, "!=");
			}
			if(nextChar == '<')
			{
				if(nextNextChar == '=')
				{
					tokenReader.MoveNextIndex(2);
					return new Token(TokenType.Operator, "<=");
				}
				tokenReader.MoveNextIndex(1);
				return new Token(TokenType.Operator, "<");
			}
			if(nextChar == '>')
			{
				if(nextNextChar == '=')
				{
					tokenReader.MoveNextIndex(2);
					return new Token(TokenType.Operator, ">=");
				}
				tokenReader.MoveNextIndex(1);
				return new Token(TokenType.Operator, ">");
			}
			if(nextChar == '*')
			{
				// Consumed before deciding, so either result advances by one; the choice rests
				// only on the previously read token.
				tokenReader.MoveNextIndex(1);
				// '*' is a name test where an operand starts, else the multiply operator
				if(Token.CheckTokenRule(tokenReader._previousToken))
				{
					return new Token(TokenType.Star, "*");
				}
				return new Token(TokenType.Operator, "*");
			}
			return null;
		}
	}
}
