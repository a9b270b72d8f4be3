/*
 * Lets a user upload or remove one XSN file, always under the fixed URI "onlyone.xsn", through the
 * shared JetProxyHelper instance. It then refreshes a status label from the service's list of
 * registered files.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using BravoRo.ServiceClient;

namespace BravoRo.ServiceWebClient
{
	/// <summary>
	///		Summary description for ExampleRegister.
	/// </summary>
	public class ExampleRegister : System.Web.UI.UserControl
	{
		protected System.Web.UI.HtmlControls.HtmlInputHidden id;
		protected System.Web.UI.HtmlControls.HtmlInputFile xsnfile;
		protected System.Web.UI.WebControls.Label RegisterLabel;
		protected System.Web.UI.HtmlControls.HtmlInputButton UploadButton;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// A missing "action", or any value other than "upload" or "remove", changes nothing
			// and only refreshes the status.
			String action = Request.Params["action"];
			if (action != null) 
			{
				if (action.Equals("upload")) 
				{
					// The buffer is sized to the whole posted stream, and each upload is
					// registered under the same URI with an empty web context.
					byte[] postedBytes = new byte[xsnfile.PostedFile.InputStream.Length];
					xsnfile.PostedFile.InputStream.Read(postedBytes,0, postedBytes.Length);
					JetProxyHelper.getInstance().register("onlyone.xsn", postedBytes, "");
				} 
				else if (action.Equals("remove")) 
				{
					JetProxyHelper.getInstance().remove("onlyone.xsn");
				}
			}
			// This runs after either action, so the label shows the state just changed.
			checkRegisteredXSN();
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

		private void checkRegisteredXSN() 
		{
			String[] uriList = JetProxyHelper.getInstance().list();
			// A null list is treated as empty so the Length check below cannot throw.
			if (uriList == null) 
			{
				uriList = new string[]{};
			}
			if (uriList.Length <= 0) 
			{
				RegisterLabel.Text = "Currently no registered XSN files.";
				return;
			}
			// This shows for any non-empty list, and the link always opens onlyone.xsn in the
			// example_edit view.
			string message = "Successfully registered, please use the XML template in the XSN file to open a new document: ";
			message += "<a href='Index.aspx?content=example_edit&xdoc_param_xsn_uri=onlyone.xsn' style='color:blue;'>New Doc</a>.";
			RegisterLabel.Text = message;
		}
	}
}
