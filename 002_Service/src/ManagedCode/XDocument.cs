/*
 * Presents a server-side form as an InfoPath XDocument. The Form constructor builds one wrapper
 * per area over the same Form: the main DOM, UI, view and solution info from the manifest, data
 * adapters, data objects, utilities and errors. The properties hand back those shared instances.
 * Query, Submit, PrintOut and the session calls pass work to worker classes or set flags on the
 * form. GetDOM looks up secondary documents by name in the form's DataTable and queries a matching
 * data object first when the document is not there yet. Many other members return fixed values and
 * store nothing.
 */
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using System;
using System.Xml;
using System.Xml.XPath;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.Worker;

namespace BravoRo.Service.ManagedCode {
	public class XDocument : _XDocument2 {
		private Form form;
		private XMLDocument doc;
		private UI ui;
		private ViewInfos viewInfos;
		private Solution solution;
		private DataAdapters dataAdapters;
		private DataObjects dataObjects;
		private Util util;
		private Errors errors;

		/// <summary>
		/// With this constructor form stays null, and GetDOM then falls back to a new empty
		/// document.
		/// </summary>
		public XDocument() {
		}

		public XDocument(Form frm) {
			form = frm;
			doc = new XMLDocument(form, form.XmlDoc, form.XmlNsResolver);
			ui = new UI(form);
			viewInfos = new ViewInfos(form.Manifest);
			solution = new Solution(form.Manifest);
			dataAdapters = new DataAdapters(form);
			dataObjects = new DataObjects(form);
			util = new Util(form);
			errors = new Errors(form);
		}

		public IXMLDOMDocument DOM {
			get { return doc; }
			// The setter casts, so only an XMLDocument can be assigned; any other IXMLDOMDocument
			// makes the cast throw InvalidCastException.
			set { doc = (XMLDocument)value; }
		}

		public UIObject UI {
			get { return ui; }
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.ViewObject View {
			get {
				// During a rebuild command, before the form has loaded, there is no view to report
				// and null is returned. Otherwise each read builds a new ViewObject for the
				// current view id.
				if (FormUtil.isRebuildCommand(form) && !form.IsFormLoaded) {
					return null;
				}
				Entity.View view = form.Manifest.getView(form.ViewId);
				ViewObject v = new ViewObject(form, view);
				return v;
			}
		}

		public ViewInfosCollection ViewInfos {
			get { return viewInfos; }
		}

		public SolutionObject Solution {
			get { return solution; }
		}

		public DataAdaptersCollection DataAdapters {
			get { return dataAdapters; }
		}

		public DataObjectsCollection DataObjects {
			get { return dataObjects; }
		}

		public IXMLDOMDocument GetDOM(string bstrName) {
			if (form == null) {
				XmlDocument newdoc = new XmlDocument();
				return XMLDocument.createXMLDocument(form, newdoc, new NamespaceResolver(newdoc));
			} else {
				// Documents are keyed by data source name. A miss triggers one query of the first
				// data object with that name and then a second lookup, and the result is null if
				// the query stored nothing.
				XmlDocument d = (XmlDocument)form.DataTable[bstrName];
				if (d != null) {
					return XMLDocument.createXMLDocument(form, d, new NamespaceResolver(d));
				} else {
					foreach (DataObject o in dataObjects) {
						if (o.Name.Equals(bstrName)) {
							o.Query();
							break;
						}
					}
					d = (XmlDocument)form.DataTable[bstrName];
					if (d != null) {
						return XMLDocument.createXMLDocument(form, d, new NamespaceResolver(d));
					} else {
						return null;
					}
				}
			}
		}

		public void Query() {
			FormDataQueryWorker.query(form);
		}

		public object QueryAdapter {
			get {
				// The manifest's adapter kinds are checked in a fixed order (ADO, file, SharePoint
				// list, web service) and only the first one present is wrapped. With no query, or
				// a query with no adapter, the result is null.
				Query query = form.Manifest.Query;
				if (query != null) {
					if (query.AdoAdapter != null) {
						return new ADOAdapter(form, query.AdoAdapter);
					} else if (query.FileAdapter != null) {
						return new XMLFileAdapter(form, query.FileAdapter);
					} else if (query.SPListAdapter != null) {
						return new SharepointListAdapter(form, query.SPListAdapter);
					} else if (query.WSAdapter != null) {
						return new WebServiceAdapter(form, query.WSAdapter);
					}
				}

				return null;
			}
		}

		public void Submit() {
			FormDataSubmitWorker.submit(form);
		}

		public string Role {
			get {
				// Each read computes the role anew through ExtXdXDocFunction, and the setter
				// ignores its value.
				ExtXdXDocFunction ext = new ExtXdXDocFunction(form);
				return ext.getRole();
			}
			set {
			}
		}

		public UtilObject Util {
			get { return util; }
		}

		public void PrintOut() {
			// Switches the form to the print view mapped from the current view and flags it for
			// printing; no printing happens here.
			form.ViewId = form.Manifest.getPrintViewId(form.ViewId);
			form.IsPrintOut = true;
		}

		public bool IsNew {
			get {
				// Only a form built from its template counts as new.
				if (form.Command.Equals(JetConstant.CMD_BUILD_BY_TEMPLATE)) {
					return true;
				} else {
					return false;
				}
			}
		}

		public IXMLDOMDocument CreateDOM() {
			XmlDocument newdoc = new XmlDocument();
			return XMLDocument.createXMLDocument(form, newdoc, new NamespaceResolver(newdoc));
		}

		public ErrorsCollection Errors {
			get { return errors; }
		}

		public void ImportFile(string bstrFileURI) {
		}

		public void ImportDOM(IXMLDOMDocument pxDoc) {
		}

		public string URI {
			get { return ""; }
		}

		public void Save() {
		}

		public void SaveAs(string bstrFileUrl) {
		}

		public SignedDataBlocksCollection SignedDataBlocks {
			get { return null; }
		}

		public string GetNamedNodeProperty(object varMainDOMNode, string bstrPropertyName, string bstrDefaultValue) {
			return null;
		}
		public void SetNamedNodeProperty(IXMLDOMNode pxmlMainDOMNode, string bstrPropertyName, string bstrValue) {
		}
		public string GetDataVariable(int lVariableNumber) {
			return null;
		}
		public void SetDataVariable(int lVariableNumber, string bstrVariableValue) {
		}
		public bool IsSigned {
			get { return false; }
		}
		public object Extension {
			get { return null; }
			set { }
		}
		public bool IsRecovered {
			get { return true; }
			set { }
		}
		public bool IsReadOnly {
			get { return true; }
			set { }
		}
		public bool IsDOMReadOnly {
			get { return true; }
			set { }
		}
		public bool IsDirty {
			get { return true; }
			set { }
		}
		public void SetDirty(bool vfIsDirty) {
		}
		public string Language {
			get { return null; }
			set { }
		}

		public void ClearSession() {
			// Both session calls act on the form's HTTP context: one clears the whole form
			// session, the other only the named data object.
			ClearSessionWorker.clearFormSession(form.HttpContext);
		}

		public void ClearDataObject(string dataObjectName) {
			ClearSessionWorker.clearDataObject(form.HttpContext, dataObjectName);
		}
	}
}
