using System.Collections;
using System.Text.RegularExpressions;
using System.Xml;

using BravoRo.Service.Util;

namespace BravoRo.Service.Entity
{
	/// <summary>
	/// The secondary data sources (xdXDocument:GetDOM("name")) that a view references.
	/// </summary>
	public class SDSInView
	{
		/// <summary>
		/// Accepts a double- or single-quoted name, with optional whitespace inside the
		/// parentheses. The name is in group 1 or group 2, depending on the quote used. For
		/// example, GetDOM('Cities') puts "Cities" in group 2.
		/// </summary>
		private static Regex getDOMPattern = new Regex("xdXDocument:GetDOM\\(\\s*(?:\"([^\"]*)\"|'([^']*)')\\s*\\)");
		/// <summary>
		/// Matches only at the start of the expression. For example, "$rows/item" yields "rows".
		/// </summary>
		private static Regex variablePattern = new Regex("^\\$([\\w.:-]+)");

		private ArrayList sdsList;

		/// <summary>
		/// Names of the referenced data sources, null when the view references none.
		/// </summary>
		public ArrayList SDSList
		{
			get { return sdsList; }
		}

		/// <summary>
		/// Checks the select of an xsl:for-each; a select that starts with a variable
		/// is checked through the select of that xsl:variable.
		/// </summary>
		public void checkForeach(XmlElement forEach, string expr)
		{
			checkBinding(expr);
			Match match = variablePattern.Match(expr);
			if (match.Success)
			{
				XmlElement variable = findVariable(forEach, match.Groups[1].Value);
				if (variable != null)
				{
					checkBinding(variable.GetAttribute("select"));
				}
			}
		}

		/// <summary>
		/// Checks an XPath expression (binding, select) for data sources.
		/// </summary>
		public void checkBinding(string expr)
		{
			if (expr == null)
			{
				return;
			}
			foreach (Match match in getDOMPattern.Matches(expr))
			{
				string name = match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value;
				// The list is created on the first match only, so SDSList stays null when nothing
				// matches.
				if (sdsList == null)
				{
					sdsList = new ArrayList();
				}
				// Duplicates are skipped, and names keep the order they were first seen.
				if (!sdsList.Contains(name))
				{
					sdsList.Add(name);
				}
			}
		}

		/// <summary>
		/// Finds the xsl:variable in scope of an element: a preceding sibling of the element or of one of its ancestors.
		/// </summary>
		private static XmlElement findVariable(XmlElement element, string name)
		{
			// Checks preceding siblings first, then those of each ancestor in turn. The nearest
			// declaration wins.
			for (XmlNode node = element; node != null; node = node.ParentNode)
			{
				for (XmlNode sibling = node.PreviousSibling; sibling != null; sibling = sibling.PreviousSibling)
				{
					XmlElement candidate = sibling as XmlElement;
					if (candidate != null && candidate.LocalName.Equals("variable")
						&& candidate.NamespaceURI.Equals(JetConstant.URI_XSL)
						&& candidate.GetAttribute("name").Equals(name))
					{
						return candidate;
					}
				}
			}
			return null;
		}
	}
}
