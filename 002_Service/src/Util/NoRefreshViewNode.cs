using System.Xml;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Config element /ObtaLioService/NoRefreshViewNode: a change of this node does not re-send the view HTML.
	/// </summary>
	public class NoRefreshViewNode
	{
		private string nodeName;
		private string parentNodeName;

		/// <summary>
		/// The node name is the element text, the optional parent node name the attribute parentNodeName,
		/// e.g. &lt;NoRefreshViewNode parentNodeName="my:group1"&gt;my:field1&lt;/NoRefreshViewNode&gt;.
		/// </summary>
		public void parseElement(XmlElement element)
		{
			nodeName = element.InnerText.Trim();
			// GetAttribute returns an empty string when the attribute is missing, so
			// ParentNodeName is never null after parsing.
			parentNodeName = element.GetAttribute("parentNodeName").Trim();
		}

		public string NodeName
		{
			get { return nodeName; }
		}

		/// <summary>
		/// Empty when any parent matches.
		/// </summary>
		public string ParentNodeName
		{
			get { return parentNodeName; }
		}
	}
}
