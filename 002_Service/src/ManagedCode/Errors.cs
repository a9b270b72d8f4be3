/*
 * Implements the InfoPath errors collection for a form by storing program errors as FieldError
 * entries in the form's FieldErrorList. Add wraps a DOM node and its messages in an Error,
 * attaches that Error to a FieldError of the ProgramError kind and appends it. Delete finds the
 * first such entry whose node and condition name both match and removes it.
 */
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.Worker;

namespace BravoRo.Service.ManagedCode {
	public class Errors : ErrorsCollection {
		private Form form;
		public Errors(Form frm) {
			form = frm;
		}

		public void Delete(object varNode, string bstrConditionName) {
			if (varNode == null || bstrConditionName == null) {
				return;
			}
			// The entry is removed inside the loop, and the break right after it stops the
			// enumeration from going on over the changed list, so only the first match is removed.
			foreach (FieldError e in form.FieldErrorList) {
				if (e.ErrorType.Equals(FieldError.ProgramError)) {
					Error error = (Error)e.ProgramErrorObject;
					XmlNode source = ((IDOMNode)error.Node).XmlNode;
					XmlNode target = ((IDOMNode)varNode).XmlNode;
					if (source.Equals(target) && error.ConditionName.Equals(bstrConditionName)) {
						form.FieldErrorList.Remove(e);
						break;
					}
				}
			}
		}

		public ErrorObject Add(object varNode, string bstrConditionName, string bstrShortErrorMessage, string bstrDetailedErrorMessage, int lErrorCode, string bstrType) {
			// Nodes that are not IDOMNode wrappers are not recorded, and Add returns null for
			// them.
			if (varNode is IDOMNode) {
				IDOMNode n = (IDOMNode)varNode;
				Error error = new Error();
				error.Node = n;
				error.ConditionName = bstrConditionName;
				error.ShortErrorMessage = bstrShortErrorMessage;
				error.DetailedErrorMessage = bstrDetailedErrorMessage;
				error.ErrorCode = lErrorCode;
				error.ErrorType = bstrType;
				if (error.ErrorType == null) {
					error.ErrorType = Error.modeless;
				}
				// The field error's text joins the short and detailed messages with a blank line,
				// so "Required" and "Enter a date" give "Required\n\nEnter a date".
				FieldError fldError = new FieldError(FieldError.ProgramError, n.XmlNode, DOMUtil.getNodeJetId(n.XmlNode), bstrShortErrorMessage + "\n\n" + bstrDetailedErrorMessage);

				fldError.ProgramErrorObject = error;

				form.FieldErrorList.Add(fldError);

				return error;
			} else {
				return null;
			}
		}

		public IEnumerator GetEnumerator() {
			return null;
		}

		public ErrorObject this[int index] {
			get { return null; }
		}

		public int Count {
			get { return 0; }
		}

		public void DeleteAll() {
		}
	}
}
