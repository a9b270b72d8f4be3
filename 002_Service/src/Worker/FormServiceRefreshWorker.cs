/*
 * Builds the text sent back to the browser after a postback, in a form chosen by
 * ConfigUtil.UseAJAX. The AJAX form wraps the view, form and data markup, joined by a separator,
 * and then JavaScript statements, inside the form's bracket string. The frame form is an HTML page
 * whose hidden inputs carry the HTML-encoded markup and whose scripts call functions on the parent
 * window. Both read the four sections of form.HtmlDoc by id, and both send an empty view when the
 * changed node matches a no-refresh view node. When RunClientCodeOnly is set, only the queued
 * client code and the postback-ending calls are sent.
 */
using System;
using System.Text;
using System.Xml;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// to refresh response.
	/// </summary>
	class FormServiceRefreshWorker
	{
		public static string refresh(Form form)
		{
			if (ConfigUtil.UseAJAX())
			{
				return responseAJAX(form);
			}
			else
			{
				return responseFrame(form);
			}
		}

		public static string responseAJAX(Form form)
		{
			// The same bracket string opens and closes the response, so the client can find where
			// the payload starts and ends.
			string bracket = FormUtil.getAjaxBracket(form);
			if (form.RunClientCodeOnly)
			{
				StringBuilder resultBuf = new StringBuilder();
				resultBuf.Append(bracket);
				if (form.ClientCodeList != null)
				{				
					foreach (string code in form.ClientCodeList)
					{
						resultBuf.Append(code);
					}
				}			
				// These three calls end the client's postback state and come after any queued
				// client code.
				resultBuf.Append("ObtaLio_StopProgress();");
				resultBuf.Append("ObtaLio_Postbacking = 0;");
				resultBuf.Append("ObtaLio_OnPostbackEnd();");
				
				resultBuf.Append(bracket);			
				return resultBuf.ToString();
			}
			
			// A no-refresh lookup is done only when a value change caused this postback; otherwise
			// the view is always sent.
			NoRefreshViewNode noRefreshViewNode = null;
			if (form.ValueChangeNode != null) 
			{
				noRefreshViewNode = form.Manifest.FormConfiguration.findNoRefreshViewNode(form.ValueChangeNode);
			}
			
			// Each section is a child of the root div, found by its id; the view, form and data
			// use their inner markup, and the script uses its text.
			XmlElement viewElement = (XmlElement)form.HtmlDoc.DocumentElement.SelectSingleNode("/div/div[@id='" + JetConstant.ViewId + "']");
			XmlElement formElement = (XmlElement)form.HtmlDoc.DocumentElement.SelectSingleNode("/div/div[@id='" + JetConstant.FormId + "']");
			XmlElement dataElement = (XmlElement)form.HtmlDoc.DocumentElement.SelectSingleNode("/div/div[@id='" + JetConstant.DataId + "']");
			XmlElement scriptElement = (XmlElement)form.HtmlDoc.DocumentElement.SelectSingleNode("/div/script[@id='" + JetConstant.ScriptId + "']");

			StringBuilder buf = new StringBuilder();				
			buf.Append(bracket);
			string stateView;
			// An empty view section is sent in place of the view markup when the changed node
			// matches a no-refresh view node.
			if (noRefreshViewNode != null) 
			{
				stateView = "";				
			}
			else 
			{
				stateView = viewElement.InnerXml;
			}
			string stateForm = formElement.InnerXml;
			string stateData = dataElement.InnerXml;
			// A separator follows each of the three sections, so the payload reads bracket, view,
			// separator, form, separator, data, separator, script statements, bracket.
			string stateSeparator = "----$ObtaLio_Separator$----";
			buf.Append(stateView);
			buf.Append(stateSeparator);
			buf.Append(stateForm);
			buf.Append(stateSeparator);
			buf.Append(stateData);
			buf.Append(stateSeparator);

			if (form.NewStructureNode != null) 
			{
				// The id is placed inside a single-quoted JavaScript string.
				string newStructureNodeId = DOMUtil.getNodeJetId(form.NewStructureNode);
				buf.Append("ObtaLio_NewStructureNodeId = '" + newStructureNodeId + "';");
			}

			buf.Append("ObtaLio_StopProgress();");
			buf.Append("ObtaLio_Postbacking = 0;");
			buf.Append("ObtaLio_OnPostbackEnd();");			
			// Opening a view clears the saved focus control; any other postback restores the
			// previous focus.
			if (form.IsOnOpenView)
			{
				buf.Append("ObtaLio_FocusControlId = null;");
			}
			else
			{
				buf.Append("ObtaLio_RestoreFocus();");
			}

			// The script element's text is appended as raw JavaScript after the fixed calls.
			buf.Append(scriptElement.InnerText);
			buf.Append("ObtaLio_ClearCachedPostback();");
			buf.Append(bracket);
			
			return buf.ToString();
		}

		public static string responseFrame(Form form)
		{
			if (form.RunClientCodeOnly)
			{
				StringBuilder buf = new StringBuilder();
				buf.Append("<script>");
				if (form.ClientCodeList != null)
				{				
					foreach (string code in form.ClientCodeList)
					{
						buf.Append(code);
					}
				}			
				// The frame response runs inside a child frame, so every call is made on parent.
				buf.Append("parent.ObtaLio_StopProgress();");
				buf.Append("parent.ObtaLio_Postbacking = 0;");
				buf.Append("parent.ObtaLio_OnPostbackEnd();");
				buf.Append("</script>");

				return buf.ToString();
			}
			
			NoRefreshViewNode noRefreshViewNode = null;
			if (form.ValueChangeNode != null) 
			{
				noRefreshViewNode = form.Manifest.FormConfiguration.findNoRefreshViewNode(form.ValueChangeNode);
			}
			
			StringBuilder buf0 = new StringBuilder();
			buf0.Append("<html>");
			buf0.Append("<head><meta http-equiv='Content-Type' content='text/html; charset=utf-8'></meta></head>");
			buf0.Append("<body>");
			XmlElement viewElement = (XmlElement)form.HtmlDoc.DocumentElement.SelectSingleNode("/div/div[@id='" + JetConstant.ViewId + "']");
			XmlElement formElement = (XmlElement)form.HtmlDoc.DocumentElement.SelectSingleNode("/div/div[@id='" + JetConstant.FormId + "']");
			XmlElement dataElement = (XmlElement)form.HtmlDoc.DocumentElement.SelectSingleNode("/div/div[@id='" + JetConstant.DataId + "']");
			XmlElement scriptElement = (XmlElement)form.HtmlDoc.DocumentElement.SelectSingleNode("/div/script[@id='" + JetConstant.ScriptId + "']");

			if (noRefreshViewNode != null) 
			{
				buf0.Append("<input type='hidden' id='" + JetConstant.ViewId + "' value=\"\"/>");
			}
			else 
			{
				// HtmlEncode lets the markup sit inside a double-quoted value attribute without
				// breaking it.
				buf0.Append("<input type='hidden' id='" + JetConstant.ViewId + "' value=\"" + System.Web.HttpUtility.HtmlEncode(viewElement.InnerXml) + "\"/>");
			}
			buf0.Append("<input type='hidden' id='" + JetConstant.FormId + "' value=\"" + System.Web.HttpUtility.HtmlEncode(formElement.InnerXml) + "\"/>");
			buf0.Append("<input type='hidden' id='" + JetConstant.DataId + "' value=\"" + System.Web.HttpUtility.HtmlEncode(dataElement.InnerXml) + "\"/>");
			buf0.Append("<script>");
			// ReloadForm comes after the hidden inputs in the page, so by the time the script
			// runs, those inputs are already present.
			buf0.Append("parent.ObtaLio_ReloadForm();");
			
			if (form.NewStructureNode != null) 
			{
				string newStructureNodeId = DOMUtil.getNodeJetId(form.NewStructureNode);
				buf0.Append("parent.ObtaLio_NewStructureNodeId = '" + newStructureNodeId + "';");
			}

			buf0.Append("parent.ObtaLio_StopProgress();");
			buf0.Append("parent.ObtaLio_Postbacking = 0;");
			buf0.Append("parent.ObtaLio_OnPostbackEnd();");
			if (form.IsOnOpenView)
			{
				buf0.Append("parent.ObtaLio_FocusControlId = null;");
			}
			else
			{
				buf0.Append("parent.ObtaLio_RestoreFocus();");
			}
			buf0.Append("</script>");

			// Here the whole script element is serialized as markup, while the AJAX form uses only
			// its text.
			buf0.Append(DOMUtil.toString(scriptElement));			
			buf0.Append("<script>parent.ObtaLio_ClearCachedPostback();</script>");
			buf0.Append("</body></html>");
			return buf0.ToString();					
		}
	}
}
