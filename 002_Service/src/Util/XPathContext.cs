using System;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// An XsltContext for XPath expressions that use variables ($name): each variable is
	/// the parameter of that name in the argument list (XPathExtensionVariable).
	/// </summary>
	internal class XPathContext : XsltContext
	{
		private XsltArgumentList argList;

		public XPathContext(NameTable nameTable, XsltArgumentList argList) : base(nameTable)
		{
			this.argList = argList;
		}

		public XsltArgumentList ArgList
		{
			get{ return argList;}
		}

		/// <summary>
		/// The prefix is ignored, so $p:x and $x resolve to the same parameter x.
		/// </summary>
		public override IXsltContextVariable ResolveVariable(string prefix, string name)
		{
			return new XPathExtensionVariable(name);
		}

		// no extension functions: null makes the XPath engine report the unknown function
		public override IXsltContextFunction ResolveFunction(string prefix, string name, XPathResultType[] ArgTypes)
		{
			return null;
		}

		/// <summary>
		/// Whitespace-only text nodes are kept, never stripped.
		/// </summary>
		public override bool Whitespace
		{
			get{ return true;}
		}

		public override bool PreserveWhitespace(XPathNavigator node)
		{
			return true;
		}

		public override int CompareDocument(string baseUri, string nextbaseUri)
		{
			// Ordinal comparison of base URIs gives a fixed order between nodes of different
			// documents.
			return String.CompareOrdinal(baseUri, nextbaseUri);
		}
	}
}
