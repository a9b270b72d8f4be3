/*
 * Renders an admin page that lists every form template registered with the form service, each with
 * a Del link back to this page carrying the URI in DelURI. When a request has DelURI and the user
 * has ManageWeb permission on the context web, that template is removed before the list is
 * fetched. The list shown therefore already reflects the removal. The Text property is stored per
 * user but the rendering never reads it.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel; 
using System.Web;
using System.Web.UI; 
using System.Web.UI.WebControls; 
using Microsoft.SharePoint; 
using Microsoft.SharePoint.WebControls; 
using Microsoft.SharePoint.WebPartPages; 
using Microsoft.SharePoint.Utilities;
using BravoRo.EditPart.ServiceClient;

namespace BravoRo.EditPart
{
	[XmlRoot(Namespace="BravoRo.EditPart")]
	[DefaultProperty("Text")]
	[ToolboxData("<{0}:Manager runat=server></{0}:Manager>")]

	public class Manager: Microsoft.SharePoint.WebPartPages.WebPart
	{
		private string text = defaultText;
		private const string defaultText = "";

		[Browsable( true )]
		[Category("Miscellaneous")]
		[DefaultValue("")]
		[WebPartStorage(Storage.Personal)]
		[FriendlyName("Text")]
		[Description("Text Property")]
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		protected override void RenderWebPart( HtmlTextWriter output )
		{
			output.WriteLine( "<script language='JavaScript'>" );
			output.WriteLine( "document.title = 'ObtaLio EditPart Manager';" );
			output.WriteLine( "</script>" );
			
			// Without ManageWeb the parameter is ignored and the list renders unchanged.
			String DelURI = Context.Request.Params[ "DelURI" ];
			if( DelURI != null && SPControl.GetContextWeb( Context ).DoesUserHavePermissions( SPBasePermissions.ManageWeb ) )
			{
				JetProxyHelper.getInstance().remove( DelURI );
			}

			// A null list from the service is treated as empty, giving a count of 0 and no rows.
			String[] templateURIs = JetProxyHelper.getInstance().list();
			if( templateURIs == null )
			{
				templateURIs = new String[ 0 ];
			}
			
			output.WriteLine( "<br>" );
			output.WriteLine( "<table style='FONT-SIZE: 8pt' borderColor='#c0c0c0' cellSpacing='0' borderColorDark='#c0c0c0' cellPadding='1' width='100%' border='1'>" );
			
			output.WriteLine( "<tr style='HEIGHT: 20px'>" );
			output.WriteLine( "<td align='left' colspan='2'>Registered Form Template List</td>" );
			output.WriteLine( "</tr>" );
			
			output.WriteLine( "<tr style='HEIGHT: 20px'>" );
			output.WriteLine( "<td align='center' width='5%'>" );
			output.WriteLine( "" + templateURIs.Length );
			output.WriteLine( "</td>" );
			output.WriteLine( "<td align='center' width='94%' bgColor='#c0c0c0'>XSN URI</td>" );
			output.WriteLine( "</tr>" );

			foreach( String templateURI in templateURIs )
			{
				output.WriteLine( "<tr>" );
				output.WriteLine( "<td align='center' width='5%'><A href='ObtaLio EditPart Manager.aspx?DelURI=" );
				output.WriteLine( HttpUtility.HtmlAttributeEncode( HttpUtility.UrlEncode( templateURI ) ) );
				output.WriteLine( "'><font color='blue'>Del</A></A></FONT></td>" );
				output.WriteLine( "<td align='left' width='94%'>" );
				output.WriteLine( HttpUtility.HtmlEncode( templateURI ) );
				output.WriteLine( "</td>" );
				output.WriteLine( "</tr>" );
			}
			
			output.WriteLine( "</table>" );
		}
	}
}
