/*
 * Resolves an XPath variable by name from the argument list held by the custom XPathContext. The
 * context passed to Evaluate must be that type, and an unknown name yields null from GetParam.
 */
using System.Xml.Xsl;
using System.Xml.XPath;

namespace BravoRo.Service.Util
{
	internal class XPathExtensionVariable : IXsltContextVariable
	{
		private string m_VarName;

		public XPathExtensionVariable(string VarName)
		{
			m_VarName = VarName;
		}
		
		public object Evaluate(System.Xml.Xsl.XsltContext xsltContext)
		{
			System.Xml.Xsl.XsltArgumentList xslArgs = ((XPathContext)xsltContext).ArgList;
			return xslArgs.GetParam(m_VarName, null);
		}
		
		public bool IsLocal 
		{
			get{ return false;}
		}
		
		public bool IsParam 
		{
			get{ return false;}
		}
		
		public XPathResultType VariableType 
		{
			get{ return XPathResultType.Any;}
		}        
		
	}
}
