/*
 * Extends the DOMNode interface so a wrapper exposes its underlying XmlNode and can be rebound to
 * another node and namespace resolver.
 */
using System.Xml;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.Entity;

namespace BravoRo.Service.ManagedCode
{
	/// <summary>
	/// Summary description for IDOMNode.
	/// </summary>
	public interface IDOMNode : DOMNode
	{
		XmlNode XmlNode
		{
			get;
		}

		void Update(XmlNode xmlNode, XmlNamespaceManager nsResolver);
	}
}
