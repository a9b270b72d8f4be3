using BravoRo.Service.Util;

namespace BravoRo.Service.Entity
{
	/// <summary>
	/// An XSLT built by QueryXsltBuilder that evaluates Expression for each node selected by Context
	/// and returns &lt;result&gt;&lt;field JetId=".." AttributeName=".."&gt;value&lt;/field&gt;&lt;/result&gt;
	/// </summary>
	public class QueryXslt
	{
		private string context;
		private string expression;
		private string xml;
		private bool isAttribute;
		private XCTransform transform;

		public string Context
		{
			get
			{
				return context;
			}
			set
			{
				context = value;
			}
		}

		public string Expression
		{
			get
			{
				return expression;
			}
			set
			{
				expression = value;
			}
		}

		/// <summary>the XSLT document as text</summary>
		public string Xml
		{
			get
			{
				return xml;
			}
			set
			{
				xml = value;
			}
		}

		/// <summary>true when Context selects attributes</summary>
		public bool IsAttribute
		{
			get
			{
				return isAttribute;
			}
			set
			{
				isAttribute = value;
			}
		}

		public XCTransform Transform
		{
			get
			{
				return transform;
			}
			set
			{
				transform = value;
			}
		}
	}
}
