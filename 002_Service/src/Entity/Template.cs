/*
 * Plain holder for one template XML document, its name, the CABFile it belongs to and the
 * NamespaceResolver used with it. It has no logic, and the empty constructor leaves all four
 * values null until a caller assigns them.
 */
using BravoRo.Service.Util;
using System.Xml;

namespace BravoRo.Service.Entity
{
	/// <summary>
	/// Summary description for Template.
	/// </summary>
	public class Template
	{
		private string xmlName;
		private XmlDocument doc;
		private CABFile cabFile;
		private NamespaceResolver nsResolver;

		public NamespaceResolver NsResolver
		{
			get
			{
				return this.nsResolver;
			}
			set
			{
				this.nsResolver = value;
			}
		}

		public CABFile CabFile
		{
			get
			{
				return this.cabFile;
			}
			set
			{
				this.cabFile = value;
			}
		}

		public XmlDocument Doc
		{
			get
			{
				return this.doc;
			}
			set
			{
				this.doc = value;
			}
		}

		public string XmlName
		{
			get
			{
				return this.xmlName;
			}
			set
			{
				this.xmlName = value;
			}
		}

		public Template()
		{
		}
	}
}
