/*
 * Pairs an XML node with two identifiers, a jet id and a control id, as a plain record whose
 * properties read and write fields directly.
 */
using System.Xml;

namespace BravoRo.Service.Entity
{
	public class SelectTextNode
	{
		private XmlNode xmlNode;
		private string jetId;
		private string controlId;
		
		public string JetId
		{
			get
			{
				return jetId;
			}
			set
			{
				jetId = value;
			}
		}
		
		public XmlNode XmlNode
		{
			get
			{
				return xmlNode;
			}
			set
			{
				xmlNode = value;
			}
		}
		
		public string ControlId
		{
			get
			{
				return controlId;
			}
			set
			{
				controlId = value;
			}
		}

	}
}
