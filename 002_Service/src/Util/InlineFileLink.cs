using System;
namespace BravoRo.Service.Util
{
	/// <summary> Hold the information of an inline Clip File/Embedded File.</summary>
	public class InlineFileLink
	{
		/// <summary>Return the unique id of the file element found in form. </summary>
		public System.String Id
		{
			get
			{
				return id;
			}
			
			set
			{
				this.id = value;
			}
			
		}

		/// <summary>
		/// All fields start as empty strings, so each property reads "" rather than null until it
		/// is set.
		/// </summary>
		private System.String id = "";
		
		/// <summary>Return the name of the file element found in form.</summary>
		public System.String Name
		{
			get
			{
				return name;
			}
			
			set
			{
				this.name = value;
			}
			
		}
		
		private System.String name = "";
		
		/// <summary>Return the size of the file element found in form.</summary>
		public System.String Size
		{
			get
			{
				return size;
			}
			
			set
			{
				this.size = value;
			}
			
		}
		
		/// <summary>
		/// The size is kept as text, exactly as found in the form.
		/// </summary>
		private System.String size = "";

		/// <summary>Return the link to export file for this file's content.</summary>
		public System.String Link
		{
			get
			{
				return link;
			}
			
			set
			{
				this.link = value;
			}
			
		}
		
		private System.String link = "";
	}
	
}
