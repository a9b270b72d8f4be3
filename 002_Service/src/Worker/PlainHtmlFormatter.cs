using System.Collections;
using System.Xml;

using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Turns the form view HTML into static HTML for e-mail and printable exports:
	/// no scripts, embedded objects, hidden fields, event handlers, javascript links
	/// or the attributes that only the form's client script and the server read.
	/// </summary>
	internal class PlainHtmlFormatter
	{
		private static string[] removedElementNames = { "script", "noscript", "object", "embed", "applet", "iframe" };

		private static string[] removedAttributeNames = {
			JetConstant.HTML_SCHEMA_TYPE, JetConstant.HTML_SCHEMA_NILLABLE,
			JetConstant.HTML_SCHEMA_MINLENGTH, JetConstant.HTML_SCHEMA_MAXLENGTH,
			JetConstant.HTML_SCHEMA_MININCLUSIVE, JetConstant.HTML_SCHEMA_MAXINCLUSIVE,
			JetConstant.HTML_SERVER_CONTROL, JetConstant.HTML_DUPLICATE_ID, JetConstant.HTML_LOGIC_TAGS };

		public static void format(XmlDocument htmlDoc)
		{
			ArrayList removedElementList = new ArrayList();
			// Removal is deferred until after the loop so the node list being enumerated is not
			// changed. Descendants of a removed element are still visited, and they go with it.
			foreach (XmlElement element in htmlDoc.SelectNodes("//*"))
			{
				if (isRemovedElement(element))
				{
					removedElementList.Add(element);
					continue;
				}
				// Attributes are collected first for the same reason, then removed.
				ArrayList removedAttributeList = new ArrayList();
				foreach (XmlAttribute attribute in element.Attributes)
				{
					if (isRemovedAttribute(attribute))
					{
						removedAttributeList.Add(attribute);
					}
				}
				foreach (XmlAttribute attribute in removedAttributeList)
				{
					element.RemoveAttributeNode(attribute);
				}
			}
			foreach (XmlElement element in removedElementList)
			{
				if (element.ParentNode != null)
				{
					element.ParentNode.RemoveChild(element);
				}
			}
		}

		private static bool isRemovedElement(XmlElement element)
		{
			string name = element.LocalName.ToLower();
			// Of the input elements, only hidden ones are removed.
			if (name.Equals(JetConstant.HTML_input))
			{
				return element.GetAttribute("type").ToLower().Equals("hidden");
			}
			return System.Array.IndexOf(removedElementNames, name) >= 0;
		}

		private static bool isRemovedAttribute(XmlAttribute attribute)
		{
			string name = attribute.LocalName.ToLower();
			// namespace declarations and prefixed attributes (xd:binding, xd:xctname, ...); xml:lang and xml:space stay
			if (attribute.Prefix.Length > 0 && !attribute.Prefix.Equals("xml"))
			{
				return true;
			}
			// Default namespace declaration "xmlns", which has no prefix.
			if (attribute.Prefix.Length <= 0 && attribute.LocalName.Equals("xmlns"))
			{
				return true;
			}
			// event handlers
			if (name.StartsWith("on"))
			{
				return true;
			}
			if (name.Equals("href") && attribute.Value.Trim().ToLower().StartsWith("javascript:"))
			{
				return true;
			}
			// Compared by the original-case local name, so these names match only as written in
			// JetConstant.
			return System.Array.IndexOf(removedAttributeNames, attribute.LocalName) >= 0;
		}
	}
}
