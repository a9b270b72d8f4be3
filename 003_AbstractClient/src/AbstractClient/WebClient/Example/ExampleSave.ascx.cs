using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using BravoRo.ServiceClient;

namespace BravoRo.ServiceWebClient
{
	/// <summary>
	///		Summary description for ExampleSave.
	/// </summary>
	public class ExampleSave : System.Web.UI.UserControl
	{
		protected System.Web.UI.HtmlControls.HtmlTextArea xmlArea;
		protected System.Web.UI.HtmlControls.HtmlInputHidden xsnURIHidden;
		protected System.Web.UI.WebControls.Label MessageLabel;
		protected System.Web.UI.WebControls.PlaceHolder XMLPlaceHolder;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Reload uses the posted fields, including the textarea XML written by
			// ExampleXMLControl, so editing that text changes what is validated.
			Form form = JetProxyHelper.getInstance().reloadForm(Page.Request, "");
			
			// On error no message is set, but the XML control is still added.
			if (!form.Error) 
			{
				// The form is valid.
				if (form.Valid) 
				{
					MessageLabel.Text = "The current document is valid.";
				} 
				else 
				{
					MessageLabel.Text = "The current document contains invalid data.";
				}
			}

			// The cast requires the loaded control to inherit ExampleXMLControl.
			ExampleXMLControl xmlControl = (ExampleXMLControl)Page.LoadControl("ExampleXMLControl.ascx");
			xmlControl.writeFormXML(form);

			XMLPlaceHolder.Controls.Add(xmlControl);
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
