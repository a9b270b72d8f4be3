using System.Xml;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Config element /ObtaLioService/CFVFileAdapter: a file adapter whose source path comes from a form node;
	/// a change of that node needs the server.
	/// </summary>
	public class FormConfigCFVFileAdapter
	{
		private string name;
		private string sourcePathTargetNodeName;

		public FormConfigCFVFileAdapter(XmlElement element)
		{
			// GetAttribute gives "" for a missing attribute, so neither property is ever null.
			name = element.GetAttribute("name");
			sourcePathTargetNodeName = element.GetAttribute("sourcePathTargetNodeName");
		}

		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Name of the node that holds the source path, e.g. "my:filePath".
		/// </summary>
		public string SourcePathTargetNodeName
		{
			get { return sourcePathTargetNodeName; }
		}
	}
}
