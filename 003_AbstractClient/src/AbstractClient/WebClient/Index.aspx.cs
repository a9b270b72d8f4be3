/*
 * Routes each request by its "content" parameter to one of eleven user controls, loaded into
 * ContentPlaceHolder. A missing or unrecognised value shows ServiceOverview.ascx.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using BravoRo.ServiceClient;

namespace BravoRo.ServiceWebClient
{
	/// <summary>
	///		Summary description for Index.
	/// </summary>
	public class Index : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.PlaceHolder ContentPlaceHolder;

		private void Page_Load(object sender, System.EventArgs e)
		{
			String content = Request.Params["content"];
			// Defaulting null here keeps the Equals calls below from throwing on a request with no
			// "content".
			if (content == null) 
			{
				content = "service_overview";
			}
			Control control = null;
			// Equals is an ordinal, case-sensitive match, so "Example_Edit" is not recognised and
			// falls to the final else.
			if (content.Equals("service_overview")) 
			{
				control = Page.LoadControl("ServiceOverview.ascx");
			} 
			else if (content.Equals("service_features")) 
			{
				control = Page.LoadControl("ServiceFeatures.ascx");
			} 
			else if (content.Equals("service_coreapi")) 
			{
				control = Page.LoadControl("ServiceCoreAPI.ascx");
			} 
			else if (content.Equals("service_clientapi")) 
			{
				control = Page.LoadControl("ServiceClientAPI.ascx");
			} 
			else if (content.Equals("service_files")) 
			{
				control = Page.LoadControl("ServiceFiles.ascx");
			} 
			else if (content.Equals("service_sys")) 
			{
				control = Page.LoadControl("ServiceSys.ascx");
			} 
			else if (content.Equals("example_config")) 
			{
				control = Page.LoadControl("ExampleConfig.ascx");
			} 
			else if (content.Equals("example_register")) 
			{
				control = Page.LoadControl("ExampleRegister.ascx");
			} 
			else if (content.Equals("example_edit")) 
			{
				control = Page.LoadControl("ExampleEdit.ascx");
			} 
			else if (content.Equals("example_save")) 
			{
				control = Page.LoadControl("ExampleSave.ascx");
			} 
			else if (content.Equals("contact")) 
			{
				control = Page.LoadControl("Contact.ascx");
			} 
			else 
			{
				// For example, content=foo matches none of the keys and loads
				// ServiceOverview.ascx, the same as a missing parameter.
				control = Page.LoadControl("ServiceOverview.ascx");
			}
			// The control is added during Load, so its own Load handler runs after this. The
			// example controls then read parameters such as xdoc_param_xsn_uri from this same
			// request.
			ContentPlaceHolder.Controls.Add(control);
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent must run before base.OnInit so that Page_Load is attached before the
		/// page lifecycle reaches Load.
		/// </summary>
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
