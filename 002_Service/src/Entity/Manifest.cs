/*
 * Holds the parsed state of one form template as a mutable set of properties that other code fills
 * in and reads: configuration, the main XML document, views, schemas, data objects and adapters,
 * submit and query settings, resources and lookup tables. Its own logic is limited to view lookups
 * and a three-way switch for the form-fields cache. The view lookups fall back to DefaultView, so
 * ViewList and DefaultView must be assigned before any lookup runs. The view workers reach this
 * object through View.Manifest and read DataObjectList, XmlToEditList and FormConfiguration while
 * they rewrite a view.
 */
using System;
using BravoRo.Service.Util;
using System.Collections;
using System.Xml;
using System.Xml.Schema;

namespace BravoRo.Service.Entity
{
	/// <summary>
	/// Summary description for Manifest.
	/// </summary>
	public class Manifest
	{
		/// <summary>
		/// Each instance starts with a fresh GUID string as its identifier, and the Id setter can
		/// replace it.
		/// </summary>
		private string id = Guid.NewGuid().ToString();
		private ObtaLioContext jetContext;
		private XSNConfig xsnConfig;
		private ArrayList cabFileList;
		private XmlDocument doc;
		private ArrayList viewList;
		private View defaultView;
		private Template template;
		private SchemaDef rootSchemaDef = null;
		private ArrayList schemaDefList;
		private CABFile cabFile;
		private ArrayList xmlToEditList;
		private string xsfPrefix;
		private NamespaceResolver nsResolver;
		private System.Xml.Schema.XmlSchemaCollection schemaCollection;
		private System.Xml.Schema.XmlSchemaSet schemaSet;
		private System.Collections.ArrayList errorConditionList;
		private string solutionFormatVersion;
		private Upgrade upgrade;
		private System.Collections.ArrayList domEventHandlerList;
		private ArrayList handlerObjectList;
		private string md5;
		private string publishUrl;
		private ImageURI imageUri;
		private ArrayList dataObjectList;
		private ArrayList dataAdapterList;
		private ArrayList calculatedFieldList;
		private XmlDocument queryXsltTempDoc;
		private Query query;
		private Submit submit;
		private VersionCode solutionVersion;
		private VersionCode productVersion;
		private System.Collections.ArrayList schemaLinkList;
		private OnLoad onLoad;
		private Roles roles;
		private ArrayList conditionFormatTestList;
		private string folder;
		private ManagedAssembly managedAssembly;
		private ScriptSource scriptSource;
		private ImportParameters importParameters;
		private FormConfiguration formConfiguration;
		private bool isADOSubmit;
		private string resourceFolderPath;
		private string resourceFolderName;
		private ArrayList taskPaneList;
		private Hashtable nillableSchemaTypeTable;
		private Hashtable nonNillableBASE64SchemaTypeTable;
		private XmlDocument dataFlowConfigurationDoc;
		private object dataFlowConfiguration;
		private ArrayList importParameterList;
		private ArrayList hyperlinkList;
		private ArrayList htmlScriptList;
		private ArrayList refreshDefaultValueNodeNameList;
		private ArrayList customDSNames;
		private System.Collections.ArrayList htmlOnChangeList;
		private System.Collections.ArrayList xhtmlElementNameList;
		private string nonProofingNodeNameArrays;
		private Hashtable pngInfoTable;
		private Hashtable exiInfoTable;
		private ArrayList htmlOnClickList;
		/// <summary>
		/// Three-way switch read by FormFieldsCacheEnabled: 0, the default for a new instance,
		/// defers to configuration, 1 forces the cache on, and any other value forces it off.
		/// </summary>
		private int formFieldsCacheValue;
		private String xsf2Prefix;
		private String xsf3Prefix;
		private String relativeUrlBase;

		public ImageURI ImageUri
		{
			get
			{
				return imageUri;
			}
			set
			{
				this.imageUri = value;
			}
		}

		public string MD5
		{
			get
			{
				return this.md5;
			}
			set
			{
				this.md5 = value;
			}
		}

		public string PublishUrl
		{
			get
			{
				return this.publishUrl;
			}
			set
			{
				this.publishUrl = value;
			}
		}

		public ArrayList DomEventHandlerList
		{
			get
			{
				return this.domEventHandlerList;
			}
			set
			{
				this.domEventHandlerList = value;
			}
		}

		public ArrayList HandlerObjectList
		{
			get
			{
				return this.handlerObjectList;
			}
			set
			{
				this.handlerObjectList = value;
			}
		}

		public string SolutionFormatVersion
		{
			get
			{
				return this.solutionFormatVersion;
			}
			set
			{
				this.solutionFormatVersion = value;
			}
		}

		public Upgrade Upgrade
		{
			get
			{
				return this.upgrade;
			}
			set
			{
				this.upgrade = value;
			}
		}

		public VersionCode SolutionVersion
		{
			get
			{
				return this.solutionVersion;
			}
			set
			{
				this.solutionVersion = value;
			}
		}

		public VersionCode ProductVersion
		{
			get
			{
				return this.productVersion;
			}
			set
			{
				this.productVersion = value;
			}
		}

		public System.Collections.ArrayList ErrorConditionList
		{
			get
			{
				return this.errorConditionList;
			}
			set
			{
				this.errorConditionList = value;
			}
		}

		public System.Xml.Schema.XmlSchemaCollection SchemaCollection
		{
			get
			{
				return this.schemaCollection;
			}
			set
			{
				this.schemaCollection = value;
			}
		}

		public System.Xml.Schema.XmlSchemaSet SchemaSet
		{
			get
			{
				return this.schemaSet;
			}
			set
			{
				this.schemaSet = value;
			}
		}
		public ArrayList SchemaDefList
		{
			get
			{
				return schemaDefList;
			}
			set
			{
				this.schemaDefList = value;
			}
		}

		public string XsfPrefix
		{
			get
			{
				return this.xsfPrefix;
			}
			set
			{
				this.xsfPrefix = value;
			}
		}

		public NamespaceResolver NsResolver
		{
			get
			{
				return this.nsResolver;
			}
			set
			{
				this.nsResolver = value;
			}
		}

		public SchemaDef RootSchemaDef
		{
			get
			{
				return this.rootSchemaDef;
			}
			set
			{
				this.rootSchemaDef = value;
			}
		}

		public XSNConfig XSNConfig
		{
			get
			{
				return this.xsnConfig;
			}
			set
			{
				this.xsnConfig = value;
			}
		}

		/// <summary>
		/// The span worker scans these entries when it links a multi-select list box. It matches on
		/// ViewContext, Item and ViewName and writes MultiSelectListBoxRef back onto the matching
		/// entry, so the list must be filled before views are formatted.
		/// </summary>
		public ArrayList XmlToEditList
		{
			get
			{
				return this.xmlToEditList;
			}
			set
			{
				this.xmlToEditList = value;
			}
		}

		public CABFile CabFile
		{
			get
			{
				return this.cabFile;
			}
			set
			{
				this.cabFile = value;
			}
		}

		public ArrayList CabFileList
		{
			get
			{
				return this.cabFileList;
			}
			set
			{
				this.cabFileList = value;
			}
		}

		public Template Template
		{
			get
			{
				return this.template;
			}
			set
			{
				this.template = value;
			}
		}

		/// <summary>
		/// Every view lookup except getViewByName returns this view, or reads its Id, when nothing
		/// matches, so it must be set before those lookups are used.
		/// </summary>
		public View DefaultView
		{
			get
			{
				return this.defaultView;
			}
			set
			{
				this.defaultView = value;
			}
		}

		/// <summary>
		/// The lookup methods below search this list in order and the first match wins, so a
		/// duplicate id or name makes the later views unreachable by it.
		/// </summary>
		public ArrayList ViewList
		{
			get
			{
				return this.viewList;
			}
			set
			{
				this.viewList = value;
			}
		}

		public XmlDocument Doc
		{
			get
			{
				return this.doc;
			}
			set
			{
				this.doc = value;
			}
		}

		/// <summary>
		/// The namespace worker casts every entry to DataObject while formatting a view, so the
		/// list must not be null by then. Entries without a web service adapter input are skipped.
		/// </summary>
		public ArrayList DataObjectList
		{
			get
			{
				return dataObjectList;
			}
			set
			{
				this.dataObjectList = value;
			}
		}

		public ArrayList DataAdapterList
		{
			get
			{
				return this.dataAdapterList;
			}
			set
			{
				this.dataAdapterList = value;
			}
		}

		public ArrayList CalculatedFieldList
		{
			get
			{
				return this.calculatedFieldList;
			}
			set
			{
				this.calculatedFieldList = value;
			}
		}

		public XmlDocument QueryXsltTempDoc
		{
			get
			{
				return this.queryXsltTempDoc;
			}
			set
			{
				this.queryXsltTempDoc = value;
			}
		}

		public Query Query
		{
			get
			{
				return this.query;
			}
			set
			{
				this.query = value;
			}
		}

		public Submit Submit
		{
			get
			{
				return this.submit;
			}
			set
			{
				this.submit = value;
			}
		}

		public System.Collections.ArrayList SchemaLinkList
		{
			get
			{
				return this.schemaLinkList;
			}
			set
			{
				this.schemaLinkList = value;
			}
		}

		public OnLoad OnLoad
		{
			get
			{
				return this.onLoad;
			}
			set
			{
				this.onLoad = value;
			}
		}

		public Roles Roles
		{
			get
			{
				return this.roles;
			}
			set
			{
				this.roles = value;
			}
		}

		public System.Collections.ArrayList ConditionFormatTestList
		{
			get
			{
				return this.conditionFormatTestList;
			}
			set
			{
				this.conditionFormatTestList = value;
			}
		}

		public string Folder
		{
			get
			{
				return this.folder;
			}
			set
			{
				this.folder = value;
			}
		}
		public ManagedAssembly ManagedAssembly
		{
			get
			{
				return this.managedAssembly;
			}
			set
			{
				this.managedAssembly = value;
			}
		}
		public ScriptSource ScriptSource
		{
			get
			{
				return this.scriptSource;
			}
			set
			{
				this.scriptSource = value;
			}
		}

		public ImportParameters ImportParameters
		{
			get
			{
				return this.importParameters;
			}
			set
			{
				this.importParameters = value;
			}
		}

		/// <summary>
		/// The span worker asks this object whether each bound control is a password field, so it
		/// must be set before the spans of any view are formatted.
		/// </summary>
		public FormConfiguration FormConfiguration
		{
			get
			{
				return this.formConfiguration;
			}
			set
			{
				this.formConfiguration = value;
			}
		}
		public XmlDocument DataFlowConfigurationDoc
		{
			get
			{
				return this.dataFlowConfigurationDoc;
			}
			set
			{
				this.dataFlowConfigurationDoc = value;
			}
		}
		public object DataFlowConfiguration
		{
			get
			{
				return this.dataFlowConfiguration;
			}
			set
			{
				this.dataFlowConfiguration = value;
			}
		}

		public bool IsADOSubmit
		{
			get
			{
				return this.isADOSubmit;
			}
			set
			{
				this.isADOSubmit = value;
			}
		}

		public string ResourceFolderPath
		{
			get
			{
				return this.resourceFolderPath;
			}
			set
			{
				this.resourceFolderPath = value;
			}
		}

		public string ResourceFolderName
		{
			get
			{
				return this.resourceFolderName;
			}
			set
			{
				this.resourceFolderName = value;
			}
		}

		public ArrayList TaskPaneList
		{
			get
			{
				return this.taskPaneList;
			}
			set
			{
				this.taskPaneList = value;
			}
		}

		public Hashtable NillableSchemaTypeTable
		{
			get
			{
				return this.nillableSchemaTypeTable;
			}
			set
			{
				this.nillableSchemaTypeTable = value;
			}
		}

		public Hashtable NonNillableBASE64SchemaTypeTable
		{
			get
			{
				return this.nonNillableBASE64SchemaTypeTable;
			}
			set
			{
				this.nonNillableBASE64SchemaTypeTable = value;
			}
		}

		public System.Collections.ArrayList XhtmlElementNameList
		{
			get
			{
				return this.xhtmlElementNameList;
			}
			set
			{
				this.xhtmlElementNameList = value;
			}
		}

		public string NonProofingNodeNameArrays
		{
			get
			{
				return this.nonProofingNodeNameArrays;
			}
			set
			{
				this.nonProofingNodeNameArrays = value;
			}
		}

		public Hashtable PNGInfoTable
		{
			get
			{
				return this.pngInfoTable;
			}
			set
			{
				this.pngInfoTable = value;
			}
		}

		public Hashtable EXIInfoTable
		{
			get
			{
				return this.exiInfoTable;
			}
			set
			{
				this.exiInfoTable = value;
			}
		}

		public System.Collections.ArrayList HtmlOnClickList
		{
			get
			{
				return htmlOnClickList;
			}
			set
			{
				htmlOnClickList = value;
			}
		}
		/// <summary>
		/// With the stored value 0 the answer comes from ConfigUtil.EnableFormFieldsCache, with 1
		/// it is true, and with anything else, for example 2 or -1, it is false.
		/// </summary>
		public bool FormFieldsCacheEnabled
		{
			get
			{
				if(this.formFieldsCacheValue == 0)
				{
					return ConfigUtil.EnableFormFieldsCache();
				}
				else if(this.formFieldsCacheValue == 1)
				{
					return true;
				}
				return false;
			}			
		}
		/// <summary>
		/// Sets the raw switch read by FormFieldsCacheEnabled. Passing 0 restores the configuration
		/// default.
		/// </summary>
		public void SetFormFieldsCacheValue(int value)
		{
			this.formFieldsCacheValue = value;
		}

		public string RelativeUrlBase
		{
			get
			{
				return relativeUrlBase;
			}
			set
			{
				this.relativeUrlBase = value;
			}
		}

		public String Xsf2Prefix
		{
			get { return this.xsf2Prefix; }
			set { this.xsf2Prefix = value; }
		}

		public String Xsf3Prefix
		{
			get { return this.xsf3Prefix; }
			set { this.xsf3Prefix = value; }
		}

		/// <summary>
		/// Defaults to the GUID generated when the manifest is created. Assigning a value replaces
		/// it, and nothing here checks the new value for uniqueness.
		/// </summary>
		public string Id
		{
			get
			{
				return id;
			}
			set
			{
				this.id = value;
			}
		}

		public ObtaLioContext JetContext
		{
			get
			{
				return this.jetContext;
			}
			set
			{
				this.jetContext = value;
			}
		}

		public ArrayList ImportParameterList
		{
			get
			{
				return this.importParameterList;
			}
			set
			{
				this.importParameterList = value;
			}
		}

		public ArrayList HyperlinkList
		{
			get
			{
				return this.hyperlinkList;
			}
			set
			{
				this.hyperlinkList = value;
			}
		}

		public ArrayList HtmlScriptList
		{
			get
			{
				return this.htmlScriptList;
			}
			set
			{
				this.htmlScriptList = value;
			}
		}

		public System.Collections.ArrayList HtmlOnChangeList
		{
			get
			{
				return htmlOnChangeList;
			}
			set
			{
				htmlOnChangeList = value;
			}
		}

		public ArrayList RefreshDefalutValueNodeNameList
		{
			get
			{
				return this.refreshDefaultValueNodeNameList;
			}
			set
			{
				this.refreshDefaultValueNodeNameList = value;
			}
		}

		public ArrayList CustomDSNames
		{
			get
			{
				return this.customDSNames;
			}
			set
			{
				this.customDSNames = value;
			}
		}

        /// <summary>
        /// xsnConfig must be non-null because its WebContext is read at once to build the initial
        /// ImageUri. Every list, table and document field stays null until a caller assigns it.
        /// </summary>
        public Manifest(XSNConfig xsnConfig)
        {
            this.xsnConfig = xsnConfig;
            this.imageUri = new ImageURI(this.xsnConfig.WebContext);
        }

		/// <summary>
		/// Trims the id before searching, so " view2 " matches a view whose Id is "view2". The
		/// comparison is ordinal and case-sensitive. A null id, or an id that matches no view,
		/// yields DefaultView rather than null. ViewList must be set whenever the id is non-null.
		/// </summary>
		public View getView(string viewId)
		{
			if (viewId == null)
			{
				return defaultView;
			}
			viewId = viewId.Trim();
			foreach(View v in viewList)
			{
				if(v.Id.Equals(viewId))
				{
					return v;
				}
			}
			return defaultView;
		}

		/// <summary>
		/// Matches the name exactly and without trimming. A null or unknown name returns
		/// DefaultView.Id, so a miss looks the same as a request for the default view.
		/// </summary>
		public string getViewId(string viewName)
		{
			if (viewName == null)
			{
				return defaultView.Id;
			}
			foreach(View v in viewList)
			{
				if(v.Name.Equals(viewName))
				{
					return v.Id;
				}
			}
			return defaultView.Id;
		}

		/// <summary>
		/// First finds the view with exactly this id that has a PrintView set, then searches the
		/// list again for a view whose Name equals that PrintView value. For example, if view1 has
		/// PrintView "Print Layout" and view3 is named "Print Layout", the call for "view1" returns
		/// view3's id.
		/// </summary>
		public string getPrintViewId(string viewId)
		{
			if (viewId == null)
			{
				return defaultView.Id;
			}
			foreach(View v in viewList)
			{
				if(v.Id.Equals(viewId) && v.PrintView != null)
				{
					// The inner search compares names, not ids. If no view carries that name, the
					// outer loop carries on and the method ends at DefaultView.Id.
					foreach(View view in viewList)
					{
						if(view.Name.Equals(v.PrintView))
						{
							return view.Id;
						}
					}
				}
			}
			// Reached for a null id, an unknown id, a view with no PrintView, or a PrintView name
			// that no view has.
			return defaultView.Id;
		}

		/// <summary>
		/// Unlike the other lookups, a miss returns null instead of DefaultView, so callers must
		/// check the result. A null name also returns null, because Equals(null) is false.
		/// </summary>
		public View getViewByName(string viewName)
		{
			foreach(View v in viewList)
			{
				if(v.Name.Equals(viewName))
				{
					return v;
				}
			}
			return null;
		}
	}
}
