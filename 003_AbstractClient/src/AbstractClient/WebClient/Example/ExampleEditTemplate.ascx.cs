using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using BravoRo.ServiceClient;

namespace BravoRo.ServiceWebClient
{
	/// <summary>
	///		Summary description for ExampleEditTemplate.
	/// </summary>
	public class ExampleEditTemplate : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.Label xdoc;

		private void Page_Load(object sender, System.EventArgs e)
		{
			String xsnURI = Page.Request.Params["xdoc_param_xsn_uri"];
			// Empty user role. On error the label keeps its markup text and Message is not shown.
			Form form = JetProxyHelper.getInstance().buildFormByTemplate(xsnURI, "");
			
			if (!form.Error) 
			{
				xdoc.Text = form.Xhtml;
			}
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
