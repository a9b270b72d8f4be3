/*
 * Gives form code a window object that turns Close into flags on the form and otherwise reports
 * fixed values: an active, maximized editor window with zero position and size and an empty
 * caption. Its task panes and mail envelope are each created once per window over the same form.
 * Setters accept values without storing them.
 */
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using System.Xml.XPath;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.Worker;

namespace BravoRo.Service.ManagedCode {
	public class WindowObject : Window2 {
		private Form form;
		private TaskPanes taskPanes;
		private MailEnvelopeObject mailEnvelope;

		public WindowObject(Form frm) {
			form = frm;
			taskPanes = new TaskPanes(form);
			mailEnvelope = new MailEnvelopeObject(form);
		}

		public void Close(bool fForce) {
			form.IsCloseDoc = true;
			// A forced close clears the save prompt, while a normal close asks the form to prompt
			// for saving changes.
			form.IsPromptToSaveChanges = !fForce;
		}

		public TaskPanesCollection TaskPanes {
			get { return taskPanes; }
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.MailEnvelopeObject MailEnvelope {
			get { return mailEnvelope; }
		}

		public object CommandBars {
			get { return null; }
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.XDocument XDocument {
			get { return null; }
		}

		public bool Active {
			get { return true; }
		}

		public void Activate() {
		}

		public XdWindowType WindowType {
			get { return XdWindowType.xdEditor; }
		}

		public int Top {
			get { return 0; }
			set { }
		}

		public int Left {
			get { return 0; }
			set { }
		}

		public int Width {
			get { return 0; }
			set { }
		}

		public int Height {
			get { return 0; }
			set { }
		}

		public string Caption {
			get { return ""; }
			set { }
		}

		public XdWindowState WindowState {
			get { return XdWindowState.xdWindowStateMaximize; }
			set { }
		}
	}
}
