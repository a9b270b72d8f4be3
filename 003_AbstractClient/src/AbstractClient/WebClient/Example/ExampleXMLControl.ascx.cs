using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using BravoRo.ServiceClient;

namespace BravoRo.ServiceWebClient
{
	/// <summary>
	///		Summary description for ExampleXMLControl.
	/// </summary>
	public class ExampleXMLControl : System.Web.UI.UserControl
	{

		/// <summary>
		/// Markup builds up across writeFormXML calls and is written only in Render. writeFormXML
		/// must therefore run before rendering, and calling it twice writes the fields twice.
		/// </summary>
		private StringBuilder buffer = new StringBuilder();

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		public void writeFormXML(Form form) 
		{
			buffer.Append("<input type='hidden' name='xdoc_param_xsn_uri' value='");
			// Encoding keeps quotes and angle brackets in the URI or XML from ending the attribute
			// or textarea early.
			buffer.Append(HttpUtility.HtmlAttributeEncode(Page.Request.Params["xdoc_param_xsn_uri"]));
			buffer.Append("'></input> ");
			buffer.Append("<textarea name='xdoc_param_xml' rows='20' cols='50'>");
			buffer.Append(HttpUtility.HtmlEncode(form.Xml));
			buffer.Append("</textarea>");
		}

		/// <summary>
		/// Replaces default rendering, so any markup in the .ascx itself is not output.
		/// </summary>
		override protected void Render(HtmlTextWriter output) 
		{		
			output.Write(buffer.ToString());
		}


		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
