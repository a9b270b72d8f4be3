/*
 * Holds a token's type and text. CheckTokenRule returns true for a null token, for any Operator
 * token, and for Symbol tokens whose text is "@", "::", "(" or "["; every other token gives false.
 */
using System;

namespace BravoRo.Service.XPath.Tokens {
    public class Token {
        private TokenType _type;
        private string _value;

        public Token(TokenType type, string value) {
            _type = type;
            _value = value;
        }

        public TokenType Type {
            get { return _type; }
            set { _type = value; }
        }
        public string Value {
            get { return _value; }
            set { _value = value; }
        }

        public static bool CheckTokenRule(Token token) {
            if (token == null) {
                return true;
            }

            // A Symbol token whose Value is null throws NullReferenceException here.
            if (TokenType.Symbol.Equals(token.Type) && (token.Value.Equals("@") || token.Value.Equals("::") || token.Value.Equals("(") || token.Value.Equals("["))) {
                return true;
            } else if (TokenType.Operator.Equals(token.Type)) {
                return true;
            } else {
                return false;
            }
        }
    }
}
