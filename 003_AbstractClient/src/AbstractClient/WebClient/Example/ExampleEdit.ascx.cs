using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using BravoRo.ServiceClient;

namespace BravoRo.ServiceWebClient
{
	/// <summary>
	///		Summary description for ServiceEdit.
	/// </summary>
	public class ServiceEdit : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.PlaceHolder EditPlaceHolder;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// This parameter name must match the hidden field ExampleXMLControl writes and the
			// link ExampleRegister builds.
			String xsnURI = Request.Params["xdoc_param_xsn_uri"];

			System.Web.UI.Control control = null;
			// No file registered.
			if (!JetProxyHelper.getInstance().containsXSN(xsnURI)) 
			{
				control = Page.LoadControl("ExampleNoXSN.ascx");
			} 
			else 
			{
				// The xml file is not exists, creates with default template.
				String xmlData = Request.Params["xdoc_param_xml"];
				// Only a missing parameter chooses the template. An empty posted value still takes
				// the XML path.
				if (xmlData == null) 
				{
					control = Page.LoadControl("ExampleEditTemplate.ascx");
				} 
				else 
				{
					// Creates by xml data.
					control = Page.LoadControl("ExampleEditXML.ascx");
				}
			}
			// Added during Load, so the chosen control catches up and its own Page_Load still
			// runs.
			EditPlaceHolder.Controls.Add(control);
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
