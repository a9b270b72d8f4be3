/*
 * Renders a web part on a SharePoint document library page that gives two ways to open the
 * separate edit page in a new window. The first is a client function, newFormWithEditPart, that
 * opens it to create a form from the library's document template in the current folder. The second
 * is a script hook that adds an edit entry to each file's drop-down menu. RenderWebPart writes the
 * function first, because outputNewFormFunction may fill EditPartPageUrl with a default, and only
 * then substitutes that URL into MenuScript. In the reverse order, the placeholder would be
 * replaced with an empty string whenever no URL is configured. Any exception is written into the
 * page as text in place of the menu.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel; 
using System.Web.UI; 
using System.Web.UI.WebControls; 
using Microsoft.SharePoint; 
using Microsoft.SharePoint.WebControls; 
using Microsoft.SharePoint.WebPartPages; 
using Microsoft.SharePoint.Utilities;
using BravoRo.EditPart;
using BravoRo.EditPart.ServiceClient;

namespace BravoRo.EditPart
{
	[XmlRoot(Namespace="BravoRo.EditPart")]
	[DefaultProperty("EditPart Page Url")]
	[ToolboxData("<{0}:WebPart1 runat=server></{0}:WebPart1>")]

	public class EditMenu: Microsoft.SharePoint.WebPartPages.WebPart
	{
		/// <summary>
		/// Backing value for the edit page address; empty means outputNewFormFunction derives one
		/// below the site collection root while rendering.
		/// </summary>
		private String editPartPageUrl = "";

		/// <summary>
		/// Stored with Storage.Personal, so each user can keep a different edit page address.
		/// </summary>
		[Browsable( true )]
		[Category("Miscellaneous")]
		[DefaultValue("")]
		[WebPartStorage(Storage.Personal)]
		[FriendlyName("EditPart Page Url")]
		[Description("EditPart Page Url Property")]
		public string EditPartPageUrl
		{
			get
			{
				return editPartPageUrl;
			}
			set
			{
				editPartPageUrl = value;
			}
		}

		protected override void RenderWebPart( HtmlTextWriter output )
		{
			try
			{
				outputNewFormFunction( output );
				// Replaces the placeholder token inside MenuScript with the page URL, which the
				// call above must already have filled in.
				output.Write( MenuScript.Replace( "$BravoRo.EditPart.PageUrl$", EditPartPageUrl ) );
			}
			catch( Exception e )
			{
				// Any failure, such as a lookup in outputNewFormFunction throwing, is shown as its
				// message instead of the menu.
				output.Write( "ObtaLio EditPart EditMenu Exception: <br>" );
				output.Write( e.Message + "<br>" );
			}
		}
		
		/// <summary>
		/// Works out, from the current request URL, the document library, its document template and
		/// the target folder, then writes a script function that opens the edit page with
		/// initAction=new and those two URLs.
		/// </summary>
		private void outputNewFormFunction( HtmlTextWriter output )
		{
			String url = Page.Request.Url.AbsoluteUri;
			url = SPEncode.UrlDecodeAsUrl( url );
			if( url.IndexOf( "?" ) > 0 )
			{
				url = url.Substring( 0, url.IndexOf( "?" ) );
			}
			
			// The site and web opened here are disposed at the end of this method.
			SPSite site = new SPSite( url );
			SPWeb web = site.OpenWeb();
			
			SPFolder folder = web.GetFolder( url );
			SPDocumentLibrary doclib = ( SPDocumentLibrary )web.Lists[ folder.ContainingDocumentLibrary ];
			SPFile doclibTempFile = web.GetFile( doclib.DocumentTemplateUrl );

			// formatServerRelativeUrl drops the leading slash before MakeFullUrl, e.g.
			// /sites/a/Docs/Forms/template.doc is passed as sites/a/Docs/Forms/template.doc.
			String templateUrl = site.MakeFullUrl( SPUtil.formatServerRelativeUrl( doclibTempFile.ServerRelativeUrl ) );
			// A RootFolder parameter in the request selects that folder as the target; without it
			// the library's root folder is used.
			String folderUrl = Page.Request.Params["RootFolder"];
			if( folderUrl == null )
			{
				folderUrl = site.MakeFullUrl( SPUtil.formatServerRelativeUrl( doclib.RootFolder.ServerRelativeUrl ) );
			}
			else
			{
				folderUrl = site.MakeFullUrl( SPUtil.formatServerRelativeUrl( folderUrl ) );
			}
			
			if( EditPartPageUrl.Length <= 0 )
			{
				// With no configured URL, the edit page is taken to be a fixed page in a BravoRo
				// folder directly under the site collection URL.
				EditPartPageUrl = site.MakeFullUrl( site.ServerRelativeUrl ) + "/BravoRo/ObtaLio EditPart.aspx";
			}
			
			output.Write( "<script>" );
			output.Write( "function newFormWithEditPart(){" );
			output.Write( "var templateUrl = '" + templateUrl + "';" );
			output.Write( "var folderUrl = '" + SPEncode.ScriptEncode( folderUrl ) + "';" );
			// Both URLs become script variables, and the browser appends them as
			// ?initAction=new&templateUrl=...&folderUrl=..., which are the parameters EditPane's
			// new action reads.
			output.Write( "var url = '" + EditPartPageUrl + "?initAction=new&templateUrl=' + templateUrl + '&folderUrl=' + folderUrl;" );
			output.Write( "window.open( url , '' , '' );" );
			output.Write( "}" );
			output.Write( "</script>" );
			web.Dispose();
			site.Dispose();
		}
		
		private String MenuScript = @"
			<script language='JavaScript'>
			function Custom_AddDocLibMenuItems(m, ctx){
				var strDisplayText = 'Edit with ObtaLio EditPart';
				var strAction; 
				var strImagePath = '';

				if( itemTable.FSObjType == 1 ){
					return false;
				}

				var URL;
				var index = itemTable.innerHTML.indexOf('href=');
				if (index > 0) {
					var str = itemTable.innerHTML.substr(index + 6);
					index = str.indexOf('>');
					if (index > 0) {
						URL = str.substr(0, index - 1);
					}
				}
				if (URL != '') {
					strAction = 'window.open( \'$BravoRo.EditPart.PageUrl$?initAction=edit&initFileURL=' + URL + '\',\'\',\'\')';

					CAMOpt(m, strDisplayText, strAction, strImagePath);
					CAMSep(m);
				}

				return false;
			}
			</script>
			<table width=100% cellpadding=0 cellspacing=0 border=0 > 
				<tr><td colspan='2' class='ms-partline'>
					<IMG SRC='/_layouts/images/blank.gif' width=1 height=1 alt=''></td> 
				</tr> 
				<tr><td class='ms-addnew' style='padding-bottom: 3px'> 
					<img src='/_layouts/images/rect.gif' alt=''>
					&nbsp;
					<a class='ms-addnew' ID='idNewFormWithEditPart' 
						href='javascript:newFormWithEditPart()'>Add New Form with ObtaLio EditPart</a> 
					</td> 
				</tr> 
				<tr><td>
					<IMG SRC='/_layouts/images/blank.gif' width=1 height=5 alt=''></td>
				</tr>
			</table>
			";
	}
}
