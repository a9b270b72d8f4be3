/*
 * Serves the edit page as a web part that builds its whole HTML into outputBuffer during OnLoad;
 * RenderWebPart later writes that buffer out unchanged. The action comes from the posted 'action'
 * field or, failing that, the 'initAction' from EditMenu's links. The new and edit actions render
 * a form from a template or from an existing XML file. The create and save actions write the
 * posted form XML into the library, and any other value asks the form service to update the form.
 * Before a form is built, checkXSNRegisterByXMLFile makes sure the template is registered with the
 * service and re-registers it when its last-modified time differs. Each write first requires a
 * valid SharePoint form digest.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel; 
using System.Text;
using System.Configuration;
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
	[XmlRoot(Namespace="EditPanel")]
	[DefaultProperty("Text")]
	[ToolboxData("<{0}:WebPart1 runat=server></{0}:WebPart1>")]

	public class EditPane: Microsoft.SharePoint.WebPartPages.WebPart
	{
		/// <summary>
		/// Filled in OnLoad and only read in RenderWebPart; a new web part instance is created for
		/// each request, so the buffer starts empty.
		/// </summary>
		private StringBuilder outputBuffer = new StringBuilder();

		protected override void RenderWebPart( HtmlTextWriter output )
		{
			output.Write( outputBuffer.ToString() );
		}
		
		protected override void OnLoad( EventArgs e )
		{
			doAction( outputBuffer );
		
			base.OnLoad( e );
		}
		
		/// <summary>
		/// Every branch appends to buffer; exceptions from any step are caught here and their
		/// message and stack trace are appended, so the page still renders.
		/// </summary>
		private void doAction(StringBuilder buffer)
		{
			try
			{
				buffer.Append( "<TABLE BORDER=0><TR><TD style='height:10px;'></TD></TR></TABLE>" );
			
				String action = getAction();
				// A request with neither action nor initAction gets only the version banner.
				if( action != null )
				{
					if( action.Equals( "new" ) )
					{
						newXMLForm( buffer );
					}
					else if( action.Equals( "edit" ) )
					{
						editXMLForm( buffer );
					}
					else if( action.Equals( "create" ) )
					{
						createXMLForm( buffer );
					}
					else if( action.Equals( "save" ) )
					{
						saveXMLForm( buffer );
					}
					else
					{
						// Any other action falls through here, including updateXMLForm, which
						// JetProxyHelper's ServiceAction puts into the form's post URL.
						updateXMLForm( buffer );
					}
					
					// Pushes the title set by the branch above to the browser window; ScriptEncode
					// keeps a quote in the URL from ending the script string.
					buffer.Append( "<script language='JavaScript'>" );
					buffer.Append( "document.title = '" + SPEncode.ScriptEncode( Title ) + "';" );
					buffer.Append( "</script>" );
				}
				else
				{
					buffer.Append( "ObtaLio EditPart 1.2 Build 2005.10.02 EditPane Web Part.<br>" );
				}
			}
			catch( Exception e )
			{
				buffer.Append( e.Message + "<br>");
				buffer.Append( e.StackTrace );
			}
		}

		/// <summary>
		/// Builds an empty form from the templateUrl passed by EditMenu's newFormWithEditPart;
		/// without that parameter, only the spacer table is output.
		/// </summary>
		private void newXMLForm( StringBuilder buffer )
		{
			String templateUrl = Page.Request.Params[ "templateUrl" ];
			if( templateUrl != null )
			{
				XMLFile xmlFile = new XMLFile();
				xmlFile.templateUrl = templateUrl;
				checkXSNRegisterByXMLFile( xmlFile );

				if( xmlFile.registered )
				{
					Form form = JetProxyHelper.getInstance().buildFormByTemplate( templateUrl, "" );
					renderXMLForm( form, buffer );
					// Adds the file-name box and action=create, so the next submit is handled by
					// createXMLForm.
					renderCreate( buffer );
					Title = getNewTitle();
				}
				else
				{
					buffer.Append( xmlFile.templateUrl + "<br>" );
					buffer.Append( "The form template is unregistered.<br>" );
				}
			}
		}
		
		private void editXMLForm( StringBuilder buffer )
		{
			String fileUrl = getFileUrl();
			// Returns null when the file has no template reference, in which case the form cannot
			// be shown.
			XMLFile xmlFile = checkXSNRegister( fileUrl );
			if( xmlFile != null )
			{
				if( xmlFile.registered )
				{
					Form form = JetProxyHelper.getInstance().buildFormByXML( xmlFile.templateUrl, xmlFile.xml, "" );
					renderXMLForm( form, buffer );
					// Carries fileUrl and action=save into the post, so the next submit goes to
					// saveXMLForm.
					renderSave( fileUrl, buffer );
					Title = getNewTitle();
				}
				else
				{
					buffer.Append( xmlFile.templateUrl + "<br>" );
					buffer.Append( "The form template is unregistered.<br>" );
				}
			}
			else
			{
				buffer.Append( "Cannot open the form.<br>" );
			}
		}
		
		/// <summary>
		/// The service rebuilds the form from all request parameters, and the XML is added to the
		/// folder as fileName + '.xml'. For example, a folder with web-relative Url Docs and the
		/// name Report1 gives Docs/Report1.xml.
		/// </summary>
		private void createXMLForm( StringBuilder buffer )
		{
			Form form = JetProxyHelper.getInstance().reloadForm( Page.Request, "" );
			String fileName = Page.Request.Params[ "fileName" ];
			String folderUrl = Page.Request.Params[ "folderUrl" ];
			SPFolder spFolder = SPUtil.loadSPFolder( folderUrl );
			String fileUrl = spFolder.Url + "/" + fileName + ".xml";
			try
			{
				validateFormDigest();
				// AllowUnsafeUpdates is switched on only after the digest check has passed.
				spFolder.ParentWeb.AllowUnsafeUpdates = true;
				spFolder.Files.Add( fileUrl, System.Text.Encoding.UTF8.GetBytes( form.xml ) );
				fileUrl = spFolder.ParentWeb.Site.MakeFullUrl( fileUrl );
				
				// Save and Close sets closeTag, so the window refreshes its opener and closes
				// instead of showing the form again.
				if( isClose() )
				{
					renderClose( buffer );
				}
				else
				{
					renderXMLForm( form, buffer );
					// After creation the form switches to save mode, so later submits overwrite
					// this file rather than adding another.
					renderSave( fileUrl, buffer );
					
					Title = "ObtaLio EditPart - " + fileUrl;
				}
			}
			catch( Exception e )
			{
				// On any failure, including a bad digest or a failed add, the posted form is shown
				// again in create mode with the error message as the title, keeping the user's
				// input.
				renderXMLForm( form, buffer );
				renderCreate( buffer );
				
				Title = "ObtaLio EditPart - " + e.Message;
			}
		}
		
		private void saveXMLForm( StringBuilder buffer )
		{
			String fileUrl = getFileUrl();
			// The template check runs before anything is written, so an unregistered template
			// leaves the file untouched.
			XMLFile xmlFile = checkXSNRegister( fileUrl );
			if( xmlFile != null )
			{
				if( xmlFile.registered )
				{
					Form form = JetProxyHelper.getInstance().reloadForm( Page.Request, "" );
					// xmlFile.fileUrl is the same fileUrl read from the request, set by
					// checkXSNRegister.
					SPFile spFile = SPUtil.loadSPFile( xmlFile.fileUrl );
					validateFormDigest();
					spFile.ParentFolder.ParentWeb.AllowUnsafeUpdates = true;
					spFile.SaveBinary( System.Text.Encoding.UTF8.GetBytes( form.xml ) );					
					
					if( isClose() )
					{
						renderClose( buffer );
					}
					else
					{
						renderXMLForm( form, buffer );
						renderSave( fileUrl, buffer );
						Title = getNewTitle();
					}
				}
				else
				{
					buffer.Append( xmlFile.templateUrl + "<br>" );
					buffer.Append( "The form template is unregistered.<br>" );
				}
			}
			else
			{
				buffer.Append( "Cannot open the form.<br>" );
			}
		}
		
		// A form is written only from a post of the page's own form: SharePoint's form digest.
		private static void validateFormDigest()
		{
			if( !SPUtility.ValidateFormDigest() )
			{
				throw new System.Security.SecurityException( "The form digest is not valid." );
			}
		}
		
		private void renderCreate( StringBuilder buffer )
		{
			buffer.Append( "&nbsp;&nbsp;" );
			buffer.Append( "<input type='text' name='fileName' value='' size='40'>" );
			buffer.Append( "<input type='hidden' name='action' value='create'>" );
			buffer.Append( ".xml" );
			buffer.Append( "&nbsp;&nbsp;" );
			renderButton( buffer );
		}
		
		/// <summary>
		/// HtmlEncode keeps quotes in the URL from ending the value attribute.
		/// </summary>
		private void renderSave( String fileUrl, StringBuilder buffer )
		{
			buffer.Append( "<input type='hidden' name='fileUrl' value=\"" + SPEncode.HtmlEncode( fileUrl ) + "\">" );
			buffer.Append( "<input type='hidden' name='action' value='save'>" );
			renderButton( buffer );
		}
		
		/// <summary>
		/// Both Save buttons submit the web part page's form. Save and Close first sets the hidden
		/// closeTag to true, which isClose reads on the server.
		/// </summary>
		private void renderButton( StringBuilder buffer )
		{
			buffer.Append( "&nbsp;&nbsp;" );
			buffer.Append( "<input type='button' value='Save' onclick='javascript:document.forms[ MSOWebPartPageFormName ].submit();'></input>" );
			buffer.Append( "&nbsp;&nbsp;&nbsp;&nbsp;" );
			buffer.Append( "<input type='hidden' id='closeTag' name='closeTag' value='false'>" );
			buffer.Append( "<input type='button' value='Save and Close' onclick='javascript:document.getElementById( \"closeTag\" ).value = true; document.forms[ MSOWebPartPageFormName ].submit();'></input>" );
			
			String validateImmediately = System.Configuration.ConfigurationSettings.AppSettings[ "BravoRo.EditPart.ValidateImmediately" ];
			// The Validate Doc button appears only when the ValidateImmediately setting exists and
			// is not 'true' in any casing; if the setting is absent, there is no button.
			if( validateImmediately != null && !validateImmediately.ToLower().Equals( "true" ) )
			{
				buffer.Append( "&nbsp;&nbsp;&nbsp;&nbsp;" );
				buffer.Append( "<input type='button' value='Validate Doc' onclick='javascript:ObtaLio_Refresh();'></input>" );
			}
			
			renderSetting( buffer );
		}
		
		/// <summary>
		/// Turns two appSettings into client flags. ValidateImmediately defaults to true when
		/// absent or empty and BrowserQuick defaults to false. Any value other than 'true' (e.g.
		/// 'TRUE' gives true, 'no' gives false) sets the flag false.
		/// </summary>
		private void renderSetting( StringBuilder buffer )
		{
			buffer.Append( "<script language='JavaScript'>" );

			String validateImmediately = System.Configuration.ConfigurationSettings.AppSettings[ "BravoRo.EditPart.ValidateImmediately" ];
			if( validateImmediately == null || validateImmediately.Length <= 0 )
			{
				buffer.Append( "ObtaLio_ValueChangePostBack = true;" );
			}
			else
			{
				if( validateImmediately.ToLower().Equals( "true" ) )
				{
					buffer.Append( "ObtaLio_ValueChangePostBack = true;" );
				}
				else
				{
					buffer.Append( "ObtaLio_ValueChangePostBack = false;" );
				}
			}
			
			String openInBrowserQuick = System.Configuration.ConfigurationSettings.AppSettings[ "BravoRo.EditPart.BrowserQuick" ];
			if( openInBrowserQuick == null || openInBrowserQuick.Length <= 0 )
			{
				buffer.Append( "ObtaLio_BrowserQuick = false;" );
			}
			else
			{
				if( openInBrowserQuick.ToLower().Equals( "true" ) )
				{
					buffer.Append( "ObtaLio_BrowserQuick = true;" );
				}
				else
				{
					buffer.Append( "ObtaLio_BrowserQuick = false;" );
				}
			}
			
			buffer.Append( "</script>" );
		}

		private void renderClose( StringBuilder buffer )
		{
			buffer.Append( "<script language='JavaScript'>" );
			// The try keeps a missing or closed opener from stopping this.close().
			buffer.Append( "try{ this.opener.document.forms[ this.opener.MSOWebPartPageFormName ].submit(); }catch(e){}" );
			buffer.Append( "this.close();" );
			buffer.Append( "</script>" );
		}
		
		/// <summary>
		/// Loads the calendar and form scripts from the web part's class resource path (the _WPR_
		/// token), writes the service's XHTML, then points the script context at that path and runs
		/// the init function on window load.
		/// </summary>
		private void renderXMLForm( Form form, StringBuilder buffer )
		{
			String webPartResource = ReplaceTokens( "_WPR_" );
			buffer.Append( "<link rel='stylesheet' type='text/css' media='all' href='" + webPartResource + "/css/calendar-win2k-cold-1.css' title='win2k-cold-1'></link>" );
			buffer.Append( "<script type='text/javascript' src='" + webPartResource + "/js/calendar.js'></script>" );
			buffer.Append( "<script type='text/javascript' src='" + webPartResource + "/js/calendar-en.js'></script>" );
			buffer.Append( "<script type='text/javascript' src='" + webPartResource + "/js/calendar-setup.js'></script>" );
			buffer.Append( "<script src='" + webPartResource + "/js/obtalio.js'></script>" );
			buffer.Append( form.xhtml );
			buffer.Append( "<script language='JavaScript'>" );
			buffer.Append( "ObtaLio_WebContext = '" + webPartResource + "/';" );
			buffer.Append( "window.onload = ObtaLio_Init;" );
			buffer.Append( "</script>" );
		}
		
		private void updateXMLForm( StringBuilder buffer )
		{
			Form form = JetProxyHelper.getInstance().updateForm( Page.Request, "" );
			// Only the service's XHTML is written, without scripts or buttons.
			buffer.Append( form.xhtml );
		}
		
		/// <summary>
		/// Returns null when the file has no content or no href is found; exceptions reach
		/// doAction's handler.
		/// </summary>
		private XMLFile checkXSNRegister( String fileUrl )
		{
			try
			{
				XMLFile xmlFile = new XMLFile();
				xmlFile.fileUrl = fileUrl;
				String xml = SPUtil.loadFileXML( fileUrl );
				if( xml != null )
				{
					xmlFile.xml = xml;
					// The first href attribute in the file's XML is taken as the template URL.
					String templateUrl = parseXSNHref( xml );
					if( templateUrl != null )
					{
						xmlFile.templateUrl = templateUrl;
						checkXSNRegisterByXMLFile( xmlFile );
						return xmlFile;
					}
				}
			}
			catch( Exception e )
			{
				throw e;
			}
			return null;
		}
		
		/// <summary>
		/// The service keeps each template's TimeLastModified as a string. No stored time, or a
		/// stored time that differs, triggers license() and a fresh registration with the current
		/// bytes, and the result of that sets registered. A matching time marks the template
		/// registered without reading its content.
		/// </summary>
		private void checkXSNRegisterByXMLFile( XMLFile xmlFile )
		{
			String webContext = ReplaceTokens( "_WPR_" );
			SPFile spFile = SPUtil.loadSPFile( xmlFile.templateUrl );
			JetProxyHelper proxyHelper = JetProxyHelper.getInstance();
			String lastModifiedTime = proxyHelper.getLastModifiedTime( xmlFile.templateUrl );
			if( lastModifiedTime == null || lastModifiedTime.Length == 0 )
			{
				license();
				byte[] spFileContent = SPUtil.loadSPFileContent( spFile );
				xmlFile.registered = proxyHelper.registerWithLastModifiedTime( xmlFile.templateUrl, spFileContent, webContext, spFile.TimeLastModified + "" );
				return;
			}
			else
			{
				// The times are compared as DateTime.ToString output, so they match only if the
				// same string format is produced at registration and at check time.
				String templateLastModifiedTime = spFile.TimeLastModified + "";
				if( !templateLastModifiedTime.Equals( lastModifiedTime ) )
				{
					license();
					byte[] spFileContent = SPUtil.loadSPFileContent( spFile );
					xmlFile.registered = proxyHelper.registerWithLastModifiedTime( xmlFile.templateUrl, spFileContent, webContext, spFile.TimeLastModified + "" );
					return;
				}
			}
			xmlFile.registered = true;
		}
		
		private void license()
		{
			// The license key is sent to the service only when the setting is present and
			// non-empty.
			String licensekey = System.Configuration.ConfigurationSettings.AppSettings[ "BravoRo.Service.LicenseKey" ];
			if( licensekey != null && licensekey.Length > 0 )
			{
				JetProxyHelper.getInstance().license( licensekey );
			}
		}
		
		private String parseXSNHref( String xml )
		{
			int startIndex = xml.IndexOf( "href=\"" ) + 6;
			if( startIndex > 5 )
			{
				int endIndex = xml.IndexOf( "\"", startIndex );
				String href = xml.Substring( startIndex, endIndex - startIndex );
				return href;
			}
			
			return null;
		}

		private String getFileUrl()
		{
			// The posted fileUrl from renderSave takes precedence over initFileUrl from EditMenu's
			// edit link.
			String fileUrl = Page.Request.Params[ "fileUrl" ];
			if( fileUrl == null )
			{
				fileUrl = Page.Request.Params[ "initFileUrl" ];
			}
			return fileUrl;
		}

		private String getAction()
		{
			// The posted hidden action field takes precedence over initAction from the opening
			// link, so later submits follow the page's own buttons.
			String action = Page.Request.Params[ "action" ];
			if( action == null )
			{
				action = Page.Request.Params[ "initAction" ];
			}
			return action;
		}

		private String getNewTitle()
		{
			String fileUrl = getFileUrl();
			if( fileUrl == null )
			{
				String folderUrl = Page.Request.Params[ "folderUrl" ];
				if( folderUrl != null )
				{
					return "ObtaLio EditPart - New XML Form in " + folderUrl;
				}
				
				return Title;
			}
			
			return "ObtaLio EditPart - " + fileUrl;
		}

		private bool isClose()
		{
			String closeTag = Page.Request.Params[ "closeTag" ];
			// Only the exact string 'true' counts; the client sets value = true, which the browser
			// posts as 'true'.
			if( closeTag != null && closeTag.Equals( "true" ) )
			{
				return true;
			}
			return false;
		}
	}
}
