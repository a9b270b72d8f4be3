/*
 * Exposes a form's DAV data adapter through the InfoPath semi-trust DAVAdapter interface by
 * forwarding each property to the adapter object chosen in the constructor. Submit hands the form
 * and that adapter to the DAV submit worker.
 */
namespace BravoRo.Service.ManagedCode {
	using Microsoft.Office.Interop.InfoPath.SemiTrust;
	
	using BravoRo.Service.Entity;
	using BravoRo.Service.Util;
	using BravoRo.Service.Worker;
	
	public class DAVAdapter : Microsoft.Office.Interop.InfoPath.SemiTrust.DAVAdapterObject, 
		Microsoft.Office.Interop.InfoPath.SemiTrust.DAVAdapter {
		private Form form;
		private DataDavAdapter davAdapter;
		
		public DAVAdapter(Form frm, DataDavAdapter adapter) {
			form = frm;
			// The adapter used from here on is whatever getCurrentAdapter returns for this form
			// and argument, which need not be the instance passed in.
			davAdapter = (DataDavAdapter)
				DataAdapterTableUtil.getCurrentAdapter(form, adapter);
		}
		
		public string Name {
			get {
				return davAdapter.Name;
			}
		}
		public bool QueryAllowed {
			get {
				return davAdapter.QueryAllowed;
			}
		}
		public bool SubmitAllowed {
			get {
				return davAdapter.SubmitAllowed;
			}
		}
		public string FolderURL {
			get {
				return davAdapter.FolderURLValue;
			}
			set {
				davAdapter.FolderURLValue = value;
			}
		}
		
		public string FileName {
			get {
				// When no file name has been set, one is computed by the submit worker from the
				// form and adapter on each read, and it is not stored back on the adapter.
				if (davAdapter.FileName == null) {
					return DataObjectDavSubmitWorker.getFileName(form, davAdapter);
				}
				else {
					return davAdapter.FileName;
				}
			}
			set {
				davAdapter.FileName = value;
			}
		}
		
		public void Submit() {
			DataObjectDavSubmitWorker.submitDoc(form, davAdapter);
		}
		
		public void Query(){}
		
		public void SubmitData(IXMLDOMNode pData) {
		}
	}
}
