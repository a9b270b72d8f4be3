/*
 * Carries a Form together with settable error and validity flags, a message, and XHTML and XML
 * strings. FindPostedFiles asks FileAttachmentFinder for the form's file attachments.
 */
using System.Xml;
using System.Xml.XPath;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using System.Collections;
using BravoRo.Service.Worker;

namespace BravoRo.Service {
	public class ObtaLioForm {
		private bool error;
		private string message;
		private bool valid;
		private string xhtml;
		private string xml;
		private Form  form;

		public ObtaLioForm(Form innerForm) {
			form = innerForm;
		}

		public Form InnerForm {
			get { return form; }
		}

		public bool Error {
			get { return error; }
			set { error = value; }
		}

		public string Message {
			get { return message; }
			set { message = value; }
		}

		public bool Valid {
			get { return valid; }
			set { valid = value; }
		}

		public string Xhtml {
			get { return xhtml; }
			set { xhtml = value; }
		}

		public string Xml {
			get { return xml; }
			set { xml = value; }
		}
		
		/// <summary>
		/// Each call goes to FileAttachmentFinder again, and the list it returns is not cached
		/// here.
		/// </summary>
		public ArrayList FindPostedFiles() {
			return FileAttachmentFinder.findFileAttachmentList(form);
		}
		
	}
	
}
