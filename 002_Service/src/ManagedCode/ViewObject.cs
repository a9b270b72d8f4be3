/*
 * Emulates the interop View object for one view of a server-side Form by turning calls into state
 * on that Form. SwitchView sets ViewId and IsViewSwitched, and SelectText and SelectNodes record
 * the selected node. ExecuteAction checks the request before handing it to XmlXmlToEditWorker, and
 * Export fills form.Export through configureExport. Several interface members are empty or return
 * null.
 */
using System;
using System.Xml;
using System.Web;
using System.IO;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.Worker;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.ManagedCode
{
	/// <summary>
	/// Summary description for View.
	/// </summary>
	public class ViewObject : Microsoft.Office.Interop.InfoPath.SemiTrust.ViewObject, Microsoft.Office.Interop.InfoPath.SemiTrust.View
	{
		private Form form = null;

		private BravoRo.Service.Entity.View view = null;
		
		#region The lazy-loading object.

		private WindowObject window = null;

		#endregion

		#region The constructors.

		public ViewObject(Form frm, BravoRo.Service.Entity.View vw)
		{
			this.form = frm;
			this.view = vw;

			// The WindowObject is built here with the same form, and Window returns this one
			// instance on every call.
			this.window = new WindowObject(form);
		}

		#endregion

        #region The property method of Name.

		public string Name
		{
			get
			{
				return view.Name;
			}
		}
	
        #endregion

        #region The method for switching among various views.

		public void SwitchView(string bstrName)
		{
			// Only records the target view id and the switched flag on the form; nothing else
			// happens in this method.
			this.form.ViewId = this.form.Manifest.getViewId(bstrName);
			this.form.IsViewSwitched = true;
		}
	
		#endregion

		#region The method for InfoPath object model emulation.

		/// <summary>
		/// Does nothing when the form disables actions, or when the field is null or not an
		/// IDOMNode wrapper. A string view context becomes the control id; any other context,
		/// including null, stores an empty id.
		/// </summary>
		public void SelectText(IXMLDOMNode pxnField, object varViewContext)
		{
			if (this.form.DisableAction)
			{
				return;
			}

			if (pxnField != null && (pxnField is IDOMNode))
			{
				SelectTextNode selectTextNode = new SelectTextNode();
				selectTextNode.XmlNode = ((IDOMNode) pxnField).XmlNode;
				if (varViewContext is string)
				{
					selectTextNode.ControlId = (string) varViewContext;
				}
				else
				{
					selectTextNode.ControlId = "";
				}
				this.form.SelectTextNode = selectTextNode;
			}
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.WindowObject Window
		{ 
			get
			{
				return this.window;
			}
		}

		/// <summary>
		/// Only the start node is recorded, and varEndNode and varViewContext are ignored. A start
		/// node that is not an IDOMNode leaves the selection unchanged.
		/// </summary>
		public void SelectNodes(IXMLDOMNode pxnStartNode, object varEndNode, object varViewContext)
		{
			if (pxnStartNode is IDOMNode)
			{
				IDOMNode node = (IDOMNode) pxnStartNode;
				this.form.SelectNode = node.XmlNode;
			}
		}

		public void ExecuteAction(string bstrAction, object varXmlToEdit)
		{
			if (this.form.IsDomReadonly)
			{
				throw new ObtaLioException("ObtaLio Service cannot update the data, because the form is currently read-only.", "View.ExecuteAction");
			}

			// The cast throws InvalidCastException when varXmlToEdit is not a string; null passes
			// through as null.
			string varXmlToEditValue = (string) varXmlToEdit;

			// The name is checked against the current view only when a view id is set and resolves
			// to a view; otherwise the call goes straight to the worker without that check.
			if (this.form.ViewId != null)
			{
				BravoRo.Service.Entity.View tempView = form.Manifest.getView(form.ViewId);
				if (tempView != null)
				{
					XmlToEdit xmlToEdit = XmlToEditUtil.findXmlToEditInView(form, varXmlToEditValue, tempView.Name);
					if (xmlToEdit == null)
					{
						throw new ObtaLioException("The specified varXmlToEdit value for the View.ExecuteAction call is not valid.", "VOEX02");
					}
				}
			}

			string contextIdArray = XmlToEditUtil.buildContextIdArray(form);

			XmlXmlToEditWorker.doXmlToEditAction(this.form, varXmlToEditValue, bstrAction, contextIdArray);
		}

		public void Export(String bstrURL, String bstrFormat)
		{
			ViewObject.configureExport(this.form, bstrURL, bstrFormat);
		}

		/// <summary>
		/// Make sure this method can be shared by both IJ controls.
		/// </summary>
		/// <param name="form"></param>
		/// <param name="bstrURL"></param>
		/// <param name="bstrFormat"></param>
		public static void configureExport(Form form, String bstrURL, String bstrFormat)
		{
			// A null format defaults to mht, and the check is case-insensitive because the format
			// is lowercased first; any format other than mht, pdf or htm throws.
			if (bstrFormat == null)
			{
				bstrFormat = "mht";
			}
			bstrFormat = bstrFormat.ToLower();
			if (!bstrFormat.Equals("mht") && !bstrFormat.Equals("pdf") && !bstrFormat.Equals("htm"))
			{
				throw new ObtaLioException("Only the MHT, PDF or HTM format is supported.", "VOEX01");
			}

			//if htm, we need to turn that feature on of a form
			if (bstrFormat.Equals("htm"))
			{
				if (!form.JetContext.ExportPrintableHtml)
				{
					form.JetContext.ExportPrintableHtml = true;
				}
				// The extension is appended only when missing, compared case-insensitively:
				// "Report" becomes "Report.htm", while "Report.HTM" is kept as it is.
				if (!bstrURL.ToLower().EndsWith(".htm"))
				{
					bstrURL += ".htm";
				}
				//if the url ends with (print), we need to change the form into (Print) page which means we don't show tabs and hidden non-printable text boxes
				if (bstrURL.ToLower().EndsWith("(print).htm"))
				{
					// Example: bstrURL "invoice(Print)" becomes "invoice(Print).htm", whose
					// lowercase form ends with "(print).htm", so the print-setup flag is set as
					// well.
					form.JetContext.ExportPrintableHtmlWithPrintSetup = true;
				}

			}
			else if (bstrFormat.Equals("mht"))
			{
				if (!bstrURL.ToLower().EndsWith(".mht"))
				{
					bstrURL += ".mht";
				}
				
			}
			else if (bstrFormat.Equals("pdf"))
			{
				if (!bstrURL.ToLower().EndsWith(".pdf"))
				{
					bstrURL += ".pdf";
				}
			}
			Export export = new Export();
			export.Url = bstrURL;
			// When an inline file folder exists, each export gets its own new GUID-named
			// subfolder. FolderName uses the platform separator, while Path rewrites the folder's
			// separators to '/'. For example, folder "C:\inline" and file "a.pdf" give
			// "C:/inline/<guid>/a.pdf".
			string tempInlineFileDiskFolder = PathUtil.getFormInlineFileDiskPath(form);
			if (tempInlineFileDiskFolder != null)
			{
				string tempFileNameHash = System.Guid.NewGuid().ToString();
				export.FileName = Path.GetFileName(export.Url);
				export.FolderName = tempInlineFileDiskFolder + Path.DirectorySeparatorChar + tempFileNameHash;
				export.Path = tempInlineFileDiskFolder.Replace("" + Path.DirectorySeparatorChar, "/") + "/" + tempFileNameHash + "/" + export.FileName;
			}
			// form.Export is replaced on every call, so only the latest configuration is kept;
			// without an inline folder only Url is set.
			form.Export = export;			
		}
		
		/// <summary>
		/// ForceUpdate, DisableAutoUpdate and EnableAutoUpdate are empty and have no effect.
		/// </summary>
		public void ForceUpdate()
		{
		}

		public void DisableAutoUpdate()
		{
		}

		public void EnableAutoUpdate()
		{
		}

		/// <summary>
		/// GetSelectedNodes and GetContextNodes always return null, even after SelectNodes has
		/// stored a node.
		/// </summary>
		public XMLNodesCollection GetSelectedNodes()
		{
			return null;
		}

		public XMLNodesCollection GetContextNodes(object varNode, object varViewContext)
		{
			return null;
		}
		
		public string ExportPath
		{
			get
			{
				// Returns null when Export has never been configured; otherwise it returns
				// whatever Path configureExport set.
				if (form.Export != null)
				{
					return form.Export.Path;
				}
				//if no export entity is there or export.Path is null, we assume the form is not exported.
				return null;
			}
		}
#endregion
	}
}
