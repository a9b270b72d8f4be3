/*
 * Wraps the form's current host-submit adapter, resolved once in the constructor, and exposes its
 * name and permission flags. Submit hands the form and that adapter to SubmitToHostWorker.
 */
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using System.Xml.XPath;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.Worker;

namespace BravoRo.Service.ManagedCode {
	public class Submit2HostAdapter {
		private Form form;
		private SubmitToHostAdapter submitToHostAdapter;
		public Submit2HostAdapter(Form frm, SubmitToHostAdapter hostAdapter) {
			form = frm;
			// The adapter passed in is replaced by the one DataAdapterTableUtil returns for this
			// form, so every later call uses that instance.
			submitToHostAdapter = (SubmitToHostAdapter)DataAdapterTableUtil.getCurrentAdapter(form, hostAdapter);
		}

		public string Name {
			get { return submitToHostAdapter.Name; }
		}

		public bool QueryAllowed {
			get { return submitToHostAdapter.QueryAllowed; }
		}

		public bool SubmitAllowed {
			get { return submitToHostAdapter.SubmitAllowed; }
		}

		public void Submit() {
			SubmitToHostWorker.submitDoc(form, submitToHostAdapter);
		}

		public void Query() {
		}
	}
}
