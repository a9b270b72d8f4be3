/*
 * Advances a token reader past whitespace and returns the next non-whitespace character it peeks
 * at, or -1 at end of input.
 */
using System;

namespace BravoRo.Service.XPath.Tokens
{
    class WhitespaceReader
    {
        public static int Skip(TokenReader tokenReader)
        {
            int nextChar = tokenReader.LookupNextChar(1);
            while (nextChar != -1 && CharUtil.IsWhiteSpace(nextChar))
            {
                tokenReader.MoveNextIndex(1);
                nextChar = tokenReader.LookupNextChar(1);
            }
            return nextChar;
        }
    }
}
