/*
 * Kinds a token can be tagged with, None through QName; None is the default value 0.
 */
namespace BravoRo.Service.XPath.Tokens
{
	public enum TokenType
	{
		None, Operator, Symbol, Literal, Number, Star, NCStar, NCName, QName
	}
}
