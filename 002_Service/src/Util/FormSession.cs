/*
 * Keeps per-form state in the ASP.NET session, stored under the form's Id as one FormSession
 * object holding the data table, a DataSet, cached XML, the form XML and a string value table.
 * Each static accessor does nothing, or returns null or false, unless the session cache is enabled
 * in configuration, the request has a session and the form has an Id. The update methods create
 * the FormSession on first use, while the restore and find methods only read it. Form ids come
 * from assignFormId or from the request parameter read by getFormId, so one of these must run
 * before any cache call.
 */
namespace BravoRo.Service.Util {
	using System;
	using System.Xml;
	using System.Collections;
	using System.Data;
	using System.Resources;
	using System.Runtime.Serialization;
	using System.Web;
	using System.Web.SessionState;
	
	using BravoRo.Service.Entity;
	using BravoRo.Service.Worker;
	
	[Serializable()]
	public class FormSession : ISerializable {
		
		/// <summary>
		/// Type of DataSet, captured once by the static constructor and passed to GetValue when
		/// deserializing the DataSet entry.
		/// </summary>
		private static Type DataSetType;
		
		private Hashtable dataTable;
		private DataSet dataSet;
		private string cacheXml;
		private string formXml;
		private Hashtable valueTable;
		
		static FormSession() {
			DataSet ds = new DataSet();
			DataSetType = ds.GetType();
		}
		/// <summary>
		/// Deserialization constructor. It reads the same five entry names that GetObjectData
		/// writes, so renaming one on either side breaks deserializing saved instances.
		/// </summary>
		protected FormSession(SerializationInfo info, StreamingContext context) {
			dataTable = (Hashtable)info.GetValue("DataTable", 
				Type.GetType("System.Collections.Hashtable"));
			dataSet = (DataSet)info.GetValue("DataSet", 
				DataSetType);
			cacheXml = (string)info.GetValue("CacheXml", 
				Type.GetType("System.String"));
			formXml = (string)info.GetValue("FormXml", 
				Type.GetType("System.String"));
			valueTable = (Hashtable)info.GetValue("ValueTable", 
				Type.GetType("System.Collections.Hashtable"));
		}
		[System.Security.Permissions.SecurityPermission(
			System.Security.Permissions.SecurityAction.Demand, 
			SerializationFormatter=true)]
		
		public void GetObjectData(SerializationInfo info, StreamingContext context){
			info.AddValue("DataTable", dataTable); 
			info.AddValue("DataSet", dataSet); 
			info.AddValue("CacheXml", cacheXml); 
			info.AddValue("FormXml", formXml); 
			info.AddValue("ValueTable", valueTable);
		}
		
		public FormSession() {
			
		}
		
		public Hashtable DataTable {
			get {
				return dataTable;
			}
			set {
				dataTable = value;
			}
		}
		public DataSet DataSet {
			get {
				return dataSet;
			}
			set {
				dataSet = value;
			}
		}
		public string CacheXml {
			get {
				return cacheXml;
			}
			set {
				cacheXml = value;
			}
		}
		public string FormXml {
			get {
				return formXml;
			}
			set {
				formXml = value;
			}
		}
		public Hashtable ValueTable {
			get {
				return valueTable;
			}
			set {
				valueTable = value;
			}
		}
		
		/// <summary>
		/// Creates the FormSession and its value table when either is missing, then adds the pair
		/// through HashtableUtil.addSafety.
		/// </summary>
		public static void setValue(Form form, string key, string value) {
			if (ConfigUtil.EnabledSessionCache()) {
				if (form.HttpContext.Session != null && form.Id != null) {
					FormSession formSession = 
						(FormSession)form.HttpContext.Session[form.Id];
					
					if (formSession != null) {
						if (formSession.ValueTable == null) {
							formSession.ValueTable = new Hashtable();
						}
						HashtableUtil.addSafety(formSession.ValueTable, key, value);
					}
					else {
						formSession = new FormSession();
						formSession.ValueTable = new Hashtable();
						HashtableUtil.addSafety(formSession.ValueTable, key, value);
						form.HttpContext.Session[form.Id] = formSession;
					}
				}
			}
		}
		
		public static string getValue(Form form, string key) {
			if (ConfigUtil.EnabledSessionCache()) {
				if (form.HttpContext.Session != null && form.Id != null) {
					FormSession formSession = 
						(FormSession)form.HttpContext.Session[form.Id];
					if (formSession != null) {
						if (formSession.ValueTable != null) {
							// A key that is missing, or whose value is not a string, gives null,
							// the same as when the cache is off.
							return formSession.ValueTable[key] as string;
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Copies each JetContext session value into the value table through setValue; entries that
		/// are not strings are stored as null.
		/// </summary>
		public static void initSessionValues(Form form) {
			if (ConfigUtil.EnabledSessionCache()) {
				if (form.HttpContext.Session != null && form.Id != null) {
					if (form.JetContext != null && form.JetContext.SessionValueTable != null) {
						foreach (string key in form.JetContext.SessionValueTable.Keys) {
							string value = form.JetContext.SessionValueTable[key] as string;
							FormSession.setValue(form, key, value);
						}
					}
				}
			}
		}
		
		public static void updateCacheXml(Form form) {
			if (ConfigUtil.EnabledSessionCache()) {
				if (form.HttpContext.Session != null && form.Id != null) {
					FormSession formSession = 
						(FormSession)form.HttpContext.Session[form.Id];
					
					if (formSession != null) {
						formSession.CacheXml = form.CacheXml;
					}
					else {
						formSession = new FormSession();
						formSession.CacheXml = form.CacheXml;
						form.HttpContext.Session[form.Id] = formSession;
					}
				}
			}
		}
		
		public static void restoreCacheXml(Form form) {
			if (ConfigUtil.EnabledSessionCache()) {
				if (form.HttpContext.Session != null && form.Id != null) {
					FormSession formSession = 
						(FormSession)form.HttpContext.Session[form.Id];
					
					if (formSession != null) {
						// An existing FormSession overwrites form.CacheXml even when its own
						// CacheXml is null, for example when only the data set was cached.
						form.CacheXml = formSession.CacheXml;
					}
					
				}
			}
		}
		
		public static void updateFormXml(Form form) {
			if (ConfigUtil.EnabledSessionCache()) {
				if (form.HttpContext.Session != null && form.Id != null) {
					FormSession formSession = 
						(FormSession)form.HttpContext.Session[form.Id];
					
					if (formSession != null) {
						// The whole form document is saved as its OuterXml string. restoreFormXml
						// returns that string and leaves parsing to the caller.
						formSession.FormXml = form.XmlDoc.OuterXml;
					}
					else {
						formSession = new FormSession();
						formSession.FormXml = form.XmlDoc.OuterXml;
						form.HttpContext.Session[form.Id] = formSession;
					}
				}
			}
		}
		
		public static string restoreFormXml(Form form) {
			if (ConfigUtil.EnabledSessionCache()) {
				if (form.HttpContext.Session != null && form.Id != null) {
					FormSession formSession = 
						(FormSession)form.HttpContext.Session[form.Id];
					
					if (formSession != null) {
						return formSession.FormXml;
					}
				}
			}
			
			return null;
		}
		
		public static bool hasCacheXml(Form form) {
			if (ConfigUtil.EnabledSessionCache()) {
				if (form.HttpContext.Session != null && form.Id != null) {
					FormSession formSession = 
						(FormSession)form.HttpContext.Session[form.Id];
					
					// True only when a FormSession exists and has had CacheXml stored, so a
					// session created by another update method still reports false.
					if (formSession != null && formSession.CacheXml != null) {
						return true;
					}
				}
			}
			
			return false;
		}
		
		public static void updateDataSet(Form form, DataSet dataSet) {
			if (ConfigUtil.EnabledSessionCache()) {
				if (form.HttpContext.Session != null && form.Id != null) {
					FormSession formSession = 
						(FormSession)form.HttpContext.Session[form.Id];
					
					if (formSession != null) {
						formSession.DataSet = dataSet;
					}
					else {
						formSession = new FormSession();
						formSession.DataSet = dataSet;
						form.HttpContext.Session[form.Id] = formSession;
					}
				}
			}
		}
		
		public static DataSet findDataSet(Form form) {
			if (ConfigUtil.EnabledSessionCache()) {
				if (form.HttpContext.Session != null && form.Id != null) {
					FormSession formSession = 
						(FormSession)form.HttpContext.Session[form.Id];
					
					if (formSession != null) {
						return formSession.DataSet;
					}
				}
			}
			return null;
		}
		
		public static void clearDataSet(Form form) {
			if (ConfigUtil.EnabledSessionCache()) {
				if (form.HttpContext.Session != null && form.Id != null) {
					FormSession formSession = 
						(FormSession)form.HttpContext.Session[form.Id];
					
					if (formSession != null) {
						// Only the DataSet reference is dropped; the FormSession and its other
						// entries stay in the session.
						formSession.DataSet = null;
					}
				}
			}
		}
		
		/// <summary>
		/// Stores a converted copy of form.DataTable rather than the table itself; the private
		/// overload decides how each entry is reduced.
		/// </summary>
		public static void updateDataTable(Form form) {
			if (ConfigUtil.EnabledSessionCache()) {
				if (form.HttpContext.Session != null && form.Id != null) {
					FormSession formSession = 
						(FormSession)form.HttpContext.Session[form.Id];
					
					if (formSession != null) {
						formSession.DataTable = 
							updateDataTable(form, form.HttpContext, form.DataTable);
					}
					else {
						formSession = new FormSession();
						formSession.DataTable = 
							updateDataTable(form, form.HttpContext, form.DataTable);
						form.HttpContext.Session[form.Id] = formSession;
					}
				}
			}
		}
		
		public static void restoreDataTable(Form form) {
			if (ConfigUtil.EnabledSessionCache()) {
				if (form.HttpContext.Session != null && form.Id != null) {
					FormSession formSession = 
						(FormSession)form.HttpContext.Session[form.Id];
					
					if (formSession != null) {
						// A stored null DataTable leaves form.DataTable untouched.
						if (formSession.DataTable != null) {
							form.DataTable = 
								retoreDataTable(form, 
								form.HttpContext, 
								formSession.DataTable);
						}
					}
				}
			}
		}
		
		private static Hashtable updateDataTable(Form form, HttpContext context, Hashtable dataTable) {
			// State server and SQL Server sessions serialize their contents, and XmlDocument is
			// not serializable, so documents are kept as OuterXml strings there. In-process
			// sessions keep the document references.
			if (context.Session.Mode == SessionStateMode.StateServer || 
				context.Session.Mode == SessionStateMode.SQLServer) {
				
				Hashtable ht = new Hashtable();
				foreach (string key in dataTable.Keys) {
					// Static file and cached database data objects are saved only as empty
					// placeholders, because retoreDataTable reloads them from their workers rather
					// than from the session.
					if (DataObjectFileLoadWorker.isStaticFileDataObject(form, key)) {
						ht.Add(key, ""); // save nothing.
					}
					else if (DataObjectDBLoadWorker.isCachedDataObject(form, key)) {
						ht.Add(key, "");
					}
					else {
						// Any other entry must be an XmlDocument, or this cast throws
						// InvalidCastException.
						ht.Add(key, ((XmlDocument)dataTable[key]).OuterXml);
					}
				}
				return ht;
			}
			else {
				Hashtable ht = new Hashtable();
				foreach (string key in dataTable.Keys) {
					if (DataObjectFileLoadWorker.isStaticFileDataObject(form, key)) {
						ht.Add(key, ""); // save nothing.
					}
					else if (DataObjectDBLoadWorker.isCachedDataObject(form, key)) {
						ht.Add(key, "");
					}
					else {
						ht.Add(key, dataTable[key]);
					}
				}
				return ht;
			}
		}
		/// <summary>
		/// Reverses updateDataTable: placeholders are refilled from the file or database worker,
		/// and stored strings are parsed back into new XmlDocument objects. The static and cached
		/// checks must give the same answer as when the table was saved, since an empty placeholder
		/// reaching LoadXml throws an XmlException.
		/// </summary>
		private static Hashtable retoreDataTable(Form form, HttpContext context, Hashtable sessionTable) {
			if (context.Session.Mode == SessionStateMode.StateServer || 
				context.Session.Mode == SessionStateMode.SQLServer) {
				
				Hashtable ht = new Hashtable();
				foreach (string key in sessionTable.Keys) {
					if (DataObjectFileLoadWorker.isStaticFileDataObject(form, key)) {
						ht.Add(key, DataObjectFileLoadWorker.getStaticFileXmlDocument(form, key));
					}
					else if (DataObjectDBLoadWorker.isCachedDataObject(form, key)) {
						ht.Add(key, DataObjectDBLoadWorker.getCachedDataObject(form, key));
					}
					else {
						XmlDocument xmlDoc = new XmlDocument();
						xmlDoc.LoadXml((string)sessionTable[key]);
						ht.Add(key, xmlDoc);
					}
				}
				
				return ht;
			}
			else {
				Hashtable ht = new Hashtable();
				foreach (string key in sessionTable.Keys) {
					if (DataObjectFileLoadWorker.isStaticFileDataObject(form, key)) {
						ht.Add(key, DataObjectFileLoadWorker.getStaticFileXmlDocument(form, key));
					}
					else if (DataObjectDBLoadWorker.isCachedDataObject(form, key)) {
						ht.Add(key, DataObjectDBLoadWorker.getCachedDataObject(form, key));
					}
					else {
						ht.Add(key, sessionTable[key]);
					}
				}
				
				return ht;
			}
		}
		
		public static void assignFormId(Form form) {
			// Each call uses a fresh GUID string and registers it with the user session through
			// UserSession.AddFormId.
			form.Id = Guid.NewGuid().ToString();
			UserSession.AddFormId(form.HttpContext, form.Id);
		}
		
		public static void parseFormId(Form form) {
			// form.Id changes only when the request carries a non-empty form id; otherwise any
			// existing Id stays.
			string formId = getFormId(form.HttpContext);
			if (formId != null) {
				form.Id = formId;
			}
		}
		public static string getFormId(HttpContext httpContext) {
			string extName = httpContext.Request.Params[JetConstant.XDOC_PARAM_FORM_ID];
			if (extName != null && extName.Length > 0) {
				// Only the part before the first comma is the id, so "a1,b2" gives "a1". A comma
				// at position 0 is not treated as a separator, so ",x" is returned whole.
				int pos = extName.IndexOf(",");
				if (pos > 0) {
					return extName.Substring(0, pos);
				}
				else {
					return extName;
				}
			}
			
			return null;
		}
		
		public static bool isFormSessionDataLost(HttpContext httpContext) {
			string formId = getFormId(httpContext);
			// Reports lost data when there is no session or nothing is stored under the request's
			// form id. Unlike the other methods, it does not check EnabledSessionCache.
			if (httpContext.Session != null) {
				if (httpContext.Session[formId] != null) {
					return false;
				}
			}
			return true;
		}
	}
}
