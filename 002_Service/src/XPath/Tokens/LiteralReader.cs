/*
 * Reads a quoted XPath literal. After the opening quote it collects characters until the same
 * quote or the end of input, so there are no escapes and an unterminated literal yields what was
 * read. A non-quote character returns null.
 */
namespace BravoRo.Service.XPath.Tokens {
	using System;
	
	internal class LiteralReader {
		public static Token Read(TokenReader tokenReader, int nextChar) {
			if(nextChar == '\"' || nextChar == '\'') {
				tokenReader.MoveNextIndex(1);
				int end = nextChar;
				String value = "";

				nextChar = tokenReader.LookupNextChar(1);
				while(nextChar != -1 && nextChar != end) {
					value += (char)nextChar;
					tokenReader.MoveNextIndex(1);
					nextChar = tokenReader.LookupNextChar(1);
				}
				if(nextChar == end) {
					tokenReader.MoveNextIndex(1);
				}
				return new Token(TokenType.Literal, value);
			}
			return null;
		}
	}
}
