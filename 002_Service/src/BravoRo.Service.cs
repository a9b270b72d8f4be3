/*
 * Holds the settings and callbacks that govern one run of form processing. These cover user role,
 * name and view, and flags for validation, read-only mode and pagination. They also cover
 * connection strings, export options, custom extension and data-source hooks, file storage and a
 * table of session values. Code inside the assembly raises the four events through the internal On
 * methods, and outside code subscribes to them. Most members are plain stored values; the
 * exception is ExportPrintableHtml4FF, whose setter also turns on ExportPrintableHtml. The two Set
 * methods add keyed entries to the session value table instead of keeping separate fields.
 */
using System;
using System.Collections;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service
{
    /// <summary>
    /// Callback signature for XmlDocumentCompletedEvent; subscribers receive the Form passed to
    /// OnXmlDocumentCompletedEvent.
    /// </summary>
    public delegate void XmlDocumentCompletedEventHanlder(Form form);
    public delegate void XmlDocumentReadyEventHandler(Form form);
    public delegate void TemplateFilesReadyEventHandler(Manifest manifest);
    /// <summary>
    /// Callback signature for DataObjectLoadErrorEvent: the form, the data object being loaded and
    /// the exception are handed to subscribers rather than thrown by OnDataObjectLoadErrorEvent.
    /// </summary>
    public delegate void DataObjectLoadErrorEventHandler(Form form, DataObject dataObject, Exception exception);
	/// <summary>
	/// A new instance starts with empty strings for the user fields, false for most flags, true for
	/// ReplaceBrowserContextMenu and DisplayMenuArrow, empty hashtables for variables, custom data
	/// sources and session values, and null for connection strings, storage and the extension hook.
	/// </summary>
	public class ObtaLioContext
	{
        private Hashtable variables=new Hashtable();

        private string userRole="";
        private string userName="";
        private string viewName="";
        private bool noValidation;
        private bool isReadonly;
        private bool paginationDisabled;

        private string dataFlowConnectionString;
        private string exportMht2File;
        private string templateConnectionString;
        private bool replaceBrowserContextMenu=true;
        private bool displayMenuArrow=true;
        /// <summary>
        /// customExtFunction, inlineFileStorage and resourceFileStorage have no default and stay
        /// null until a caller assigns them.
        /// </summary>
        private ICustomExtFunction customExtFunction;
        private Hashtable customDataSources=new Hashtable();

        private bool exportPrintableHtml;
        private bool exportPrintableHtml4FF;
        private bool exportPrintableHtmlWithPrintSetup;

        /// <summary>
        /// Keyed by JetConstant names; SetWebServiceUrl builds its key as
        /// WebServiceUrlValueKeyPrefix plus the service name, so each service gets its own entry.
        /// </summary>
        private Hashtable sessionValueTable=new Hashtable();
        private IInlineFileStorage inlineFileStorage;
        private IResourceFileStorage resourceFileStorage;
        private string webServiceCookie;
        private bool disableFormOpenRuleExceptQuery;

        public event XmlDocumentCompletedEventHanlder XmlDocumentCompletedEvent;
        public event XmlDocumentReadyEventHandler XmlDocumentReadyEvent;
        public event TemplateFilesReadyEventHandler TemplateFilesReadyEvent;
        public event DataObjectLoadErrorEventHandler DataObjectLoadErrorEvent;

        /// <summary>
        /// The null check is needed because invoking a delegate with no subscribers throws
        /// NullReferenceException; with subscribers, each runs synchronously on the caller's
        /// thread, and an exception from one propagates to the caller and skips later subscribers.
        /// </summary>
        internal void OnXmlDocumentCompletedEvent(Form form)
        {
            if(this.XmlDocumentCompletedEvent!=null)
            {
                this.XmlDocumentCompletedEvent(form);
            }
        }

        internal void OnXmlDocumentReadyEvent(Form form)
        {
            if (this.XmlDocumentReadyEvent != null)
            {
                this.XmlDocumentReadyEvent(form);
            }
        }

        internal void OnTemplateFilesReadyEvent(Manifest manifest)
        {
            if (this.TemplateFilesReadyEvent != null)
            {
                this.TemplateFilesReadyEvent(manifest);
            }
        }

        /// <summary>
        /// Same guard as the other On methods; when nobody subscribes, the load error is dropped
        /// here without being thrown.
        /// </summary>
        internal void OnDataObjectLoadErrorEvent(Form form, DataObject dataObject, Exception exception)
        {
            if (this.DataObjectLoadErrorEvent != null)
            {
                this.DataObjectLoadErrorEvent(form, dataObject, exception);
            }
        }
        public string UserRole
        {
            get
            {
                return userRole;
            }
            set
            {
                this.userRole=value;
            }
        }
        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                this.userName=value;
            }
        }
        public string ViewName
        {
            get
            {
                return viewName;
            }
            set
            {
                this.viewName=value;
            }
        }
        public bool NoValidation
        {
            get
            {
                return noValidation;
            }
            set
            {
                this.noValidation=value;
            }
        }
        public bool IsReadonly
        {
            get
            {
                return isReadonly;
            }
            set
            {
                this.isReadonly=value;
            }
        }
        public bool PaginationDisabled
        {
            get
            {
                return paginationDisabled;
            }
            set
            {
                this.paginationDisabled=value;
            }
        }

        /// <summary>
        /// The setter replaces the whole table, so references obtained earlier keep pointing at the
        /// old one; assigning null makes later reads return null.
        /// </summary>
        public Hashtable Variables
        {
            get
            {
                return variables;
            }
            set
            {
                this.variables=value;
            }
        }

        public string DataFlowConnectionString
        {
            get
            {
                return dataFlowConnectionString;
            }
            set
            {
                this.dataFlowConnectionString=value;
            }
        }

        public string ExportMht2File
        {
            get
            {
                return exportMht2File;
            }
            set
            {
                this.exportMht2File=value;
            }
        }

        public bool ReplaceBrowserContextMenu
        {
            get
            {
                return replaceBrowserContextMenu;
            }
            set
            {
                this.replaceBrowserContextMenu=value;
            }
        }

        public bool DisplayMenuArrow
        {
            get
            {
                return displayMenuArrow;
            }
            set
            {
                this.displayMenuArrow=value;
            }
        }

        public string TemplateConnectionString
        {
            get
            {
                return templateConnectionString;
            }
            set
            {
                this.templateConnectionString=value;
            }
        }

        public ICustomExtFunction CustomExtFunction
        {
            get
            {
                return customExtFunction;
            }
            set
            {
                customExtFunction=value;
            }
        }

        public Hashtable CustomDataSources
        {
            get
            {
                return customDataSources;
            }
            set
            {
                customDataSources=value;
            }
        }

        public bool ExportPrintableHtml
        {
            get
            {
                return exportPrintableHtml;
            }
            set
            {
                exportPrintableHtml=value;
            }
        }

        public bool ExportPrintableHtml4FF
        {
            get
            {
                return exportPrintableHtml4FF;
            }
            // Setting true forces ExportPrintableHtml to true as well, while setting false leaves
            // it as it was; for example, setting true then false leaves ExportPrintableHtml4FF
            // false but ExportPrintableHtml still true.
            set
            {
                exportPrintableHtml4FF=value;
                if(exportPrintableHtml4FF)
                {
                    exportPrintableHtml=true;
                }
            }
        }

        public bool ExportPrintableHtmlWithPrintSetup
        {
            get
            {
                return exportPrintableHtmlWithPrintSetup;
            }
            set
            {
                exportPrintableHtmlWithPrintSetup=value;
            }
        }

        /// <summary>
        /// Uses Hashtable.Add, so calling twice with the same service name throws
        /// ArgumentException; a null name concatenates as an empty string, giving the bare prefix
        /// as key.
        /// </summary>
        public void SetWebServiceUrl(string webServiceName, string url)
        {
            this.sessionValueTable.Add(JetConstant.WebServiceUrlValueKeyPrefix+webServiceName, url);
        }

        /// <summary>
        /// Also uses Add, under one fixed key, so only the first call per table succeeds and a
        /// second throws ArgumentException.
        /// </summary>
        public void SetReusedSessionIDForLocalWebService(string reusedSessionId)
        {
            this.sessionValueTable.Add(JetConstant.ReusedSessionIDForLocalWebServiceKey, reusedSessionId);
        }

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/microsoft.office.interop.infopath.semitrust.ixmlhttpsession.cookie.aspx
        /// </summary>
        public string WebServiceCookie
        {
            get
            {
                return webServiceCookie;
            }
            set
            {
                webServiceCookie=value;
            }
        }

        /// <summary>
        /// Both Set methods write to whichever table is current when they run; replacing it through
        /// this setter discards the earlier entries from this context's view.
        /// </summary>
        public Hashtable SessionValueTable
        {
            get
            {
                return sessionValueTable;
            }
            set
            {
                sessionValueTable=value;
            }
        }

        public IInlineFileStorage InlineFileStorage
        {
            get
            {
                return inlineFileStorage;
            }
            set
            {
                inlineFileStorage=value;
            }
        }

        public IResourceFileStorage ResourceFileStorage
        {
            get
            {
                return resourceFileStorage;
            }
            set
            {
                resourceFileStorage=value;
            }
        }

        public bool DisableFormOpenRuleExceptQuery
        {
            get
            {
                return disableFormOpenRuleExceptQuery;
            }
            set
            {
                disableFormOpenRuleExceptQuery=value;
            }
        }
	}
}
