using System.Xml;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Removes the redundant xmlns="" declarations that cloning a fragment leaves on inserted elements.
	/// </summary>
	internal class EmptyXmlnsFormater
	{
		/// <summary>
		/// Removes xmlns="" from the element and its descendants wherever the default namespace
		/// in scope of the parent is already empty; a declaration that undoes a parent's default namespace stays.
		/// </summary>
		public static void formatEmptyXmlns(XmlElement element)
		{
			XmlAttribute xmlns = element.GetAttributeNode("xmlns");
			// Only an empty declaration is a candidate for removal; one that names a real default
			// namespace always stays.
			if (xmlns != null && xmlns.Value.Length <= 0)
			{
				XmlElement parent = element.ParentNode as XmlElement;
				// A root element, or any element without an element parent, always loses the empty
				// declaration.
				if (parent == null || parent.GetNamespaceOfPrefix("").Length <= 0)
				{
					element.RemoveAttributeNode(xmlns);
				}
			}
			foreach (XmlNode child in element.ChildNodes)
			{
				if (child is XmlElement)
				{
					formatEmptyXmlns((XmlElement)child);
				}
			}
		}
	}
}
