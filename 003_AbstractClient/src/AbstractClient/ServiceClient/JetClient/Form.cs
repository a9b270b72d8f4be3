namespace BravoRo.ServiceClient
{
	/// <summary>
	/// Form object.
	/// </summary>
	public class Form 
	{

		private bool error = false;

		private string message = null;

		private bool valid = false;

		private string xhtml = null;

		private string xml = null;

		/// <summary>
		/// Constructs a Form object.
		/// </summary>
		public Form()
		{
		}
	
		/// <summary>
		/// Is an error occurred. 
		/// </summary>
		public bool Error
		{
			get{ return error; }
			set{ error = value; }
		}

		/// <summary>
		/// Error message.
		/// </summary>
		public string Message
		{
			get{ return message; }
			set{ message = value; }
		}

		/// <summary>
		/// Is form XML valid.
		/// </summary>
		public bool Valid
		{
			get{ return valid; }
			set{ valid = value; }
		}

		/// <summary>
		/// XHTML content.
		/// </summary>
		public string Xhtml
		{
			get{ return xhtml; }
			set{ xhtml = value; }
		}

		/// <summary>
		/// XML content.
		/// </summary>
		public string Xml
		{
			get{ return xml; }
			set{ xml = value; }
		}
	}
}
