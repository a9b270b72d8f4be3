/*
 * Reads one XPath name token at the reader's position, or returns null when no name starts there.
 * Read consumes the name, lets CheckOperatorWord turn or, and, div and mod into operators, then
 * checks for a colon to build an NCStar or QName token. Unused characters stay unread.
 */
using System;
namespace BravoRo.Service.XPath.Tokens
{
    internal class WordReader
    {
        #region RWord reader
        /// <summary>
        /// Read a string character-by-character based on white space or node character lexical rules and build a word token on the fly.
        /// If the word is a keyword, we catch it by "CheckOperatorWord".
        /// </summary>
        public static Token Read(TokenReader tokenReader, int nextChar)
        {
            // Returning here leaves the position unchanged, so the caller can try another token
            // kind on this character.
            if (!CharUtil.IsNameStartChar10(nextChar))
            {
                return null;
            }

            // It is a name
            string name = Char.ToString((char)nextChar);
            tokenReader.MoveNextIndex(1);

            // Each character is consumed before the next is peeked, so nextChar ends as the first
            // non-name character, or -1 at the end.
            nextChar = tokenReader.LookupNextChar(1);
            while (nextChar != -1 && CharUtil.IsNameChar10(nextChar))
            {
                name = name + Char.ToString((char)nextChar);
                tokenReader.MoveNextIndex(1);

                nextChar = tokenReader.LookupNextChar(1);
            }

            // Check keyword operators
            Token kwToken = CheckOperatorWord(tokenReader, name);
            // The keyword test runs before the colon test, so an accepted keyword is returned even
            // when a colon follows.
            if (kwToken != null)
            {
                return kwToken;
            }

            // Check namespace
            if (nextChar == ':')
            {
                int namespaceEnd = tokenReader.LookupNextChar(2);

                // Get namespace by checking '*'
                if (namespaceEnd == '*')
                {
                    // Match NCStar
                    tokenReader.MoveNextIndex(2);
                    // Consumes both the colon and the star, e.g. "xs:*" gives NCStar "xs:*".
                    return new Token(TokenType.NCStar, name + ":*");
                }

                // Only the colon is consumed here; the loop appends the local name starting from
                // namespaceEnd, so "xs:int" gives QName "xs:int".
                if (CharUtil.IsNameStartChar10(namespaceEnd))
                {
                    // Match QName
                    tokenReader.MoveNextIndex(1);
                    string qName = name + ":";

                    int qNameChar = namespaceEnd;
                    while (qNameChar != -1 && CharUtil.IsNameChar10(qNameChar))
                    {
                        qName = qName + Char.ToString((char)qNameChar);
                        tokenReader.MoveNextIndex(1);

                        qNameChar = tokenReader.LookupNextChar(1);
                    }

                    return new Token(TokenType.QName, qName);
                }
            }

            // Also reached for a colon followed by neither '*' nor a name start, e.g. "a:1" gives
            // NCName "a" and leaves the colon unread.
            return new Token(TokenType.NCName, name);
        }
        #endregion

        #region Keyword operator check
        /// <summary>
        /// Wrap keyword to Token
        /// </summary>
        private static Token CheckOperatorWord(TokenReader tokenReader, string ncname)
        {
            // These words become operators only when CheckTokenRule returns false for the previous
            // token; otherwise they stay ordinary names.
            if (!Token.CheckTokenRule(tokenReader._previousToken))
            {
                // OrExpr
                if (ncname.Equals("or"))
                {
                    return new Token(TokenType.Operator, "or");
                }

                // AndExpr
                if (ncname.Equals("and"))
                {
                    return new Token(TokenType.Operator, "and");
                }

                // Divison
                if (ncname.Equals("div"))
                {
                    return new Token(TokenType.Operator, "div");
                }

                // Modular
                if (ncname.Equals("mod"))
                {
                    return new Token(TokenType.Operator, "mod");
                }
            }

            return null;
        }
        #endregion
    }
}
