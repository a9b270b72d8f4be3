/*
 * Carries the state of a merge event for InfoPath semi-trust handlers. The XDocument and DOM given
 * to the constructor are read-only. ReturnStatus, RollBack, Index and Count are plain settable
 * values that a handler and its caller pass to each other.
 */
namespace BravoRo.Service.ManagedCode {
	using System;
	
	using Microsoft.Office.Interop.InfoPath.SemiTrust;
	
	public class MergeEvent : Microsoft.Office.Interop.InfoPath.SemiTrust.MergeEvent,
		Microsoft.Office.Interop.InfoPath.SemiTrust.DocReturnEvent,
		Microsoft.Office.Interop.InfoPath.SemiTrust.DocEvent {
		private XDocument xDocument;
		private bool returnStatus;
		private bool rollBack;
		/// <summary>
		/// Index and Count are stored as given, and no check keeps Index within Count.
		/// </summary>
		private int index;
		private int count;
		private IXMLDOMDocument dom;
		public MergeEvent(XDocument xDoc, IXMLDOMDocument d) {
			xDocument = xDoc;
			dom = d;
		}
		public XDocument XDocument {
			get {
				return xDocument;
			}
		}
		public bool ReturnStatus {
			get {
				return returnStatus;
			}
			set {
				returnStatus = value;
			}
		}
		
		public bool RollBack {
			get {
				return rollBack;
			}
			set {
				rollBack = value;
			}
		}
		
		public int Index {
			get {
				return index;
			}
			set {
				index = value;
			}
		}
		public int Count {
			get {
				return count;
			}
			set {
				count = value;
			}
		}
		
		public IXMLDOMDocument DOM {
			get {
				return dom;
			}
		}
	}
}
