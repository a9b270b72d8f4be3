/*
 * Generates the client-side JavaScript for a rendered form and appends it to the form's HTML
 * document as three script elements. The kind of form command decides what goes into each one. The
 * first element holds button client code, manifest scripts and the OnChange/OnClick handler
 * tables. The second sets global ObtaLio_ flags from configuration and culture. The third holds
 * the per-request actions: PSVI constraints, alerts, view opening, task panes, print settings,
 * re-authorisation, closing and so on. The first two are filled only for the three build commands
 * and stay empty on other commands, while the third is filled on every call.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.EscapeRule;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Stateless worker with a single static entry point; everything it reads or writes goes
	/// through the Form passed in.
	/// </summary>
	internal class FormBuildHTMLScriptWorker
	{
		/// <summary>
		/// Expects form.HtmlDoc to have a document element, since all three script elements are
		/// appended to it in a fixed order: function script, then pre-script, then control script.
		/// </summary>
		public static void buildHTMLScript ( Form form )
		{
			XmlDocument doc = form.HtmlDoc;
			XmlElement rootElement = doc.DocumentElement;

			// prefix for calls into the parent window
			string parentPrefix = "";
			// Build requests that are not rebuilds, and every AJAX request, get an empty prefix.
			// Every other request gets "parent.", so the generated calls resolve to functions
			// defined in the parent window rather than the current one.
			if ( ( ( form.Command.Equals( JetConstant.CMD_BUILD_BY_TEMPLATE )
				|| form.Command.Equals( JetConstant.CMD_BUILD_BY_XML )
				|| form.Command.Equals( JetConstant.CMD_BUILD_BY_PARAMETERS ) )
				&& FormUtil.isRebuildCommand( form ) == false )
				|| ConfigUtil.UseAJAX() )
			{
				parentPrefix = "";
			}
			else
			{
				parentPrefix = "parent.";
			}

			StringBuilder scriptBuilder = new StringBuilder();

			// javascript, initialize global varibales
			if( form.Command.Equals( JetConstant.CMD_BUILD_BY_TEMPLATE )
				|| form.Command.Equals( JetConstant.CMD_BUILD_BY_XML )
				|| form.Command.Equals( JetConstant.CMD_BUILD_BY_PARAMETERS ) )
			{
				// Client code from the configured script buttons is written first, ahead of the
				// manifest's own script blocks.
				if( form.Manifest.FormConfiguration.ClientScriptButtonList != null )
				{
					foreach ( FormConfigClientScriptButton fcb in form.Manifest.FormConfiguration.ClientScriptButtonList )
					{
						scriptBuilder.Append( fcb.getClientCode() );
					}
				}

				if ( form.Manifest.HtmlScriptList != null )
				{
					foreach ( string htmlScript in form.Manifest.HtmlScriptList )
					{
						scriptBuilder.Append( htmlScript );
					}
				}

				if ( form.Manifest.HtmlOnChangeList != null )
				{
					// The OnChange table is re-created on each build. It is keyed by node name,
					// and each handler expression is written as-is after the '=' followed by CRLF.
					scriptBuilder.Append( "ObtaLio_OnChangeTable = new Object();\r\n" );
					foreach ( HtmlOnChange htmlOnChange in form.Manifest.HtmlOnChangeList )
					{
						scriptBuilder.Append( "ObtaLio_OnChangeTable[ '"
							+ htmlOnChange.NodeName + "' ] = " + htmlOnChange.OnChange + "\r\n");
					}
				}

				if ( form.Manifest.HtmlOnClickList != null )
				{
					// OnClick entries are keyed by view id and control id joined with '#'. For
					// example, ViewId "v1" and Id "b2" produce the key 'v1#b2'.
					scriptBuilder.Append( "ObtaLio_OnClickTable = new Object();\r\n" );
					foreach ( HtmlOnClick htmlOnClick in form.Manifest.HtmlOnClickList )
					{
						scriptBuilder.Append( "ObtaLio_OnClickTable[ '"
							+ htmlOnClick.ViewId + "#" + htmlOnClick.Id + "' ] = "
							+ htmlOnClick.OnClick + "\r\n");
					}
				}
			}

			// The script text is wrapped in #Script# markers at both ends and stored as an XML
			// comment inside the script element, not as element text. On non-build commands the
			// builder is empty, so the comment is just "#Script##Script#".
			scriptBuilder.Insert( 0, "#Script#" );
			scriptBuilder.Append( "#Script#" );
			XmlElement ele_script = doc.CreateElement( "script" );
			ele_script.SetAttribute( JetConstant.HTML_id, JetConstant.FucntionId );
			XmlComment scriptComment = doc.CreateComment( scriptBuilder.ToString() );
			ele_script.AppendChild( scriptComment );
			rootElement.AppendChild( ele_script );

			// javascript, set context
			StringBuilder preScriptBuilder = new StringBuilder();

			if( form.Command.Equals( JetConstant.CMD_BUILD_BY_TEMPLATE ) 
				|| form.Command.Equals( JetConstant.CMD_BUILD_BY_XML )
				|| form.Command.Equals( JetConstant.CMD_BUILD_BY_PARAMETERS ) )
			{
				// The pre-script starts with the web context path, which later parts of this
				// method also use as the base for the unauthorised-connection dialog URL.
				preScriptBuilder.Append( "ObtaLio_WebContext = '"
					+ form.Manifest.XSNConfig.WebContext + "';" );
				// Number format
				NumberFormatInfo nfi = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat;
				preScriptBuilder.Append( "ObtaLio_NumberDecimalSeparator = '" + nfi.NumberDecimalSeparator + "';" );
				preScriptBuilder.Append( "ObtaLio_NumberGroupSeparator = '" + nfi.NumberGroupSeparator + "';" );
				preScriptBuilder.Append( "ObtaLio_CurrencyDecimalSeparator = '" + nfi.CurrencyDecimalSeparator + "';" );
				preScriptBuilder.Append( "ObtaLio_CurrencyGroupSeparator = '" + nfi.CurrencyGroupSeparator + "';" );

				if ( ConfigUtil.IsValidSubmit() == false )
				{
					preScriptBuilder.Append( "ObtaLio_ValidSubmit = false;" );
				}

				if ( ConfigUtil.UseAJAX() == true )
				{
					preScriptBuilder.Append( "ObtaLio_UseAjax = true;" );
				}
				else
				{
					preScriptBuilder.Append( "ObtaLio_UseAjax = false;" );
				}

				// Matching is exact and case-sensitive. "true" and "modaless" only turn progress
				// display on, "modal" also makes the canvas non-transparent, and null or any other
				// value emits nothing.
				string useProgress = ConfigUtil.ShowProgress();
				if ( useProgress != null )
				{
					if ( useProgress.Equals( "true" ) || useProgress.Equals( "modaless" ) )
					{
						preScriptBuilder.Append( "ObtaLio_ShowProgress = true;" );
					}
					else if ( useProgress.Equals( "modal" ) )
					{		
						preScriptBuilder.Append( "ObtaLio_ShowProgress = true;" );
						preScriptBuilder.Append( "ObtaLio_IsCanvasTranparent = false;" );
					}
				}

				bool scrollFollowUp = ConfigUtil.ScrollFollowUpFormViewIntoView();
				if ( scrollFollowUp )
				{
					preScriptBuilder.Append( "ObtaLio_ScrollFollowUpFormViewIntoView = true;" );
				}

				// Validation is switched off when either the form configuration or the per-form
				// configuration check requests it.
				if ( form.Manifest.FormConfiguration.NoValidation
					|| ConfigUtil.NoValidation( form ) )
				{
					preScriptBuilder.Append( "ObtaLio_NoValidation = true;" );
				}

				if ( form.Manifest.FormConfiguration.NoPostback
					|| ConfigUtil.NoPostback() )
				{
					preScriptBuilder.Append( "ObtaLio_NoPostback = true;" );
				}

				string correctFirstMessage = ConfigUtil.CorrectFirstMessage();
				if ( correctFirstMessage != null )
				{
					preScriptBuilder.Append( "ObtaLio_LocalResources['CorrectFirstMessage'] = '" + correctFirstMessage + "';" );
				}

				if ( ConfigUtil.EnableUnderline() )
				{
					preScriptBuilder.Append( "ObtaLio_EnableUnderline = true;" );
				}

				string selectFileMessage = ConfigUtil.SelectFileMessage();
				preScriptBuilder.Append( "ObtaLio_SelectFileMessage = '" + selectFileMessage + "';" );

				// When the context disables the replacement, the flag is always emitted as false.
				// Otherwise it is emitted only when the request parameter equals
				// JetConstant.HTML_false, and the client default stands in all other cases.
				if ( form.JetContext.ReplaceBrowserContextMenu == false )
				{
					preScriptBuilder.Append( "ObtaLio_ReplaceBrowserContextMenu = false;" );
				}
				else
				{
					string replaceContextMenu = (string) form.ParamTable[ JetConstant.XDOC_PARAM_REPLACE_CONTEXT_MENU ];
					if ( replaceContextMenu != null
						&& replaceContextMenu.Equals( JetConstant.HTML_false ) )
					{
						preScriptBuilder.Append( "ObtaLio_ReplaceBrowserContextMenu = false;" );
					}
				}

				// Uses the same two-level rule as the context-menu setting, with the context
				// switch first and then the request parameter.
				if ( form.JetContext.DisplayMenuArrow == false )
				{
					preScriptBuilder.Append( "ObtaLio_ShowMenuArrow = false;" );
				}
				else
				{
					string displayMenuArrow = (string) form.ParamTable[ JetConstant.XDOC_PARAM_DISPLAY_MENU_ARROW ];
					if ( displayMenuArrow != null
						&& displayMenuArrow.Equals( JetConstant.HTML_false ) )
					{
						preScriptBuilder.Append( "ObtaLio_ShowMenuArrow = false;" );
					}
				}

				if ( ConfigUtil.IsBrowserQuick() )
				{
					preScriptBuilder.Append( "ObtaLio_BrowserQuick = true;" );
				}
	
				// format valid_form_button_list from form configuration
				if ( form.Manifest.FormConfiguration.ValidFormButtonList != null )
				{
					// Each valid-form button is run against the manifest before its client code is
					// read and appended.
					foreach ( FormConfigValidFormButton fcv in form.Manifest.FormConfiguration.ValidFormButtonList )
					{
						fcv.run( form.Manifest );
						preScriptBuilder.Append( fcv.getClientCode() );
					}
				}

				// save as page property
				string saveAsPage = ConfigUtil.SaveAsPage();
				if ( saveAsPage != null )
				{
					// Replace swaps every '~' in the value, not just the leading one. For example,
					// with an app path of "/app", "~/save.aspx" becomes "/app/save.aspx".
					if ( saveAsPage.StartsWith("~") )
					{
						saveAsPage = saveAsPage.Replace( "~", 
							PathUtil.getAppPath( form.HttpContext ) );
					}
					preScriptBuilder.Append( "ObtaLio_SaveAsPage = '" + saveAsPage + "';" );
				}
	
				// enable replace grouping symbols
				bool enableReplaceGrouping = ConfigUtil.EnableReplaceGroupingSymbol();
				if ( enableReplaceGrouping )
				{
					preScriptBuilder.Append( "ObtaLio_EnableReplaceGroupingSymbol = true;" ); 
				}

				if ( form.Manifest.FormConfiguration.ViewSwitchValiation )
				{
					preScriptBuilder.Append( "ObtaLio_ViewSwitchValidation = true;" ); 
				}

				if ( form.Manifest.NonProofingNodeNameArrays != null )
				{
					// The manifest supplies this value as ready-made script and it is appended
					// unchanged. Its presence also decides, further down, whether
					// ObtaLio_CurrentViewName is set.
					preScriptBuilder.Append( form.Manifest.NonProofingNodeNameArrays );
				}

				if ( ConfigUtil.HideTryAgainNotification() )
				{
					preScriptBuilder.Append( "ObtaLio_HideTryAgainNotification = true;" );
				}

				if ( ConfigUtil.RemoveReadonlyDTButton() )
				{
					preScriptBuilder.Append( "ObtaLio_RemoveReadonlyDTButton = true;" );
				}

				// enable form fields cache
				bool cacheEnabled = form.Manifest.FormFieldsCacheEnabled;
				// Only the enabled case is emitted, so the client-side default applies when
				// caching is off.
				if ( cacheEnabled )
				{
					preScriptBuilder.Append( "ObtaLio_EnableFormFieldsCache = true;" ); 
				}
			}

			// The pre-script is stored as plain element text, unlike the first script, which goes
			// into a comment.
			XmlElement ele_preScript = doc.CreateElement( "script" );
			ele_preScript.SetAttribute( JetConstant.HTML_id, JetConstant.PreScriptId );
			ele_preScript.InnerText = preScriptBuilder.ToString();
			rootElement.AppendChild( ele_preScript );
			
			// javascript, used to control PSVI
			StringBuilder controlScriptBuilder = new StringBuilder();

			// PSVI
			if ( ConfigUtil.EnableControlPSVI() )
			{
				// Only PSVI entries with a non-null Type are written. Each optional facet string
				// begins with "', " to close the previous quoted value, and the final "' };"
				// closes the last one. For example, ID "n1", type "string", Nillabe "false" and
				// MaxLength "10" give: ObtaLio_PSVITable[ 'n1' ] = { type:'string', nillable:
				// 'false', maxLength: '10' };
				controlScriptBuilder.Append( "ObtaLio_PSVITable = new Object();\r\n" );

				foreach ( ParsedPSVI psvi in form.PSVITable.Values )
				{
					if ( psvi.Type != null )
					{
						controlScriptBuilder.Append( "ObtaLio_PSVITable[ '" ); 
						controlScriptBuilder.Append( psvi.ID );
						controlScriptBuilder.Append( "' ] = { type:'" );
						controlScriptBuilder.Append( psvi.Type );
						controlScriptBuilder.Append( "', nillable: '" );
						controlScriptBuilder.Append( psvi.Nillabe );
						if ( psvi.Pattern != null )
						{
							controlScriptBuilder.Append( "', pattern: '" );
							controlScriptBuilder.Append( psvi.Pattern );
						}
						if ( psvi.Enumeration != null )
						{
							controlScriptBuilder.Append( "', enumeration: '" );
							controlScriptBuilder.Append( psvi.Enumeration );
						}
						if ( psvi.Length != null )
						{
							controlScriptBuilder.Append( "', length: '" );
							controlScriptBuilder.Append( psvi.Length );
						}
						if ( psvi.MaxLength != null )
						{
							controlScriptBuilder.Append( "', maxLength: '" );
							controlScriptBuilder.Append( psvi.MaxLength );
						}
						if ( psvi.MinLength != null )
						{
							controlScriptBuilder.Append( "', minLength: '" );
							controlScriptBuilder.Append( psvi.MinLength );
						}
						if ( psvi.MinInclusive != null )
						{
							controlScriptBuilder.Append( "', minInclusive: '" );
							controlScriptBuilder.Append( psvi.MinInclusive );
						}
						if ( psvi.MaxInclusive != null )
						{
							controlScriptBuilder.Append( "', maxInclusive: '" );
							controlScriptBuilder.Append( psvi.MaxInclusive );
						}
						if ( psvi.MinExclusive != null )
						{
							controlScriptBuilder.Append( "', minExclusive: '" );
							controlScriptBuilder.Append( psvi.MinExclusive );
						}
						if ( psvi.MaxExclusive != null )
						{
							controlScriptBuilder.Append( "', maxExclusive: '" );
							controlScriptBuilder.Append( psvi.MaxExclusive );
						}
						if ( psvi.MaxExclusive != null )
						{
							controlScriptBuilder.Append( "', maxExclusive: '" );
							controlScriptBuilder.Append( psvi.MaxExclusive );
						}
						if ( psvi.FractionDigits != null )
						{
							controlScriptBuilder.Append( "', fractionDigits: '" );
							controlScriptBuilder.Append( psvi.FractionDigits );
						}
						if ( psvi.TotalDigits != null )
						{
							controlScriptBuilder.Append( "', totalDigits: '" );
							controlScriptBuilder.Append( psvi.TotalDigits );
						}
						if ( psvi.WhiteSpace != null )
						{
							controlScriptBuilder.Append( "', whiteSpace: '" );
							controlScriptBuilder.Append( psvi.WhiteSpace );
						}
						controlScriptBuilder.Append( "' };\r\n" );
					}
				}
			}

			// Each modal message becomes its own alert, in list order, and the validation error
			// message comes after them if it is non-empty.
			if ( form.ModalMessageList.Count > 0 )
			{
				foreach ( string msg in form.ModalMessageList )
				{
					controlScriptBuilder.Append( "alert( '" + ScriptHtmlUtil.formatMessage( msg ) + "' );" );
				}
			}

			if ( form.ErrCondValiModalMessage != null 
				&& form.ErrCondValiModalMessage.Length > 0 )
			{
				controlScriptBuilder.Append( "alert( '" + ScriptHtmlUtil.formatMessage( form.ErrCondValiModalMessage ) + "' );" );
			}
			
			// The view is looked up once and reused below for the read-only check and the ScriptX
			// print settings. The view is made read-only when either the whole form or this view
			// is read-only.
			View vw = form.Manifest.getView( form.ViewId );
			if ( FormUtil.isReadonly( form ) )
			{
				controlScriptBuilder.Append( parentPrefix + "ObtaLio_SetViewReadonly();" );
			}
			else if ( vw.IsReadonly )
			{
				controlScriptBuilder.Append( parentPrefix + "ObtaLio_SetViewReadonly();" );
			}

			// Build commands call OnOpenView(true), while a view update or a view switch calls
			// OnOpenView(false). Because of the else-if, a build that also switched views still
			// passes true. Both branches mark the form as having opened a view.
			if ( form.Command.Equals( JetConstant.CMD_BUILD_BY_TEMPLATE ) 
				|| form.Command.Equals( JetConstant.CMD_BUILD_BY_XML )
				|| form.Command.Equals( JetConstant.CMD_BUILD_BY_PARAMETERS ) )
			{
				form.IsOnOpenView = true;
				controlScriptBuilder.Append( parentPrefix + "ObtaLio_OnOpenView(true);" );

				if ( form.Manifest.NonProofingNodeNameArrays != null )
				{
					controlScriptBuilder.Append( parentPrefix + "ObtaLio_CurrentViewName = '" + form.View.Name + "';" );
				}
			}
			else if ( form.Command.Equals( JetConstant.CMD_UPDATE_View )
				|| form.IsViewSwitched )
			{
				form.IsOnOpenView = true;
				controlScriptBuilder.Append( parentPrefix + "ObtaLio_OnOpenView(false);" );

				if ( form.Manifest.NonProofingNodeNameArrays != null )
				{
					controlScriptBuilder.Append( parentPrefix + "ObtaLio_CurrentViewName = '" + form.View.Name + "';" );
				}
			}

			if ( form.SelectTextNode != null )
			{
				// The text-selection target is identified by the id taken from its XmlNode when
				// one is attached, and by the stored JetId otherwise.
				string jetId = null;
				if ( form.SelectTextNode.XmlNode == null )
				{
					jetId = form.SelectTextNode.JetId;
				}
				else
				{
					jetId = DOMUtil.getNodeJetId( form.SelectTextNode.XmlNode );
				}
				controlScriptBuilder.Append( parentPrefix + "ObtaLio_SelectText('" + jetId + "', '" + form.SelectTextNode.ControlId + "');" );
			}

			if ( form.Command.Equals( JetConstant.CMD_UPDATE_Refresh )
				&& form.ValueChangeNode != null )
			{
				// The logger's update flag is turned into a JavaScript boolean literal and passed
				// to the cached-postback check after a refresh caused by a value change.
				string isUpdated = "false";
				if ( form.Logger.IsUpdatedOnChange )
				{
					isUpdated = "true";
				}
				
				controlScriptBuilder.Append( parentPrefix + "ObtaLio_CheckCachedPostback(" + isUpdated + ");" );
			}

			if ( form.Command.Equals( JetConstant.CMD_BUILD_BY_TEMPLATE ) 
				|| form.Command.Equals( JetConstant.CMD_BUILD_BY_XML )
				|| form.Command.Equals( JetConstant.CMD_UPDATE_View )
				|| form.Command.Equals( JetConstant.CMD_UPDATE_Button ) )
			{
				// A button command opens the form's own task pane. Builds and view updates open
				// the first manifest task pane, unless configuration limits task panes to button
				// clicks. Both paths require resource files to be enabled for the manifest.
				if ( form.Command.Equals( JetConstant.CMD_UPDATE_Button ) )
				{
					if ( form.TaskPane != null 
						&& PathUtil.isResourceFileEnabled( form.Manifest ) )
					{
						controlScriptBuilder.Append( "var taskPaneWindow = " + parentPrefix + "window.open( '" 
							+ PathUtil.getResourceFileUrl( form.Manifest, form.TaskPane.Href ) 
							+ "', null, " + ConfigUtil.TaskPaneFeatures() + " );" );
						controlScriptBuilder.Append( "taskPaneWindow.focus();" );
					}
				}
				else if ( form.Manifest.TaskPaneList != null
					&& ConfigUtil.ShowTaskPaneOnlyWhileButtonClicked() == false
					&& PathUtil.isResourceFileEnabled( form.Manifest ) )
				{
					TaskPane taskPane = (TaskPane) form.Manifest.TaskPaneList[ 0 ];
					controlScriptBuilder.Append( "var taskPaneWindow = " + parentPrefix + "window.open( '" 
						+ PathUtil.getResourceFileUrl( form.Manifest, taskPane.Href ) 
						+ "', null, " + ConfigUtil.TaskPaneFeatures() + " );" );
					controlScriptBuilder.Append( "taskPaneWindow.focus();" );
				}
			}

			if ( form.MailEnvelope != null
				&& form.MailEnvelope.Visible )
			{
				// When the mail envelope is visible, a click on its element is simulated so that
				// it opens on the client.
				controlScriptBuilder.Append( parentPrefix + "document.getElementById('" + JetConstant.XDOC_MailEnvelope + "').click();" );
			}

			if ( form.Manifest.FormConfiguration.EnableScriptX
				|| ConfigUtil.EnableScriptX() )
			{
				// Header, footer and margin values are read at run time from the attributes of the
				// print-setting element, not embedded here. A negative margin means it is not set,
				// so no line is emitted for it.
				if ( vw.PrintHeader != null )
				{
					controlScriptBuilder.Append( parentPrefix + "factory.printing.header = " + parentPrefix + "document.getElementById('" + JetConstant.XDOC_PrintSetting + "').getAttribute('header');" );
				}

				if ( vw.PrintFooter != null )
				{
					controlScriptBuilder.Append( parentPrefix + "factory.printing.footer = " + parentPrefix + "document.getElementById('" + JetConstant.XDOC_PrintSetting + "').getAttribute('footer');" );
				}

				if ( vw.Portrait == false )
				{
					controlScriptBuilder.Append( parentPrefix + "factory.printing.portrait = false;" );
				}

				if ( vw.TopMargin >= 0.0D )
				{
					controlScriptBuilder.Append( parentPrefix + "factory.printing.topMargin = " + parentPrefix + "document.getElementById('" + JetConstant.XDOC_PrintSetting + "').getAttribute('topMargin');" );
				}

				if ( vw.LeftMargin >= 0.0D )
				{
					controlScriptBuilder.Append( parentPrefix + "factory.printing.leftMargin = " + parentPrefix + "document.getElementById('" + JetConstant.XDOC_PrintSetting + "').getAttribute('leftMargin');" );
				}

				if ( vw.BottomMargin >= 0.0D )
				{
					controlScriptBuilder.Append( parentPrefix + "factory.printing.bottomMargin = " + parentPrefix + "document.getElementById('" + JetConstant.XDOC_PrintSetting + "').getAttribute('bottomMargin');" );
				}

				if ( vw.RightMargin >= 0.0D )
				{
					controlScriptBuilder.Append( parentPrefix + "factory.printing.rightMargin = " + parentPrefix + "document.getElementById('" + JetConstant.XDOC_PrintSetting + "').getAttribute('rightMargin');" );
				}
			}

			if ( form.Command.Equals( JetConstant.CMD_BUILD_BY_TEMPLATE ) 
				|| form.Command.Equals( JetConstant.CMD_BUILD_BY_XML )
				|| form.Command.Equals( JetConstant.CMD_UPDATE_Submit )
				|| form.Command.Equals( JetConstant.CMD_UPDATE_Query )
				|| form.Command.Equals( JetConstant.CMD_UPDATE_Button ) )
			{
				// Failed connections are collected into a client array and shown in a modal
				// dialog. If the dialog returns 1, the original command is issued again. Builds by
				// parameters and view updates never reach this block.
				if ( form.UnauthorizedConnectionList.Count > 0 )
				{
					controlScriptBuilder.Append( "ObtaLio_Unauthorized = true;" );
					controlScriptBuilder.Append( "var unauthArray = new Array();" );
					foreach ( UnauthorizedConnection unauthorizedConnection in form.UnauthorizedConnectionList )
					{
						controlScriptBuilder.Append( "var unauth = {name:'' , auth:'', realm:'', hidden:false};" );
						controlScriptBuilder.Append( "unauth.name = '"
							+ ScriptHtmlUtil.formatMessage( unauthorizedConnection.ConnectionName ) + "';" );
						controlScriptBuilder.Append( "unauth.auth = '"
							+ ScriptHtmlUtil.formatMessage( unauthorizedConnection.AuthenticateType ) + "';" );
						controlScriptBuilder.Append( "unauth.realm = '"
							+ ( unauthorizedConnection.Realm == null ? null : ScriptHtmlUtil.formatMessage( unauthorizedConnection.Realm ) ) + "';" );
						controlScriptBuilder.Append( "unauthArray[ unauthArray.length ] = unauth;" );
					}
					
					controlScriptBuilder.Append( "if( window.showModalDialog( '"
						+ form.Manifest.XSNConfig.WebContext
						+ "js/unauthorized_dialog.htm', new Array( parent, unauthArray ), 'dialogWidth:470px;dialogHeight:165px;help:no;') == 1){ " );
					
					// These checks are independent ifs on the same command value, so only the
					// branch that matches the command adds its retry call before the closing
					// brace.
					if ( form.Command.Equals( JetConstant.CMD_BUILD_BY_TEMPLATE ) )
					{
						controlScriptBuilder.Append( parentPrefix + "ObtaLio_RebuildByCommand( 'Build_Template');" );
					}
					if ( form.Command.Equals( JetConstant.CMD_BUILD_BY_XML ) )
					{
						controlScriptBuilder.Append( parentPrefix + "ObtaLio_RebuildByCommand( 'Build_XML');" );
					}
					if ( form.Command.Equals( JetConstant.CMD_UPDATE_Submit ) )
					{
						controlScriptBuilder.Append( parentPrefix + "ObtaLio_DoSubmitDirect();" );
					}
					if ( form.Command.Equals( JetConstant.CMD_UPDATE_Query ) )
					{
						controlScriptBuilder.Append( parentPrefix + "ObtaLio_DoQueryDirect();" );
					}
					if ( form.Command.Equals( JetConstant.CMD_UPDATE_Button ) )
					{
						// The retried button call reuses the button id and source from the current
						// request parameters.
						string buttonId = (string) form.ParamTable[JetConstant.XDOC_PARAM_BUTTON];
						string source = (string) form.ParamTable[JetConstant.XDOC_PARAM_BUTTON_SOURCE];
						controlScriptBuilder.Append( parentPrefix + "ObtaLio_DoButtonDirect( '"
							+ ( buttonId == null ? null : ScriptHtmlUtil.formatMessage( buttonId ) ) + "', '"
							+ ( source == null ? null : ScriptHtmlUtil.formatMessage( source ) ) + "' );" );
					}
					controlScriptBuilder.Append( "}");
				}
			}

			if ( form.IsPrintOut )
			{
				// Printing is triggered after all view and dialog setup has been written.
				controlScriptBuilder.Append( parentPrefix + "print();");
			}

			// format client_code in event tag
			if ( form.ClientCodeList != null )
			{
				// Client code gathered from event handlers is appended as-is, in list order.
				foreach ( string clientCode in form.ClientCodeList )
				{
					controlScriptBuilder.Append( clientCode );
				}
			}

			// open a published form in new window
			if ( form.NewFormPublishUrl != null )
			{
				// The second argument is true only when the requested URL equals the URL-encoded
				// publish URL of the current manifest, that is, when the same form is being opened
				// again.
				if ( form.NewFormPublishUrl.Equals( form.HttpContext.Server.UrlEncode( form.Manifest.PublishUrl ) ) )
				{
					controlScriptBuilder.Append( parentPrefix + "ObtaLio_OpenNewForm('" + form.NewFormPublishUrl + "', true);" );
				}
				else
				{
					controlScriptBuilder.Append( parentPrefix + "ObtaLio_OpenNewForm('" + form.NewFormPublishUrl + "', false);" );
				}
			}
	
			// close the window
			if ( form.IsCloseDoc )
			{
				// A close request is honoured only after a button or submit command. The argument
				// tells the client whether to prompt about unsaved changes first.
				if ( form.Command.Equals( JetConstant.CMD_UPDATE_Button )
					|| form.Command.Equals( JetConstant.CMD_UPDATE_Submit ) )
				{
					if ( form.IsPromptToSaveChanges )
					{
						controlScriptBuilder.Append( parentPrefix + "ObtaLio_Try2CloseWindow(true);" );
					}
					else
					{
						controlScriptBuilder.Append( parentPrefix + "ObtaLio_Try2CloseWindow(false);" );
					}
				}
			}

			// The control script is always appended last, even when empty, so that all three
			// script elements exist on every call.
			XmlElement ele_script2 = doc.CreateElement( "script" );
			ele_script2.SetAttribute( JetConstant.HTML_id, JetConstant.ScriptId );
			ele_script2.InnerText = controlScriptBuilder.ToString();
			rootElement.AppendChild( ele_script2 );
		}
	}
}
