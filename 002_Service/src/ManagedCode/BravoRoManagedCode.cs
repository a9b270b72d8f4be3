/*
 * Adapts the service's Form and Manifest objects to the InfoPath SemiTrust interfaces, so form
 * code written against those interfaces can run in this service. VersionUpgradeEvent and Solution
 * expose version and publish data: the document version is passed in, and the solution version is
 * read from the manifest. Application holds one Form and uses it as shared state. RunClientCode
 * and RunClientCodeOnly record requests on it, and the session cache methods round-trip XML
 * through it via FormSession. TaskPane and RuleAction are plain property holders that carry data
 * and run no logic.
 */
using System;
using System.Collections;
using System.Data.Common; 
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Security.Principal;
using System.Security.Cryptography;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.ManagedCode
{
	/// <summary>
	/// Event argument for a version upgrade. DocumentVersion comes from the VersionCode given to
	/// the constructor, and SolutionVersion comes from the form's manifest. A mismatch between the
	/// two is therefore visible to the handler.
	/// </summary>
	public class VersionUpgradeEvent : Microsoft.Office.Interop.InfoPath.SemiTrust.VersionUpgradeEvent
	{
		private Microsoft.Office.Interop.InfoPath.SemiTrust.XDocument xDocument;
		/// <summary>
		/// Starts false and is only changed by a caller through ReturnStatus.
		/// </summary>
		private bool returnStatus;
		private Form form;
		private VersionCode version;

		public VersionUpgradeEvent(Microsoft.Office.Interop.InfoPath.SemiTrust.XDocument xDoc, Form frm, VersionCode ver)
		{
			xDocument = xDoc;
			form = frm;
			version = ver;
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.XDocument XDocument
		{
			get{return xDocument;}
		}

		public bool ReturnStatus
		{
			get{return returnStatus;}
			set{returnStatus = value;}
		}

		public string DocumentVersion
		{
			get{return version.Value();}
		}

		public string SolutionVersion
		{
			get{return form.Manifest.SolutionVersion.Value();}
		}
	}

	/// <summary>
	/// Exposes the manifest as a SemiTrust Solution; every member reads straight from the Manifest
	/// given at construction.
	/// </summary>
	public class Solution: SolutionObject, Microsoft.Office.Interop.InfoPath.SemiTrust.Solution
	{
		private Manifest manifest;

		public Solution(Manifest mani)
		{
			manifest = mani;
		}

		public IXMLDOMDocument DOM
		{
			// Calls createXMLDocument on every read over the manifest's document and resolver,
			// passing null as the form argument.
			get{return XMLDocument.createXMLDocument(null, manifest.Doc, manifest.NsResolver);}
		}

		public string URI
		{
			get{return manifest.PublishUrl;}
		}

		public string Version
		{
			get{return manifest.SolutionVersion.Value();}
		}

		public string PackageURL
		{
			get{return "";}
		}
	}

	/// <summary>
	/// Application object handed to form code. Everything with an effect goes through the Form
	/// given to the second constructor.
	/// </summary>
	public class Application: Microsoft.Office.Interop.InfoPath.SemiTrust.Application, Microsoft.Office.Interop.InfoPath.SemiTrust._Application2
	{
		private Form form;
		private WindowObject activeWindow;
		private User user;

		/// <summary>
		/// Leaves form, activeWindow and user null. RunClientCode, RunClientCodeOnly,
		/// PaginationDisabled and the cache methods then throw NullReferenceException, and
		/// ActiveWindow and User return null.
		/// </summary>
		public Application()
		{
		}

		public Application(Form frm)
		{
			form = frm;
			// The window and user objects are created once per Application, so repeated reads of
			// ActiveWindow or User return the same instances.
			activeWindow = new WindowObject(form);
			user = new User();
		}

		public Microsoft.Office.Interop.InfoPath.SemiTrust.WindowObject ActiveWindow
		{
			get{return activeWindow;}
		}

		public UserObject User
		{
			get{return user;}
		}

		/// <summary>
		/// From here through XDocuments, members do no work: getters return fixed values (null,
		/// false, 0 or xdOffline), and setters drop the value they receive.
		/// </summary>
		public void CacheSolution(string bstrSolutionURI)
		{}

		public string FormatString(object varInput, string bstrCategory, string bstrOptions)
		{
			return null;
		}

		public bool IsDestinationReachable(string bstrDestination)
		{
			return false;
		}

		public object LanguageSettings
		{
			get{return null;}
			set{}
		}

		public XdMachineOnlineState MachineOnlineState
		{
			get{return XdMachineOnlineState.xdOffline;}
			set{}
		}

		public string Name
		{
			get{return null;}
			set{}
		}

		public object NewADODBConnection()
		{
			return null;
		}

		public object NewADODBRecordset()
		{
			return null;
		}

		public void Quit(bool bForce)
		{}

		public void RegisterSolution(string bstrSolutionURL, string bstrBehavior)
		{}

		public void UnregisterSolution(string bstrSolutionURI)
		{}

		public int UsableHeight
		{
			get{return 0;}
			set{}
		}
		
		public int UsableWidth
		{
			get{return 0;}
			set{}
		}

		public string Version
		{
			get{return null;}
			set{}
		}

		public WindowsCollection Windows
		{
			get{return null;}
			set{}
		}

		public XDocumentsCollection XDocuments
		{
			get{return null;}
			set{}
		}	 

		public bool ObtaLioService
		{
			get{return true;}
		}
	
		public void RunClientCode(string clientCode)
		{
			// The list is created on first use, so the form carries no list until some client code
			// is queued. Entries keep call order, and duplicates are kept.
			if(form.ClientCodeList == null)
				form.ClientCodeList = new ArrayList();
			form.ClientCodeList.Add(clientCode);
		}

		public void RunClientCodeOnly()
		{
			// Only sets the flag to true; nothing in this class clears it again.
			form.RunClientCodeOnly = true;
		}

		public bool PaginationDisabled()
		{
			return form.JetContext.PaginationDisabled;
		}

		/// <summary>
		///  Cache XML document in session variable
		/// </summary>
		public void CacheXmlDocumentInSession(XmlDocument xmlDoc)
		{
			// The serialized text is stored on the form before FormSession.updateCacheXml is
			// handed the form to persist it.
			form.CacheXml = xmlDoc.OuterXml;
			FormSession.updateCacheXml(form);
		}

		/// <summary>
		///  Load XML document in session variable
		/// </summary>
		public XmlDocument LoadXmlDocumentInSession()
		{
			// The restore must come before LoadXml so that form.CacheXml holds the session copy.
			// Each call parses a new XmlDocument, so edits to the result reach the session only
			// through another CacheXmlDocumentInSession. An empty or malformed cached string makes
			// LoadXml throw XmlException.
			FormSession.restoreCacheXml(form);
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(form.CacheXml);
			return xmlDoc;
		}
	}

}

namespace BravoRo.Service.Entity
{

	public class TaskPane
	{
		private string caption;
		private string href;

		public string Caption
		{
			get{return caption;}
			set{caption = value;}
		}

		public string Href
		{
			get{return href;}
			set{href = value;}
		}
	}

	/// <summary>
	/// Describes one step of a rule. RuleActionType holds one of the codes below, and the remaining
	/// properties are independent, nullable slots.
	/// </summary>
	public class RuleAction
	{
		/// <summary>
		/// Codes 0 through 9 for RuleActionType. They are static fields, not constants, so they
		/// cannot serve as switch case labels.
		/// </summary>
		public static int iExitRuleSet = 0;
		public static int iDialogBoxMessage = 1;
		public static int iDialogBoxExpression = 2;
		public static int iAssignment = 3;
		public static int iSwitchView = 4;
		public static int iQueryAction = 5;
		public static int iSubmitAction = 6;
		public static int iCloseDocAction = 7;
		public static int iOpenNewDocumentAction = 8;
		public static int iChangeAdapterProperty = 9;

		private int ruleActionType;
		private string dialogBoxMessage;
		private string dialogBoxExpression;
		private string assignmentTargetField;
		private string assignmentExpression;
		private string switchViewId;
		private string submitDataAdapterName;
		private object submitDataAdapter;
		private string queryDataObjectName;
		private bool promptToSaveChanges;
		private string solutionURI;
		private string adapter;
		private string adapterProperty;
		private string expression;
		private QueryXslt queryXslt;

		public int RuleActionType
		{
			get{return ruleActionType;}
			set{ruleActionType = value;}
		}

		public string AssignmentExpression
		{
			get{return assignmentExpression;}
			set{assignmentExpression = value;}
		}

		public string DialogBoxExpression
		{
			get{return dialogBoxExpression;}
			set{dialogBoxExpression = value;}
		}

		public string DialogBoxMessage
		{
			get{return dialogBoxMessage;}
			set{dialogBoxMessage = value;}
		}

		public string AssignmentTargetField
		{
			get{return assignmentTargetField;}
			set{assignmentTargetField = value;}
		}

		public string SwitchViewId
		{
			get{return switchViewId;}
			set{switchViewId = value;}
		}

		public string SubmitDataAdapterName
		{
			get{return submitDataAdapterName;}
			set{submitDataAdapterName = value;}
		}

		public object SubmitDataAdapter
		{
			get{return submitDataAdapter;}
			set{submitDataAdapter = value;}
		}

		public string QueryDataObjectName
		{
			get{return queryDataObjectName;}
			set{queryDataObjectName = value;}
		}

		public bool PromptToSaveChanges
		{
			get{return promptToSaveChanges;}
			set{promptToSaveChanges = value;}
		}

		public string SolutionURI
		{
			get{return solutionURI;}
			set{solutionURI = value;}
		}

		public string Adapter
		{
			get{return adapter;}
			set{adapter = value;}
		}

		public string AdapterProperty
		{
			get{return adapterProperty;}
			set{adapterProperty = value;}
		}

		public string Expression
		{
			get{return expression;}
			set{expression = value;}
		}

		public QueryXslt QueryXslt
		{
			get{return queryXslt;}
			set{queryXslt = value;}
		}
	}


}
