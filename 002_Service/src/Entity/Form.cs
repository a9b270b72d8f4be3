/*
 * Carries the state of one open form: its HTML, XML and whole-XML documents with their namespace
 * resolvers, the manifest and view, many per-field and per-node lists and tables, the request
 * contexts and a set of extension-function objects. Most members are plain fields behind get/set
 * properties, so other code fills and reads the form in whatever order it runs. The constructor
 * creates only some collections, and the rest stay null until assigned. Setting SelectNode also
 * refreshes the context node list. Two methods reach into the manifest: one calls the managed
 * model by method name, and the other finds a file-backed data object's document.
 */
using System;
using System.Collections;
using System.Xml;
using System.Web;
using System.Web.Security;
using BravoRo.Service.Util;

namespace BravoRo.Service.Entity
{
	public class Form
	{
		private string command;
		private string action;
		private string xsnURI;
		private string viewId;
		private View view;
		/// <summary>
		/// The HTML, the XML and the whole-XML document are three independent references, and
		/// nothing in this class keeps them in step when one is replaced.
		/// </summary>
		private System.Xml.XmlDocument htmlDoc;
		private System.Xml.XmlDocument xmlDoc;
		private System.Xml.XmlDocument wholeXmlDoc;
		private System.Collections.ArrayList piFieldList;
		private System.Collections.ArrayList fieldList;
		private System.Collections.ArrayList listIdList;
		private System.Collections.ArrayList noBreakIdList;
		private Manifest manifest;
		private string xdPrefix;
		private NamespaceResolver htmlNsResolver;
		private NamespaceResolver xmlNsResolver;
		private System.Collections.ArrayList xmlToEditFieldList;
		private string valueChangeId;
		private string valueChangeFormat;
		private System.Xml.XmlNode valueChangeNode;
		private System.Xml.XmlNode newStructureNode;
		private System.Collections.ArrayList conditionFormatList;
		private string maxLengthValue;
		private System.Collections.ArrayList modalMessageList;
		private System.Collections.ArrayList calculatedFieldList;
		/// <summary>
		/// Entries in dataTable and dataAdapterTable are untyped, so readers must cast whatever the
		/// filling code stored under each key.
		/// </summary>
		private System.Collections.Hashtable dataTable;
		/// <summary>
		/// Like every bool field here, these flags start false, because the constructor leaves them
		/// untouched.
		/// </summary>
		private bool isCloseDoc;
		private bool isPromptToSaveChanges;
		private bool isViewSwitched;
		private bool isOnOpenView;
		private System.Collections.Hashtable dataAdapterTable;
		private System.Collections.ArrayList updatedNodeIdList;
		private System.Collections.ArrayList unloadDataObjectList;
		private System.Collections.ArrayList unauthorizedConnectionList;
		private System.Collections.ArrayList loginConnectionList;
		private System.Collections.ArrayList datePickerIdList;
		private System.Collections.ArrayList textAreaIdList;
		private System.Collections.Hashtable codeNodeTable;
		private System.Collections.Hashtable afterChangeTable;
		private Export export;
		private System.Collections.ArrayList clientCodeList;
		private string cacheXml;
		/// <summary>
		/// The form creates none of these extension-function objects, so each stays null until it
		/// is assigned through its property.
		/// </summary>
		private ExtXdFormattingFunction extFormatting;
		private ExtXdImageFunction extImage;
		private ExtXdXDocFunction extXDoc;
		private ExtXdDateFunction extDate;
		private ExtXdUtilFunction extUtil;
		private ExtXdMathFunction extMath;
		private ExtMsxslFunction extMsxsl;
		private ExtIpAppFunction extIpApp;
		private ExtXdExtensionFunction extExtension;
		/// <summary>
		/// Both contexts are stored exactly as given; the form creates neither of them.
		/// </summary>
		private HttpContext httpContext;
		private ObtaLioContext jetContext;
		private System.Collections.Hashtable paramTable;
		/// <summary>
		/// Holds the model instance that CallManagedCodeMethod builds on first use and reuses on
		/// later calls.
		/// </summary>
		private System.Object managedCodeModel;
		private ScriptControlContext scriptControlContext;
		private bool isPrintOut;
		private TaskPane taskPane;
		private MailEnvelope mailEnvelope;
		private SelectTextNode selectTextNode;
		/// <summary>
		/// Backs SelectNode, whose setter also refreshes the context node list.
		/// </summary>
		private System.Xml.XmlNode selectNode;
		private bool disableAction;
		private bool isFormLoaded;
		private string queryADODataSetId;
		private string id;
		private bool runClientCodeOnly;
		private bool isDomReadonly;
		/// <summary>
		/// The constructor sets this to JetConstant.DATAVALI_NOTHING, so it never starts at the int
		/// default of zero.
		/// </summary>
		private int schemaValiResult;
		private string errCondValiModalMessage;
		private ArrayList fieldErrorList;
		private ViewMailMessage viewMailMessage;
		private Hashtable restoredBASE64NodeTable;
		private Hashtable cachedBASE64NodeTable;
		private System.Collections.ArrayList contextNodeList;
		private string newFormPublishUrl;
		private ArrayList changedBase64NodeList;
		private ArrayList formFieldHTMLElementList;
		private string cachedOldValue;
		private string exportedPrintableHtml;

		public System.Collections.ArrayList CalculatedFieldList
		{
			get
			{
				return calculatedFieldList;
			}
			
			set
			{
				calculatedFieldList = value;
			}
			
		}
		public System.Collections.ArrayList UpdatedNodeIdList
		{
			get
			{
				return updatedNodeIdList;
			}
			
			set
			{
				this.updatedNodeIdList = value;
			}
			
		}
		public System.Collections.ArrayList ModalMessageList
		{
			get
			{
				return modalMessageList;
			}
			
			set
			{
				this.modalMessageList = value;
			}
			
		}
		public System.String Command
		{
			get
			{
				return this.command;
			}
			
			set
			{
				this.command = value;
			}
			
		}
		public System.Collections.ArrayList ConditionFormatList
		{
			get
			{
				return conditionFormatList;
			}
			
			set
			{
				conditionFormatList = value;
			}
			
		}
		public System.String ValueChangeId
		{
			get
			{
				return valueChangeId;
			}
			
			set
			{
				this.valueChangeId = value;
			}
			
		}
		public System.String ValueChangeFormat
		{
			get
			{
				return valueChangeFormat;
			}
			
			set
			{
				this.valueChangeFormat = value;
			}
			
		}
		public System.Xml.XmlNode ValueChangeNode
		{
			get
			{
				return valueChangeNode;
			}
			
			set
			{
				this.valueChangeNode = value;
			}
			
		}
		public System.Xml.XmlNode NewStructureNode
		{
			get
			{
				return newStructureNode;
			}
			
			set
			{
				this.newStructureNode = value;
			}
			
		}
		public int SchemaValiResult
		{
			get
			{
				return schemaValiResult;
			}
			
			set
			{
				this.schemaValiResult = value;
			}
			
		}
		public System.Collections.ArrayList NoBreakIdList
		{
			get
			{
				return noBreakIdList;
			}
			
			set
			{
				noBreakIdList = value;
			}
			
		}
		public System.String Action
		{
			get
			{
				return this.action;
			}
			
			set
			{
				this.action = value;
			}
			
		}
		public System.String ErrCondValiModalMessage
		{
			get
			{
				return this.errCondValiModalMessage;
			}
			
			set
			{
				this.errCondValiModalMessage = value;
			}
			
		}
		
		public System.Collections.ArrayList XmlToEditFieldList
		{
			get
			{
				return xmlToEditFieldList;
			}
			
			set
			{
				this.xmlToEditFieldList = value;
			}
			
		}
		public System.Collections.ArrayList ListIdList
		{
			get
			{
				return this.listIdList;
			}
			
			set
			{
				this.listIdList = value;
			}
			
		}
		public NamespaceResolver XmlNsResolver
		{
			get
			{
				return xmlNsResolver;
			}
			
			set
			{
				this.xmlNsResolver = value;
			}
			
		}
		public NamespaceResolver HtmlNsResolver
		{
			get
			{
				return htmlNsResolver;
			}
			
			set
			{
				this.htmlNsResolver = value;
			}
			
		}
		public System.String XdPrefix
		{
			get
			{
				return xdPrefix;
			}
			
			set
			{
				this.xdPrefix = value;
			}
			
		}
		public System.Xml.XmlDocument HtmlDoc
		{
			get
			{
				return this.htmlDoc;
			}
			
			set
			{
				this.htmlDoc = value;
			}
			
		}
		/// <summary>
		/// The getter hands out the stored list itself, so items added by callers change the form's
		/// own collection. Assigning a new list replaces it, and anyone still holding the old list
		/// no longer sees what the form holds.
		/// </summary>
		public System.Collections.ArrayList FieldList
		{
			get
			{
				return this.fieldList;
			}
			
			set
			{
				this.fieldList = value;
			}
			
		}
		public System.Collections.ArrayList PiFieldList
		{
			get
			{
				return piFieldList;
			}
			
			set
			{
				this.piFieldList = value;
			}
			
		}
		public System.String XsnURI
		{
			get
			{
				return this.xsnURI;
			}
			
			set
			{
				this.xsnURI = value;
			}
			
		}
		public System.Xml.XmlDocument XmlDoc
		{
			get
			{
				return xmlDoc;
			}
			
			set
			{
				this.xmlDoc = value;
			}
			
		}
		public System.Xml.XmlDocument WholeXmlDoc
		{
			get
			{
				return this.wholeXmlDoc;
			}
			
			set
			{
				this.wholeXmlDoc = value;
			}
			
		}
		public System.String ViewId
		{
			get
			{
				return viewId;
			}
			
			set
			{
				this.viewId = value;
			}
			
		}
		/// <summary>
		/// Must be set before CallManagedCodeMethod or FindStaticXmlFileDataObjectDoc is called,
		/// because both dereference it without a null check.
		/// </summary>
		public Manifest Manifest
		{
			get
			{
				return manifest;
			}
			
			set
			{
				this.manifest = value;
			}
			
		}
		public System.String MaxLengthValue
		{
			get
			{
				return maxLengthValue;
			}
			
			set
			{
				this.maxLengthValue = value;
			}
			
		}
		public System.Collections.Hashtable DataTable
		{
			get
			{
				return dataTable;
			}
			
			set
			{
				this.dataTable = value;
			}
			
		}
		public string CacheXml
		{
			get
			{
				return this.cacheXml;
			}
			
			set
			{
				this.cacheXml = value;
			}
			
		}
		public bool IsCloseDoc
		{
			get
			{
				return isCloseDoc;
			}
			set
			{
				isCloseDoc = value;
			}
			
		}
		public bool IsPromptToSaveChanges
		{
			get
			{
				return this.isPromptToSaveChanges;
			}
			
			set
			{
				this.isPromptToSaveChanges = value;
			}
			
		}
		public bool IsViewSwitched
		{
			get
			{
				return this.isViewSwitched;
			}
			
			set
			{
				this.isViewSwitched = value;
			}
			
		}
		public bool IsOnOpenView
		{
			get
			{
				return isOnOpenView;
			}
			set
			{
				isOnOpenView = value;
			}
			
		}
		public System.Collections.Hashtable DataAdapterTable
		{
			get
			{
				return this.dataAdapterTable;
			}
			
			set
			{
				this.dataAdapterTable = value;
			}
			
		}
		public System.Collections.ArrayList UnloadDataObjectList
		{
			get
			{
				return unloadDataObjectList;
			}
			
			set
			{
				unloadDataObjectList = value;
			}
			
		}
		public System.Collections.ArrayList UnauthorizedConnectionList
		{
			get
			{
				return this.unauthorizedConnectionList;
			}
			
			set
			{
				this.unauthorizedConnectionList = value;
			}
			
		}
		public System.Collections.ArrayList LoginConnectionList
		{
			get
			{
				return loginConnectionList;
			}
			
			set
			{
				this.loginConnectionList = value;
			}
			
		}
		public System.Collections.ArrayList DatePickerIdList
		{
			get
			{
				return datePickerIdList;
			}
			
			set
			{
				this.datePickerIdList = value;
			}
			
		}
		public System.Collections.ArrayList TextAreaIdList
		{
			get
			{
				return textAreaIdList;
			}
			
			set
			{
				textAreaIdList = value;
			}
			
		}
		public HttpContext HttpContext
		{
			get
			{
				return httpContext;
			}
			
			set
			{
				this.httpContext = value;
			}
			
		}
		public ObtaLioContext JetContext
		{
			get
			{
				return jetContext;
			}
			
			set
			{
				this.jetContext = value;
			}
			
		}
		public System.Collections.Hashtable ParamTable
		{
			get
			{
				return paramTable;
			}
			
			set
			{
				this.paramTable = value;
			}
			
		}
		public bool IsPrintOut
		{
			get
			{
				return isPrintOut;
			}
			
			set
			{
				this.isPrintOut = value;
			}
			
		}
		public TaskPane TaskPane
		{
			get
			{
				return taskPane;
			}
			
			set
			{
				this.taskPane = value;
			}
			
		}
		public MailEnvelope MailEnvelope
		{
			get
			{
				return mailEnvelope;
			}
			
			set
			{
				this.mailEnvelope = value;
			}
			
		}
		/// <summary>
		/// Assigning null makes the next CallManagedCodeMethod create a fresh model instance, and
		/// assigning an object sends later calls to that object instead.
		/// </summary>
		public System.Object ManagedCodeModel
		{
			get
			{
				return managedCodeModel;
			}
			
			set
			{
				this.managedCodeModel = value;
			}
			
		}
		public ScriptControlContext ScriptControlContext
		{
			get
			{
				return scriptControlContext;
			}
			
			set
			{
				this.scriptControlContext = value;
			}
			
		}
		public System.Collections.Hashtable CodeNodeTable
		{
			get
			{
				return codeNodeTable;
			}
			
			set
			{
				this.codeNodeTable = value;
			}
			
		}
		public System.Collections.Hashtable AfterChangeTable
		{
			get
			{
				return this.afterChangeTable;
			}
			
			set
			{
				this.afterChangeTable = value;
			}
			
		}
		public SelectTextNode SelectTextNode
		{
			get
			{
				return selectTextNode;
			}
			
			set
			{
				this.selectTextNode = value;
			}
			
		}
		public System.Xml.XmlNode SelectNode
		{
			get
			{
				return selectNode;
			}
			
			set
			{
				this.selectNode = value;
				// This runs after the field is stored, so the refresh receives this form already
				// holding the new node. Every assignment triggers it, including null or the same
				// node again.
				XmlToEditUtil.refreshContextNodeListBySelectNode(this);
			}
			
		}
		public System.Collections.ArrayList ContextNodeList
		{
			get
			{
				return contextNodeList;
			}
			
			set
			{
				this.contextNodeList = value;
			}
			
		}
		public Export Export
		{
			get
			{
				return export;
			}
			
			set
			{
				this.export = value;
			}
			
		}
		public bool DisableAction
		{
			get
			{
				return disableAction;
			}
			
			set
			{
				this.disableAction = value;
			}
			
		}
		public bool IsFormLoaded
		{
			get
			{
				return this.isFormLoaded;
			}
			
			set
			{
				this.isFormLoaded = value;
			}
			
		}
		public System.String QueryADODataSetId
		{
			get
			{
				return queryADODataSetId;
			}
			
			set
			{
				this.queryADODataSetId = value;
			}
			
		}
		public System.String Id
		{
			get
			{
				return this.id;
			}
			
			set
			{
				this.id = value;
			}
			
		}
		public bool RunClientCodeOnly
		{
			get
			{
				return this.runClientCodeOnly;
			}
			
			set
			{
				this.runClientCodeOnly = value;
			}
			
		}
		public bool IsDomReadonly
		{
			get
			{
				return isDomReadonly;
			}
			
			set
			{
				this.isDomReadonly = value;
			}
			
		}
		public System.Collections.ArrayList ClientCodeList
		{
			get
			{
				return clientCodeList;
			}
			
			set
			{
				this.clientCodeList = value;
			}
			
		}
		public View View
		{
			get
			{
				return this.view;
			}
			
			set
			{
				this.view = value;
			}
			
		}
		public ArrayList FieldErrorList
		{
			get
			{
				return fieldErrorList;
			}
			
			set
			{
				this.fieldErrorList = value;
			}
			
		}
		public ViewMailMessage ViewMailMessage
		{
			get
			{
				return this.viewMailMessage;
			}
			
			set
			{
				this.viewMailMessage = value;
			}
			
		}
		public Hashtable RestoredBASE64NodeTable
		{
			get
			{
				return restoredBASE64NodeTable;
			}
			set
			{
				restoredBASE64NodeTable = value;
			}
			
		}
		public Hashtable CachedBASE64NodeTable
		{
			get
			{
				return cachedBASE64NodeTable;
			}
			set
			{
				cachedBASE64NodeTable = value;
			}
			
		}
		public string NewFormPublishUrl
		{
			get
			{
				return newFormPublishUrl;
			}
			set
			{
				newFormPublishUrl = value;
			}
			
		}
		public ArrayList ChangedBase64NodeList
		{
			get
			{
				return this.changedBase64NodeList;
			}
			set
			{
				changedBase64NodeList = value;
			}
			
		}
		/// <summary>
		/// Read-only: the logger is created with the form, and the same instance is returned for
		/// the form's whole lifetime.
		/// </summary>
		public FormLogger Logger
		{
			get
			{
				return logger;
			}
			
		}
		/// <summary>
		/// Read-only reference to a table created with the form, so callers change its contents in
		/// place but never replace the table.
		/// </summary>
		public Hashtable PSVITable
		{
			get
			{
				return psviTable;
			}
			
		}
		public ArrayList FormFieldHTMLElementList
		{
			get
			{
				return formFieldHTMLElementList;
			}
			
			set
			{
				formFieldHTMLElementList = value;
			}
			
		}
		public string CachedOldValue
		{
			get
			{
				return cachedOldValue;
			}
			
			set
			{
				cachedOldValue = value;
			}
			
		}
		public ExtXdFormattingFunction ExtFormatting
		{
			get
			{
				return extFormatting;
			}
			
			set
			{
				extFormatting = value;
			}
			
		}
		public ExtXdImageFunction ExtImage
		{
			get
			{
				return extImage;
			}
			
			set
			{
				extImage = value;
			}
			
		}
		public ExtXdXDocFunction ExtXDoc
		{
			get
			{
				return extXDoc;
			}
			
			set
			{
				extXDoc = value;
			}
			
		}
		public ExtXdDateFunction ExtDate
		{
			get
			{
				return extDate;
			}
			
			set
			{
				extDate = value;
			}
			
		}
		public ExtXdUtilFunction ExtUtil
		{
			get
			{
				return extUtil;
			}
			
			set
			{
				extUtil = value;
			}
			
		}
		public ExtXdMathFunction ExtMath
		{
			get
			{
				return extMath;
			}
			
			set
			{
				extMath = value;
			}
			
		}
		public ExtMsxslFunction ExtMsxsl
		{
			get
			{
				return extMsxsl;
			}
			
			set
			{
				extMsxsl = value;
			}
			
		}
		public ExtIpAppFunction ExtIpApp
		{
			get
			{
				return extIpApp;
			}
			
			set
			{
				extIpApp = value;
			}
			
		}
		public ExtXdExtensionFunction ExtExtension
		{
			get
			{
				return extExtension;
			}
			
			set
			{
				extExtension = value;
			}
			
		}
		/// <summary>
		/// These are created by field initializers, which run before the constructor body, so both
		/// exist even though the constructor never mentions them.
		/// </summary>
		private FormLogger logger = new FormLogger();
		private Hashtable psviTable = new Hashtable();
		
		/// <summary>
		/// Only these eleven collections are created here. The other lists and tables, such as
		/// ListIdList, ConditionFormatList, CodeNodeTable, ParamTable and the BASE64 node tables,
		/// start null, so callers must assign them before adding to them.
		/// </summary>
		public Form()
		{
			schemaValiResult = JetConstant.DATAVALI_NOTHING;
			fieldList = new System.Collections.ArrayList();
			piFieldList = new System.Collections.ArrayList();
			modalMessageList = new System.Collections.ArrayList();
			dataAdapterTable = new System.Collections.Hashtable();
			dataTable = new System.Collections.Hashtable();
			unloadDataObjectList = new System.Collections.ArrayList();
			unauthorizedConnectionList = new System.Collections.ArrayList();
			loginConnectionList = new System.Collections.ArrayList();
			datePickerIdList = new System.Collections.ArrayList();
			textAreaIdList = new System.Collections.ArrayList();
			fieldErrorList = new System.Collections.ArrayList();
		}
		public string ExportedPrintableHtml
		{
			get
			{
				return exportedPrintableHtml;
			}
			set
			{
				exportedPrintableHtml = value;
			}
			
		}
		/// <summary>
		/// Calls a public method of the manifest's managed model by name and returns its result. It
		/// returns null when the manifest has no managed assembly or no method has that name. A
		/// void method also yields null, since MethodInfo.Invoke returns null for it.
		/// </summary>
		public System.Object CallManagedCodeMethod(System.String methodName, System.Object[] parameters)
		{
			ManagedAssembly managedAssembly = this.Manifest.ManagedAssembly;
			// Without a managed assembly the call does nothing and returns null rather than
			// raising an error.
			if (managedAssembly != null)
			{
				// The model is created once per form on first use and then cached in
				// ManagedCodeModel, so state kept in its fields survives between calls.
				if (ManagedCodeModel == null)
				{
					// CreateInstance looks up the model type by its full name in the root assembly
					// and builds it with the public parameterless constructor.
					ManagedCodeModel = managedAssembly.RootAssembly.CreateInstance(managedAssembly.ModelType.FullName);
				}
				System.Object obj = ManagedCodeModel;
				// GetMethods returns public methods only, including inherited ones, so a name such
				// as ToString also resolves.
				System.Reflection.MethodInfo[] methods = obj.GetType().GetMethods();
				
				foreach (System.Reflection.MethodInfo methodInfo in methods)
				{
					// Matching uses the exact, case-sensitive name only. With overloads, whichever
					// one GetMethods lists first is invoked, and the parameters must fit its
					// signature or Invoke throws.
					if (methodInfo.Name.Equals(methodName))
					{
						// An exception thrown inside the invoked method reaches the caller wrapped
						// in a TargetInvocationException.
						return methodInfo.Invoke(obj, parameters);
					}
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Returns the XML document of the first data object in the manifest whose name matches
		/// exactly and that has a file adapter, or null if there is none.
		/// </summary>
		public XmlDocument FindStaticXmlFileDataObjectDoc(string dataObjectName)
		{
			foreach( DataObject o in Manifest.DataObjectList )
			{
				// A same-named data object without a file adapter is skipped rather than ending
				// the search, so a later duplicate that has an adapter still wins.
				if( o.Name.Equals( dataObjectName ) && o.FileAdapter != null )
				{
					// The adapter's Doc is returned as stored, so the result can be null even when
					// a match is found, if no document was ever assigned.
					return o.FileAdapter.Doc;
				}
			}
			return null;
		}
	}
}
