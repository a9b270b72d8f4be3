/*
 * Holds the per-form settings read from a configuration file found in the form's manifest, and
 * answers lookups against them. parseFormConfiguration fills the private fields: it parses that
 * file, reads one element kind after another under the root, and stores the result on the
 * manifest. It then separately loads the data flow configuration document. Each list stays null
 * until its first element is read, so list properties can return null and the lookup methods treat
 * a null list as no match. After parsing, the view-switch and valid-view button setters and
 * LinkDataObjectCache are the members that change this state.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{

	//
	// BravoRo.Service.Util.FormConfiguration
	//
	public class FormConfiguration
	{
		/// <summary>
		/// Flags default to false and are set to true only by parseFormConfiguration.
		/// </summary>
		private bool noValidation = false;
		private bool noPostback = false;
		private bool enableScriptX = false;
		/// <summary>
		/// Names are stored trimmed and lowercased so IsDataObjectPageCache can compare them
		/// without regard to case.
		/// </summary>
		private ArrayList dataObjectPageCacheList;
		private ArrayList refreshAfterUpdateNodeList;
		private ArrayList passwordFieldList;
		private ArrayList validViewButtonList;
		private ArrayList validViewXmlToEditList;
		private ArrayList xmlToEditButtonList;
		private ArrayList validFormButtonList;
		private ArrayList noRefreshViewNodeList;
		private ArrayList contextValueList;
		private ArrayList clientScriptButtonList;
		private ArrayList dataObjectCacheList;
		private bool enableXDocumentDOM = false;
		private ArrayList openXmlCalculatedFieldTargetNodeList;
		/// <summary>
		/// FormConfig custom web service url
		/// </summary>		
		private ArrayList customWebServiceUrlList;

		/// <summary>
		/// Maps an xml-to-edit name, taken from the name attribute, to the message text read from
		/// CannotInsertSectionOrRowMessage elements.
		/// </summary>
		private Hashtable cannotInsertSectionOrRowMessageTable;
		/// <summary>
		/// CFVFileAdapter list
		/// </summary>
		private ArrayList cfvFileAdapterList;

		/// <summary>
		/// first query cache list
		/// </summary>
		private ArrayList firstQueryCacheList;
		/// <summary>
		/// view switch validation enable or not
		/// </summary>
		private bool _viewSwitchValiation = false;

		//--------------------------------------------------
		/// <summary>
		/// determine view switch validation enable or not 
		/// </summary>
		public bool ViewSwitchValiation
		{
			get
			{
				return this._viewSwitchValiation;
			}
			set
			{
				_viewSwitchValiation = value;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// get FormConfigFirstQueryCache
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public FormConfigFirstQueryCache GetFirstQueryCache(String name)
		{
			// Returns the first entry in config order whose DataSource equals name exactly, or
			// null when none does or no FirstQueryCache element was read.
			if (this.firstQueryCacheList != null)
			{
				foreach (FormConfigFirstQueryCache cfv in this.firstQueryCacheList)
				{
					if (cfv.DataSource.Equals(name))
					{
						return cfv;
					}
				}
			}
			return null;
		}

		//--------------------------------------------------
		/// <summary>
		/// Get FormConfigCFVFileAdapter
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public FormConfigCFVFileAdapter GetCFVFileAdapter(String name)
		{
			// Name matching is exact and case-sensitive, and the first configured adapter wins.
			if (this.cfvFileAdapterList != null)
			{
				foreach (FormConfigCFVFileAdapter cfv in this.cfvFileAdapterList)
				{
					if (cfv.Name.Equals(name))
					{
						return cfv;
					}
				}
			}
			return null;
		}

		//--------------------------------------------------
		/// <summary>
		/// node name is CFVFileAdapter source path target node name
		/// </summary>
		/// <param name="nodeName"></param>
		/// <returns></returns>
		public bool IsCFVFileAdapterSourcePathNode(String nodeName)
		{
			// Matches against each adapter's SourcePathTargetNodeName, not its Name, with an
			// exact, case-sensitive comparison.
			if (this.cfvFileAdapterList != null)
			{
				foreach (FormConfigCFVFileAdapter cfv in this.cfvFileAdapterList)
				{
					if (cfv.SourcePathTargetNodeName.Equals(nodeName))
					{
						return true;
					}
				}
			}
			return false;
		}

		//--------------------------------------------------
		public String GetCannotInsertSectionOrRowMessage(String xmlToEditName)
		{
			if (this.cannotInsertSectionOrRowMessageTable != null)
			{
				// Hashtable returns null for an absent key, so a name without a configured message
				// yields null, the same as when no messages exist.
				return this.cannotInsertSectionOrRowMessageTable[xmlToEditName] as String;
			}
			return null;
		}

		//--------------------------------------------------
		public String GetCustomWebServiceUrl(String name)
		{
			if (this.customWebServiceUrlList == null)
			{
				return null;
			}
			foreach (FormConfigCustomWebServiceUrl cwsu in this.customWebServiceUrlList)
			{
				if (cwsu.Name.Equals(name))
				{
					// The config entry holds only a settings key; the URL itself is read through
					// ConfigUtil.GetSetting, so the result depends on the application settings at
					// the time of the call.
					return ConfigUtil.GetSetting(cwsu.Key);
				}
			}
			return null;
		}

		//--------------------------------------------------
		/// <summary>
		/// get open xml calculated field target node list
		/// </summary>
		public ArrayList OpenXmlCalculatedFieldTargetNodeList
		{
			get
			{
				return this.openXmlCalculatedFieldTargetNodeList;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// javascript document object model instead of xml document object model
		/// </summary>
		public bool EnableXDocumentDOM
		{
			get
			{
				return this.enableXDocumentDOM;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// get data object cache list
		/// </summary>
		public ArrayList DataObjectCacheList
		{
			get
			{
				return this.dataObjectCacheList;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// get the data object cache
		/// </summary>
		/// <param name="dataObject">Data Object</param>
		/// <returns>Null when the data object is not configed in data flow data object cache</returns>
		public FormConfigDataObjectCache GetDataObjectCache(DataObject dataObject)
		{
			if (this.dataObjectCacheList == null)
			{
				return null;
			}
			// Matches by the linked DataObject, not by name, so an entry is found only after
			// LinkDataObjectCache has attached that object; entries that were never linked have a
			// null DataObject and are skipped.
			foreach (FormConfigDataObjectCache cache in this.dataObjectCacheList)
			{
				if (cache.DataObject != null && cache.DataObject.Equals(dataObject))
				{
					return cache;
				}
			}
			return null;
		}

		//--------------------------------------------------
		/// <summary>
		/// link data object cache
		/// </summary>
		/// <param name="dataObject">Data Object</param>
		public void LinkDataObjectCache(DataObject dataObject)
		{
			if (this.dataObjectCacheList == null)
			{
				return;
			}
			// Binds the first cache entry whose name equals the data object's name and then stops;
			// a later entry with the same name stays unlinked, and a second call for another
			// object of that name replaces the link.
			foreach (FormConfigDataObjectCache cache in this.dataObjectCacheList)
			{
				if (cache.Name.Equals(dataObject.Name))
				{
					cache.DataObject = dataObject;
					break;
				}
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// Get client script button list which is an ArrayList object
		/// </summary>
		public ArrayList ClientScriptButtonList
		{
			get
			{
				return clientScriptButtonList;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// Get context value list which is an ArrayList object
		/// </summary>
		public ArrayList ContextValueList
		{
			get
			{
				return contextValueList;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// Find node in noRefreshViewNodeList
		/// </summary>
		/// <param name="node">XmlNode</param>
		/// <returns>Null if the node is not configed</returns>
		public NoRefreshViewNode findNoRefreshViewNode(XmlNode node)
		{
			if (this.noRefreshViewNodeList == null)
			{
				return null;
			}
			foreach (NoRefreshViewNode refreshViewNode in this.noRefreshViewNodeList)
			{
				// Example: an entry for node Item with parent Items matches an Item whose parent
				// is Items, while an entry with no parent name matches Item under any parent.
				// Entries are tried in config order and the first match is returned.
				if (refreshViewNode.NodeName.Equals(node.Name))
				{
					if (refreshViewNode.ParentNodeName==null || 
						refreshViewNode.ParentNodeName.Length<=0)
					{
						return refreshViewNode;
					}
					if (refreshViewNode.ParentNodeName.Equals(node.ParentNode.Name))
					{
						return refreshViewNode;
					}
				}
			}
			return null;
		}

		//--------------------------------------------------
		/// <summary>
		/// Get valid form button list which is an ArrayList object
		/// </summary>
		public ArrayList ValidFormButtonList
		{
			get
			{
				return validFormButtonList;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// Get xml to edit button list which is an ArrayList object
		/// </summary>
		public ArrayList XmlToEditButtonList
		{
			get
			{
				return xmlToEditButtonList;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// Get valid view button list which is an ArrayList objet
		/// </summary>
		public ArrayList ValidViewButtonList
		{
			get
			{
				return validViewButtonList;
			}
			set
			{
				validViewButtonList = value;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// Get valid view xml to edit list which is an ArrayList object
		/// </summary>
		public ArrayList ValidViewXmlToEditList
		{
			get
			{
				return validViewXmlToEditList;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// Determine whether it is a datoObject according to the dataObjectName is page cache or not
		/// </summary>
		/// <param name="dataObjectName">DataObject Name</param>
		/// <returns></returns>
		public bool IsDataObjectPageCache(String dataObjectName)
		{
			// Both sides are lowercased and the argument is also trimmed, so " Orders " matches an
			// entry read as ORDERS.
			if (dataObjectName != null && dataObjectPageCacheList != null)
			{
				String dName = dataObjectName.Trim().ToLower();
				foreach (String dNm in dataObjectPageCacheList)
				{
					if (dNm.ToLower().Equals(dName))
					{
						return true;
					}
				}
			}
			return false;
		}

		//--------------------------------------------------
		/// <summary>
		/// Determine wether it is a refresh after update node or not
		/// </summary>
		/// <param name="nodeName">node Name</param>
		/// <returns></returns>
		public bool IsRefreshAfterUpdateNode(String nodeName)
		{
			if (refreshAfterUpdateNodeList != null)
			{
				// Unlike the page-cache check, this comparison is case-sensitive and the argument
				// is not trimmed.
				foreach (String nodeNm in refreshAfterUpdateNodeList)
				{
					if (nodeNm.Equals(nodeName))
					{
						return true;
					}
				}
			}
			return false;
		}

		//--------------------------------------------------
		/// <summary>
		/// No validation. 
		/// If true then there is no validation. 
		/// If false then validate data DOM when valid form button is clicked.
		/// </summary>
		public bool NoValidation
		{
			get
			{
				return noValidation;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// No postback. 
		/// If true no postback when database is updated.
		/// If false postback when database is updated
		/// </summary>
		public bool NoPostback
		{
			get
			{
				return noPostback;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// Enable Microsoft Script Control or not
		/// </summary>
		public bool EnableScriptX
		{
			get
			{
				return enableScriptX;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// Determine whether the binding is a password field or not
		/// </summary>
		/// <param name="binding">Binding</param>
		/// <returns></returns>
		public bool IsPasswordField(String binding)
		{
			if (this.passwordFieldList != null)
			{
				// Exact comparison against the trimmed binding texts read from PasswordField
				// elements.
				foreach (String pfield in passwordFieldList)
				{
					if (pfield.Equals(binding))
					{
						return true;
					}
				}
			}
			return false;
		}

		//--------------------------------------------------
		/// <summary>
		/// Parse form config
		/// </summary>
		/// <param name="manifest">Manifest</param>
		public static void parseFormConfiguration(Manifest manifest)
		{
			// A configuration object is created and stored on the manifest even when the form has
			// no config file; in that case every flag is false and every list is null.
			FormConfiguration formConfig = new FormConfiguration();
			CABFile cabFile = CABFileFinder.lookupCABFile(manifest, "ObtaLioService.config");
			if (cabFile != null)
			{
				// Every query below is an absolute path under the document's root element, so
				// matching elements nested elsewhere are ignored; each element kind is read by its
				// own query, so the order of different kinds in the file does not matter.
				XmlDocument doc = DOMUtil.buildDoc(cabFile.ByteOutput);

				XmlNodeList dataObjectPageCacheNodeList = doc.SelectNodes("/ObtaLioService/DataObjectPageCache");
				foreach (XmlElement node in dataObjectPageCacheNodeList)
				{
					// This lazy creation, repeated for every list below, is why a list property is
					// null rather than empty when the file has no such element.
					if (formConfig.dataObjectPageCacheList == null)
					{
						formConfig.dataObjectPageCacheList = new ArrayList();
					}
					formConfig.dataObjectPageCacheList.Add(node.InnerText.Trim().ToLower());
				}

				XmlNodeList refreshAfterUpdateNodeList = doc.SelectNodes("/ObtaLioService/RefreshAfterUpdateNode");
				foreach (XmlElement node in refreshAfterUpdateNodeList)
				{
					if (formConfig.refreshAfterUpdateNodeList == null)
					{
						formConfig.refreshAfterUpdateNodeList = new ArrayList();
					}
					formConfig.refreshAfterUpdateNodeList.Add(node.InnerText.Trim());
				}

				XmlElement noValidationNode = (XmlElement)doc.SelectSingleNode("/ObtaLioService/NoValidation");
				if (noValidationNode != null)
				{
					String noValidation = noValidationNode.InnerText.Trim().ToLower();
					// The flag becomes true only for the text true, in any case and with any
					// surrounding whitespace; any other text, or a missing element, leaves it
					// false.
					if (noValidation.Equals("true"))
					{
						formConfig.noValidation = true;
					}
				}

				XmlElement noPostbackNode = (XmlElement)doc.SelectSingleNode("/ObtaLioService/NoPostback");
				if (noPostbackNode != null)
				{
					String noPostback = noPostbackNode.InnerText.Trim().ToLower();
					if (noPostback.Equals("true"))
					{
						formConfig.noPostback = true;
					}
				}

				XmlElement scriptXNode = (XmlElement)doc.SelectSingleNode("/ObtaLioService/ScriptX");
				if (scriptXNode != null)
				{
					String scriptX = scriptXNode.InnerText.Trim().ToLower();
					if (scriptX.Equals("true"))
					{
						formConfig.enableScriptX = true;
					}
				}

				XmlNodeList passwordFieldNodeList = doc.SelectNodes("/ObtaLioService/PasswordField");
				foreach (XmlElement node in passwordFieldNodeList)
				{
					if (formConfig.passwordFieldList == null)
					{
						formConfig.passwordFieldList = new ArrayList();
					}
					formConfig.passwordFieldList.Add(node.InnerText.Trim());
				}

				XmlNodeList validViewButtonNodeList = doc.SelectNodes("/ObtaLioService/ValidViewButton");
				foreach (XmlElement node in validViewButtonNodeList)
				{
					if (formConfig.validViewButtonList == null)
					{
						formConfig.validViewButtonList = new ArrayList();
					}
					formConfig.validViewButtonList.Add(node.InnerText.Trim());
				}

				XmlNodeList validViewXmlToEditNodeList = doc.SelectNodes("/ObtaLioService/ValidViewXmlToEdit");
				foreach (XmlElement node in validViewXmlToEditNodeList)
				{
					if (formConfig.validViewXmlToEditList == null)
					{
						formConfig.validViewXmlToEditList = new ArrayList();
					}
					formConfig.validViewXmlToEditList.Add(node.InnerText.Trim());
				}

				XmlNodeList xmlToEditNodeList = doc.SelectNodes("/ObtaLioService/XmlToEditButton");
				foreach (XmlElement node in xmlToEditNodeList)
				{
					if (formConfig.xmlToEditButtonList == null)
					{
						formConfig.xmlToEditButtonList = new ArrayList();
					}
					// The element text is the button id, and its xmlToEdit and action attributes
					// are copied as they are; XmlElement.GetAttribute gives an empty string for a
					// missing attribute.
					XmlToEditButton bz = new XmlToEditButton();
					bz.Id = node.InnerText.Trim();
					bz.XmlToEdit = node.GetAttribute("xmlToEdit");
					bz.Action = node.GetAttribute("action");
					formConfig.xmlToEditButtonList.Add(bz);
				}

				XmlNodeList validFormButtonNodeList = doc.SelectNodes("/ObtaLioService/ValidFormButton");
				foreach (XmlElement node in validFormButtonNodeList)
				{
					if (formConfig.validFormButtonList == null)
					{
						formConfig.validFormButtonList = new ArrayList();
					}
					FormConfigValidFormButton vfb = new FormConfigValidFormButton();
					vfb.parse(node);
					formConfig.validFormButtonList.Add(vfb);
				}

				XmlNodeList noRefreshViewNodeNodeList = doc.SelectNodes("/ObtaLioService/NoRefreshViewNode");
				foreach (XmlElement node in noRefreshViewNodeNodeList)
				{
					if (formConfig.noRefreshViewNodeList == null)
					{
						formConfig.noRefreshViewNodeList = new ArrayList();
					}
					// Node and parent names are read by parseElement; findNoRefreshViewNode treats
					// an empty parent name as matching any parent.
					NoRefreshViewNode refreshViewNode = new NoRefreshViewNode();
					refreshViewNode.parseElement(node);
					formConfig.noRefreshViewNodeList.Add(refreshViewNode);
				}

				XmlNodeList contextValueNodeList = doc.SelectNodes("/ObtaLioService/ContextValue");
				foreach (XmlElement node in contextValueNodeList)
				{
					if (formConfig.contextValueList == null)
					{
						formConfig.contextValueList = new ArrayList();
					}
					FormConfigContextValue contextValue = new FormConfigContextValue();
					// Scope must equal the Application, Session or Request constant exactly; any
					// other value, including a missing attribute, falls back to Context.
					String scope = node.GetAttribute("scope");
					if (scope != null && scope.Equals(FormConfigContextValue.Application))
					{
						contextValue.Scope = FormConfigContextValue.Application;
					}
					else if (scope != null && scope.Equals(FormConfigContextValue.Session))
					{
						contextValue.Scope = FormConfigContextValue.Session;
					}
					else if (scope != null && scope.Equals(FormConfigContextValue.Request))
					{
						contextValue.Scope = FormConfigContextValue.Request;
					}
					else
					{
						contextValue.Scope = FormConfigContextValue.Context;
					}
					// Key and path are copied as given, without trimming.
					contextValue.Key = node.GetAttribute("key");
					contextValue.Path = node.GetAttribute("path");
					String openTemplate = node.GetAttribute("openTemplate");
					// openTemplate defaults to true and becomes false only for the exact text
					// false, while openXml defaults to false and becomes true only for the exact
					// text true.
					if (openTemplate != null && openTemplate.Equals("false"))
					{
						contextValue.OpenTemplate = false;
					}
					else
					{
						contextValue.OpenTemplate = true;
					}
					String openXml = node.GetAttribute("openXml");
					if (openXml != null && openXml.Equals("true"))
					{
						contextValue.OpenXml = true;
					}
					else
					{
						contextValue.OpenXml = false;
					}
					formConfig.contextValueList.Add(contextValue);
				}

				XmlNodeList clientScriptButtonNodeList = doc.SelectNodes("/ObtaLioService/ClientScriptButton");
				foreach (XmlElement node in clientScriptButtonNodeList)
				{
					if (formConfig.clientScriptButtonList == null)
					{
						formConfig.clientScriptButtonList = new ArrayList();
					}
					FormConfigClientScriptButton btn = new FormConfigClientScriptButton();
					// The id comes from the Id attribute with a capital I; XML attribute names are
					// case-sensitive, so an attribute spelled id is not read.
					btn.Id = node.GetAttribute("Id");
					// The script code is the untrimmed inner text, so surrounding whitespace is
					// kept, unlike most other entries.
					btn.Code = node.InnerText;
					formConfig.clientScriptButtonList.Add(btn);
				}

				XmlNodeList dataObjectCacheNodeList = doc.SelectNodes("/ObtaLioService/DataObjectCache");
				foreach (XmlElement node in dataObjectCacheNodeList)
				{
					if (formConfig.dataObjectCacheList == null)
					{
						formConfig.dataObjectCacheList = new ArrayList();
					}
					// Entries start unlinked; LinkDataObjectCache later attaches the data object
					// whose name matches the name attribute.
					FormConfigDataObjectCache cache = new FormConfigDataObjectCache();
					cache.Key = node.GetAttribute("key");
					cache.Name = node.GetAttribute("name");
					cache.Refresh = node.GetAttribute("refresh");
					formConfig.dataObjectCacheList.Add(cache);
				}

				XmlElement edxmldomNode = (XmlElement)doc.SelectSingleNode("/ObtaLioService/EnableXDocumentDOM");
				// Unlike the other flags, this text is neither trimmed nor lowercased, so only the
				// exact text true enables it.
				if (edxmldomNode != null && edxmldomNode.InnerText.Equals("true"))
				{
					formConfig.enableXDocumentDOM = true;
				}

				XmlNodeList calFieldTargetNodeList = doc.SelectNodes("/ObtaLioService/OpenXmlCalculatedFieldTargetNode");
				foreach (XmlElement node in calFieldTargetNodeList)
				{
					if (formConfig.openXmlCalculatedFieldTargetNodeList == null)
					{
						formConfig.openXmlCalculatedFieldTargetNodeList = new ArrayList();
					}
					formConfig.openXmlCalculatedFieldTargetNodeList.Add(node.InnerText.Trim());
				}

				XmlNodeList cws = doc.SelectNodes("/ObtaLioService/CustomWebServiceUrl");
				foreach (XmlElement node in cws)
				{
					if (formConfig.customWebServiceUrlList == null)
					{
						formConfig.customWebServiceUrlList = new ArrayList();
					}
					// Each entry keeps a name and a settings key that GetCustomWebServiceUrl
					// resolves at lookup time.
					formConfig.customWebServiceUrlList.Add(new FormConfigCustomWebServiceUrl(node));
				}

				XmlNodeList cannotInsertSectionOrRowMessageNodeList = doc.SelectNodes("/ObtaLioService/CannotInsertSectionOrRowMessage");
				foreach (XmlElement node in cannotInsertSectionOrRowMessageNodeList)
				{
					if (formConfig.cannotInsertSectionOrRowMessageTable == null)
					{
						formConfig.cannotInsertSectionOrRowMessageTable = new Hashtable();
					}
					// Hashtable.Add throws ArgumentException when two elements share a name, which
					// ends the parse before the manifest receives its configuration.
					formConfig.cannotInsertSectionOrRowMessageTable.Add(node.GetAttribute("name"), node.InnerText.Trim());
				}

				XmlNodeList cfvNodeList = doc.SelectNodes("/ObtaLioService/CFVFileAdapter");
				foreach (XmlElement node in cfvNodeList)
				{
					if (formConfig.cfvFileAdapterList == null)
					{
						formConfig.cfvFileAdapterList = new ArrayList();
					}
					formConfig.cfvFileAdapterList.Add(new FormConfigCFVFileAdapter(node));
				}

				XmlNodeList firstQueryCacheNodeList = doc.SelectNodes("/ObtaLioService/FirstQueryCache");
				foreach (XmlElement node in firstQueryCacheNodeList)
				{
					if (formConfig.firstQueryCacheList == null)
					{
						formConfig.firstQueryCacheList = new ArrayList();
					}
					FormConfigFirstQueryCache fqc = new FormConfigFirstQueryCache();
					fqc.DataSource = node.GetAttribute("DataSource");
					// A missing or empty AbsoluteExpiration leaves the default; otherwise
					// double.Parse uses the current culture and throws FormatException for text
					// that is not a number, which ends the parse.
					string expiration = node.GetAttribute("AbsoluteExpiration");
					if (expiration != null && expiration.Length > 0)
					{
						fqc.AbsoluteExpiration = double.Parse(expiration);
					}
					formConfig.firstQueryCacheList.Add(fqc);
				}

				// The element name comes from ConfigUtil.LocalWSUrlKey at parse time; URLs are
				// stored trimmed and lowercased so IsLocalWSUrl can compare them without regard to
				// case.
				XmlNodeList localWSList = doc.SelectNodes("/ObtaLioService/" + ConfigUtil.LocalWSUrlKey());
				foreach (XmlElement node in localWSList)
				{
					if (formConfig.localWSUrlList == null)
					{
						formConfig.localWSUrlList = new ArrayList();
					}
					formConfig.localWSUrlList.Add(node.InnerText.Trim().ToLower());
				}
			}
			// Assigned only after every element kind has been read, so an exception during parsing
			// leaves the manifest's FormConfiguration unchanged.
			manifest.FormConfiguration = formConfig;

			CABFile dataFlowCABFile = CABFileFinder.lookupCABFile(manifest, "ObtaLioDataFlow.config");
			if (dataFlowCABFile != null)
			{
				// The data flow document is loaded independently of the form config file, and the
				// manifest's value is left as it was when that file is absent.
				manifest.DataFlowConfigurationDoc = DOMUtil.buildDoc(dataFlowCABFile.ByteOutput);
			}
		}

		/// <summary>
		/// Trimmed, lowercased URLs from the local web service elements; null until the first one
		/// is read.
		/// </summary>
		private ArrayList localWSUrlList;

		public bool IsLocalWSUrl(String url)
		{
			// The argument is lowercased but not trimmed before the exact comparison.
			url = url.ToLower();
			if (localWSUrlList != null)
			{
				foreach (String wurl in localWSUrlList)
				{
					if (wurl.Equals(url))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
