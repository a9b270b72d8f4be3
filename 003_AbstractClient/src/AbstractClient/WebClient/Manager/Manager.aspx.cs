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
	///		Summary description for Manager.
	/// </summary>
	public class Manager : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlInputText XSNURIInput;
		protected System.Web.UI.HtmlControls.HtmlInputHidden Action;
		protected System.Web.UI.HtmlControls.HtmlInputFile XSNFile;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Hidden field set by the page's form. Any value other than "Add" or "License",
			// including empty, falls to the remove branch, which does nothing without DelURI.
			string actionValue = Action.Value;
			if (actionValue.Equals("Add")) 
			{ // Add a XSN file.
				String xsnURI = XSNURIInput.Value;
				if (xsnURI != null) 
				{
					byte[] postedBytes = new byte[XSNFile.PostedFile.InputStream.Length];
					XSNFile.PostedFile.InputStream.Read(postedBytes,0, postedBytes.Length);

					JetProxyHelper.getInstance().register(xsnURI, postedBytes, "");
				}
				// Cleared after an add so the same URI isn't sent again with the next post.
				XSNURIInput.Value = "";
			}
			else if (actionValue.Equals("License")) 
			{
				// Read from the raw request because the key field is not a server control on this
				// page.
				JetProxyHelper.getInstance().license(Context.Request.Params["LicenseKeyInput"]);
			}
			else 
			{ // Remove document.
				String delURI = Context.Request.Params["DelURI"];
				if (delURI != null) 
				{
					JetProxyHelper.getInstance().remove(delURI);
				}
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
