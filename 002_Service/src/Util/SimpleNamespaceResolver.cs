using System.Xml;

namespace BravoRo.Service.Util
{
	/// <summary>A namespace manager filled only by AddNamespace, unlike NamespaceResolver that reads a document</summary>
	public class SimpleNamespaceResolver : XmlNamespaceManager
	{
		/// <summary>
		/// Only the built-in xml and xmlns prefixes are bound until AddNamespace is called.
		/// </summary>
		public SimpleNamespaceResolver(XmlNameTable nameTable) : base(nameTable)
		{
		}
	}
}
