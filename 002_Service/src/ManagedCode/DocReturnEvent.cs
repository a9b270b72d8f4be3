/*
 * Holds the document passed to the constructor and a return status flag that callers can set, and
 * exposes both through the event interfaces it implements. The status is false until a caller sets
 * it.
 */
using Microsoft.Office.Interop.InfoPath.SemiTrust;

namespace BravoRo.Service.ManagedCode{
	/// <summary>
	/// Summary description for DocReturnEvent.
	/// </summary>
	public class DocReturnEvent : Microsoft.Office.Interop.InfoPath.SemiTrust.DocReturnEvent, Microsoft.Office.Interop.InfoPath.SemiTrust.DocEvent{

		private Microsoft.Office.Interop.InfoPath.SemiTrust.XDocument xDocument;
		private bool returnStatus;

		public DocReturnEvent(Microsoft.Office.Interop.InfoPath.SemiTrust.XDocument xDoc)
		{
            xDocument = xDoc;
		}

		#region DocReturnEvent Members
		public Microsoft.Office.Interop.InfoPath.SemiTrust.XDocument XDocument{
			get{
				return xDocument;
			}
		}
		public bool ReturnStatus{
			get{
                return returnStatus;
			}
			set{
				returnStatus = value;
			}
		}

		#endregion
	}
}
