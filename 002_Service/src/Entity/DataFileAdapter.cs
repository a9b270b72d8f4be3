using System;
using System.Xml;
namespace BravoRo.Service.Entity{
	/// <summary>
	/// Holds a file-backed data source: its URL, the loaded XML document and two permission flags,
	/// QueryAllowed and SubmitAllowed, which both start as false.
	/// </summary>
	public class DataFileAdapter:DataWebAdapter, System.ICloneable
	{
		/// <summary> Gets or sets the url.
		/// </summary>
		public string FileUrl
		{
			get
			{
				return fileUrl;
			}
			
			set
			{
				this.fileUrl = value;
			}
			
		}
		
		/// <summary> Gets or sets the document object.
		/// The XML Document  
		/// </summary>
		public XmlDocument Doc
		{
			get
			{
				return doc;
			}
			
			set
			{
				this.doc = value;
			}
			
		}
		public bool QueryAllowed
		{
			get
			{
				return queryAllowed;
			}
			set
			{
				this.queryAllowed = value;
			}
			
		}
		public bool SubmitAllowed
		{
			get
			{
				return submitAllowed;
			}
			
			set
			{
				this.submitAllowed = value;
			}
			
		}
		
		private string fileUrl;
		
		//The XML Document  
		private XmlDocument doc;
		
		private bool queryAllowed = false;
		
		private bool submitAllowed = false;
		
		/// <summary> Creates a shallow copy using Object.MemberwiseClone. For implementing ICloneable
		/// </summary>
		public System.Object Clone()
		{
			// The copy shares the same XmlDocument as the original. It also keeps the original's
			// Id, because MemberwiseClone does not run the DataWebAdapter constructor.
			return MemberwiseClone();
		}
	}
}
