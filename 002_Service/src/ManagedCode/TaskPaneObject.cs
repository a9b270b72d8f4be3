/*
 * Implements the InfoPath semi-trust TaskPane interface for a form; Navigate replaces the form's
 * task pane with a new entry whose Href is the given URL.
 */
namespace BravoRo.Service.ManagedCode {
	using System;
	using System.Resources;
	using System.Reflection.Emit;
	
	using System.Xml.XPath;
	
	using Microsoft.Office.Interop.InfoPath.SemiTrust;
	
	using BravoRo.Service.Entity;
	
	public class TaskPaneObject : Microsoft.Office.Interop.InfoPath.SemiTrust.TaskPaneObject,
		Microsoft.Office.Interop.InfoPath.SemiTrust.TaskPane {
		
		private Form form;
		private BravoRo.Service.Entity.TaskPane taskPane;
		private bool visible;
		
		public TaskPaneObject(Form frm, BravoRo.Service.Entity.TaskPane taskpane) {
			form = frm;
			taskPane = taskpane;
		}
		
		public bool Visible { 
			get {
				return false;
			}
			set {
				visible = value;
			}
		}
		
		public XdTaskPaneType TaskPaneType { get {return XdTaskPaneType.xdTaskPaneHTML;} }
		
		public void Navigate(string url) {
			// With no task panes in the manifest, the new pane gets the caption "TaskPane".
			// Otherwise it takes the caption of the manifest's first task pane, and later entries
			// in the list are never consulted.
			if (form.Manifest.TaskPaneList == null || 
				form.Manifest.TaskPaneList.Count <= 0) {

				// A new TaskPane object is made on each call, so any earlier pane on the form is
				// replaced rather than edited.
				form.TaskPane = new BravoRo.Service.Entity.TaskPane();
				form.TaskPane.Caption = "TaskPane";
				form.TaskPane.Href = url;
			}
			else {
				BravoRo.Service.Entity.TaskPane taskpane = 
					(BravoRo.Service.Entity.TaskPane)form.Manifest.TaskPaneList[0];
				form.TaskPane = new BravoRo.Service.Entity.TaskPane();
				form.TaskPane.Caption = taskpane.Caption;
				form.TaskPane.Href = url;
			}
		}
	}
}
