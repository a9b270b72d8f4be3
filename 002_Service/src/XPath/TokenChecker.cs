/*
 * Reports whether an XPath string has a Symbol token equal to ".", tokenizing it with TokenReader
 * and stopping at the first match; if there is no such token, it returns false.
 */
using System;
using BravoRo.Service.XPath.Tokens;

namespace BravoRo.Service.XPath
{
	internal class TokenChecker {
        public static bool containsDot(string xpath)
        {
            TokenReader reader=new TokenReader(xpath);
            foreach(Token token in reader.Tokens)
            {
                if(token.Type.Equals(TokenType.Symbol) && token.Value.Equals("."))
                {
                    return true;
                }
            }
            return false;
        }
	}
}
