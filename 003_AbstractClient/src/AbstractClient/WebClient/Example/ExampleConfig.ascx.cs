using System;
using BravoRo.ServiceClient;

namespace BravoRo.ServiceWebClient
{
	/// <summary>
	///		Summary description for ExampleConfig.
	/// </summary>
	public class ExampleConfig : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.Label ServerActionLabel;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Reads the shared helper, so it shows any ServiceAction change made elsewhere in the
			// application rather than a per-page value.
			ServerActionLabel.Text = JetProxyHelper.getInstance().ServiceAction;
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
