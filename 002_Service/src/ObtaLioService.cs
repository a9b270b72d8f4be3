/*
 * Static entry point for the form service. Registration, licensing, listing, removal and lookups
 * pass straight to XSNCache, and lookups are made by publish URL. Form calls build a parameter
 * Hashtable, copied from the request or filled with the XSN URI, a command constant, any XML and
 * ServiceAction. They hand it, with an ObtaLioContext, to FormManager.serviceForm. Most overloads
 * only set UserRole and ViewName on a new context and forward to the one overload that does the
 * work. Cache clearing deletes inline files from disk, then clears session state.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Web;

using BravoRo.Service.Util;
using BravoRo.Service.Entity;
using BravoRo.Service.Manager;
using BravoRo.Service.Worker;

namespace BravoRo.Service
{
	/// <summary>
	/// Summary description for ObtaLioService.
	/// </summary>
	public class ObtaLioService
	{
        public static string BuildVersion
        {
            get
            {
                return "2010.12.23";
            }
        }

        /// <summary>
        /// Action value stored under XDOC_PARAM_ACTION by each BuildForm worker overload. It is a
        /// mutable static, so changing it affects every later build in the process. ReloadForm and
        /// UpdateForm never add it themselves.
        /// </summary>
        public static string ServiceAction = "xdoc.aspx";

        /// <summary>
        /// Passes the key to XSNCache.license; nothing here checks it.
        /// </summary>
        public static void License(string licenseKey)
        {
            XSNCache.license(licenseKey);
        }

        /// <summary>
        /// Registers a template with a fresh context, no publish URL and an empty web context. It
        /// returns whatever string XSNCache.register gives back; the bool overloads treat that
        /// string as the MD5 hash and treat null as failure.
        /// </summary>
        public static String Register(HttpContext httpContext,
            byte[] xsnContent)
        {
            return XSNCache.register(httpContext, new ObtaLioContext(), null, xsnContent, "");
        }

        public static String Register(HttpContext httpContext,
            byte[] xsnContent,
            String webContext)
        {
            return XSNCache.register(httpContext, new ObtaLioContext(), null, xsnContent, webContext);
        }

        /// <summary>
        /// Registration with an explicit publish URL, reduced to a flag: true for any non-null
        /// hash, false for null.
        /// </summary>
        public static bool Register(HttpContext httpContext, 
            String publishUrl,
            byte[] xsnContent,
            String webContext)
        {
            String md5hash = XSNCache.register(httpContext, new ObtaLioContext(), publishUrl, xsnContent, webContext);
            if (md5hash == null) return false;
            return true;
        }

        /// <summary>
        /// Lets the caller supply the context, for example one with UserRole already set, instead
        /// of a new empty one.
        /// </summary>
        public static String Register(HttpContext httpContext,
            ObtaLioContext jetContext,
            byte[] xsnContent)
        {
            return XSNCache.register(httpContext, jetContext, null, xsnContent, "");
        }

        public static String Register(HttpContext httpContext,
            ObtaLioContext jetContext, 
            byte[] xsnContent,
            String webContext)
        {
            return XSNCache.register(httpContext, jetContext, null, xsnContent, webContext);
        }

        public static bool Register(HttpContext httpContext,
            ObtaLioContext jetContext, 
            String publishUrl,
            byte[] xsnContent,
            String webContext)
        {
            String md5hash = XSNCache.register(httpContext, jetContext, publishUrl, xsnContent, webContext);
            if (md5hash == null) return false;
            return true;
        }

        /// <summary>
        /// Passes a caller-supplied MD5 through to XSNCache.registerWithMD5; success is judged only
        /// by a non-null return.
        /// </summary>
        public static bool RegisterWithMD5(HttpContext httpContext,
            String publishUrl,
            byte[] xsnContent,
            String webContext,
            String md5
            )
        {
            String md5hash = XSNCache.registerWithMD5(httpContext, new ObtaLioContext(), publishUrl, xsnContent, webContext, md5);
            if (md5hash == null) return false;
            return true;
        }

        /// <summary>
        /// This and the lookups and removal below take a publish URL and delegate to XSNCache with
        /// no checks of their own.
        /// </summary>
        public static String GetMD5(string publishUrl)
        {
            return XSNCache.getXSNMD5(publishUrl);
        }

        public static String[] List()
        {
            return XSNCache.list();
        }

        public static void Remove(string publishUrl)
        {
            XSNCache.remove(publishUrl);
        }

        public static bool ContainsXSN(string publishUrl)
        {
            return XSNCache.containsXSN(publishUrl);
        }

        public static Manifest GetManifest(string publishUrl)
        {
            return XSNCache.getManifest(publishUrl);
        }

        /// <summary>
        /// The ReloadForm overloads differ only in how the context is made: empty, with UserRole
        /// set, or supplied by the caller.
        /// </summary>
        public static ObtaLioForm ReloadForm(HttpContext httpContext)
        {
            ObtaLioContext jetContext = new ObtaLioContext();
            return ReloadForm(httpContext, jetContext);
        }

        public static ObtaLioForm ReloadForm(HttpContext httpContext, String userRole)
        {
            ObtaLioContext jetContext = new ObtaLioContext();
            jetContext.UserRole = userRole;
            return ReloadForm(httpContext, jetContext);
        }

        /// <summary>
        /// Copies the request parameters, then adds the build-by-parameters command through
        /// HashtableUtil.addSafety. The request's own values, such as the XSN URI, reach
        /// serviceForm alongside it.
        /// </summary>
        public static ObtaLioForm ReloadForm(HttpContext httpContext, ObtaLioContext jetContext)
        {
            Hashtable paramTable = ParseParamTable(httpContext.Request);
            HashtableUtil.addSafety(paramTable, JetConstant.XDOC_PARAM_COMMAND, JetConstant.CMD_BUILD_BY_PARAMETERS);
            ObtaLioForm obtaLioForm = FormManager.serviceForm(httpContext, jetContext, paramTable);
            return obtaLioForm;
        }

        public static ObtaLioForm UpdateForm(HttpContext httpContext)
        {
            ObtaLioContext jetContext = new ObtaLioContext();
            return UpdateForm(httpContext, jetContext);
        }

        public static ObtaLioForm UpdateForm(HttpContext httpContext, String userRole)
        {
            ObtaLioContext jetContext = new ObtaLioContext();
            jetContext.UserRole = userRole;
            return UpdateForm(httpContext, jetContext);
        }

        /// <summary>
        /// Unlike ReloadForm, no command is added here. The request's parameters go to serviceForm
        /// as they are, so the command and all other values must come from the request itself.
        /// </summary>
        public static ObtaLioForm UpdateForm(HttpContext httpContext, ObtaLioContext jetContext)
        {
            Hashtable paramTable = ParseParamTable(httpContext.Request);
            ObtaLioForm obtaLioForm = FormManager.serviceForm(httpContext, jetContext, paramTable);
            return obtaLioForm;
        }

        /// <summary>
        /// Template-build overloads only fill UserRole and ViewName on a new context; unset fields
        /// keep what ObtaLioContext's constructor gives.
        /// </summary>
        public static ObtaLioForm BuildFormByTemplate(HttpContext httpContext,
            String publishUrl)
        {
            ObtaLioContext jetContext = new ObtaLioContext();
            return BuildFormByTemplate(httpContext, jetContext, publishUrl);
        }

        public static ObtaLioForm BuildFormByTemplate(HttpContext httpContext,
            String publishUrl, 
            String userRole)
        {
            ObtaLioContext jetContext = new ObtaLioContext();
            jetContext.UserRole = userRole;
            return BuildFormByTemplate(httpContext, jetContext, publishUrl);
        }

        public static ObtaLioForm BuildFormByTemplate(HttpContext httpContext,
            String publishUrl, 
            String userRole, 
            String viewName)
        {
            ObtaLioContext jetContext = new ObtaLioContext();
            jetContext.UserRole = userRole;
            jetContext.ViewName = viewName;
            return BuildFormByTemplate(httpContext, jetContext, publishUrl);
        }

        /// <summary>
        /// Swaps the argument order and forwards to the context-first overload, which does the
        /// work.
        /// </summary>
        public static ObtaLioForm BuildFormByTemplate(HttpContext httpContext,
            String publishUrl,
            ObtaLioContext jetContext)
        {
            return BuildFormByTemplate(httpContext, jetContext, publishUrl);
        }

        /// <summary>
        /// Builds a form from the registered template alone. The table carries only the XSN URI,
        /// the build-by-template command and ServiceAction, and no request parameters are read.
        /// </summary>
        public static ObtaLioForm BuildFormByTemplate(HttpContext httpContext,
            ObtaLioContext jetContext, 
            String publishUrl)
        {
            Hashtable paramTable = new Hashtable();
            HashtableUtil.addSafety(paramTable, JetConstant.XDOC_PARAM_XSN_URI, publishUrl);
            HashtableUtil.addSafety(paramTable, JetConstant.XDOC_PARAM_COMMAND, JetConstant.CMD_BUILD_BY_TEMPLATE);
            HashtableUtil.addSafety(paramTable, JetConstant.XDOC_PARAM_ACTION, ObtaLioService.ServiceAction);
            ObtaLioForm obtaLioForm = FormManager.serviceForm(httpContext, jetContext, paramTable);
            return obtaLioForm;
        }

        public static ObtaLioForm BuildFormByXML(HttpContext httpContext,
            String publishUrl,
            String xml)
        {
            ObtaLioContext jetContext = new ObtaLioContext();
            return BuildFormByXML(httpContext, jetContext, publishUrl, xml);
        }

        public static ObtaLioForm BuildFormByXML(HttpContext httpContext,
            String publishUrl,
            String xml,
            String userRole)
        {
            ObtaLioContext jetContext = new ObtaLioContext();
            jetContext.UserRole = userRole;
            return BuildFormByXML(httpContext, jetContext, publishUrl, xml);
        }

        public static ObtaLioForm BuildFormByXML(HttpContext httpContext, 
            String publishUrl, 
            String xml, 
            String userRole, 
            String viewName)
        {
            ObtaLioContext jetContext = new ObtaLioContext();
            jetContext.UserRole = userRole;
            jetContext.ViewName = viewName;
            return BuildFormByXML(httpContext, jetContext, publishUrl, xml);
        }

        /// <summary>
        /// Argument-order variant; forwards to the context-first overload below.
        /// </summary>
        public static ObtaLioForm BuildFormByXML(HttpContext httpContext, 
            String publishUrl, 
            String xml, 
            ObtaLioContext jetContext)
        {
            return BuildFormByXML(httpContext, jetContext, publishUrl, xml);
        }

        /// <summary>
        /// Same table as the template build plus the XML string under XDOC_PARAM_XML. The XML is
        /// passed on as text and is not parsed here.
        /// </summary>
        public static ObtaLioForm BuildFormByXML(HttpContext httpContext, 
            ObtaLioContext jetContext,
            String publishUrl,
            String xml)
        {
            Hashtable paramTable = new Hashtable();
            HashtableUtil.addSafety(paramTable, JetConstant.XDOC_PARAM_XSN_URI, publishUrl);
            HashtableUtil.addSafety(paramTable, JetConstant.XDOC_PARAM_COMMAND, JetConstant.CMD_BUILD_BY_XML);
            HashtableUtil.addSafety(paramTable, JetConstant.XDOC_PARAM_XML, xml);
            HashtableUtil.addSafety(paramTable, JetConstant.XDOC_PARAM_ACTION, ObtaLioService.ServiceAction);
            ObtaLioForm obtaLioForm = FormManager.serviceForm(httpContext, jetContext, paramTable);
            return obtaLioForm;
        }

        public static ObtaLioForm BuildFormByMerger(HttpContext httpContext, 
            String publishUrl, 
            String[] xmls)
        {
            ObtaLioContext jetContext = new ObtaLioContext();
            return BuildFormByMerger(httpContext, jetContext, publishUrl, xmls);
        }

        public static ObtaLioForm BuildFormByMerger(HttpContext httpContext, 
            String publishUrl, 
            String[] xmls, 
            String userRole)
        {
            ObtaLioContext jetContext = new ObtaLioContext();
            jetContext.UserRole = userRole;
            return BuildFormByMerger(httpContext, jetContext, publishUrl, xmls);
        }

        public static ObtaLioForm BuildFormByMerger(HttpContext httpContext, 
            String publishUrl, 
            String[] xmls, 
            String userRole, 
            String viewName)
        {
            ObtaLioContext jetContext = new ObtaLioContext();
            jetContext.UserRole = userRole;
            jetContext.ViewName = viewName;
            return BuildFormByMerger(httpContext, jetContext, publishUrl, xmls);
        }

        /// <summary>
        /// Argument-order variant; forwards to the context-first overload below.
        /// </summary>
        public static ObtaLioForm BuildFormByMerger(HttpContext httpContext, 
            String publishUrl, 
            String[] xmls, 
            ObtaLioContext jetContext)
        {
            return BuildFormByMerger(httpContext, jetContext, publishUrl, xmls);
        }

        /// <summary>
        /// xmls must be non-null, because its Length is read. Each entry is stored under
        /// XDOC_PARAM_MERGE_XML_ with its zero-based index appended, so three documents give keys
        /// ending in 0, 1 and 2.
        /// </summary>
        public static ObtaLioForm BuildFormByMerger(HttpContext httpContext, 
            ObtaLioContext jetContext,
            String publishUrl,
            String[] xmls)
        {
            Hashtable paramTable = new Hashtable();
            HashtableUtil.addSafety(paramTable, JetConstant.XDOC_PARAM_XSN_URI, publishUrl);
            HashtableUtil.addSafety(paramTable, JetConstant.XDOC_PARAM_COMMAND, JetConstant.CMD_BUILD_BY_MERGER);
            for (int i = 0; i < xmls.Length; i++)
            {
                HashtableUtil.addSafety(paramTable, JetConstant.XDOC_PARAM_MERGE_XML_ + i, xmls[i]);
            }
            HashtableUtil.addSafety(paramTable, JetConstant.XDOC_PARAM_ACTION, ObtaLioService.ServiceAction);
            ObtaLioForm obtaLioForm = FormManager.serviceForm(httpContext, jetContext, paramTable);
            return obtaLioForm;
        }

        //v3.0.0.0
        //build form by template and param xml
        public static ObtaLioForm BuildFormByTemplateMerger(HttpContext httpContext,
            String publishUrl,
            String paramXml)
        {
            ObtaLioContext jetContext = new ObtaLioContext();
            return BuildFormByTemplateMerger(httpContext, jetContext, publishUrl, paramXml);
        }

        public static ObtaLioForm BuildFormByTemplateMerger(HttpContext httpContext,
            String publishUrl,
            String paramXml,
            String userRole)
        {
            ObtaLioContext jetContext = new ObtaLioContext();
            jetContext.UserRole = userRole;
            return BuildFormByTemplateMerger(httpContext, jetContext, publishUrl, paramXml);
        }

        public static ObtaLioForm BuildFormByTemplateMerger(HttpContext httpContext,
            String publishUrl,
            String paramXml,
            String userRole,
            String viewName)
        {
            ObtaLioContext jetContext = new ObtaLioContext();
            jetContext.UserRole = userRole;
            jetContext.ViewName = viewName;
            return BuildFormByTemplateMerger(httpContext, jetContext, publishUrl, paramXml);
        }

        /// <summary>
        /// Argument-order variant; forwards to the context-first overload below.
        /// </summary>
        public static ObtaLioForm BuildFormByTemplateMerger(HttpContext httpContext,
            String publishUrl,
            String paramXml,
            ObtaLioContext jetContext)
        {
            return BuildFormByTemplateMerger(httpContext, jetContext, publishUrl, paramXml);
        }

        /// <summary>
        /// Stores the single parameter XML under the merge key with suffix 1, not the 0 that the
        /// first entry of BuildFormByMerger gets. It also uses its own template-merger command.
        /// </summary>
        public static ObtaLioForm BuildFormByTemplateMerger(HttpContext httpContext,
            ObtaLioContext jetContext,
            String publishUrl,
            String paramXml)
        {
            Hashtable paramTable = new Hashtable();
            HashtableUtil.addSafety(paramTable, JetConstant.XDOC_PARAM_XSN_URI, publishUrl);
            HashtableUtil.addSafety(paramTable, JetConstant.XDOC_PARAM_COMMAND, JetConstant.CMD_BUILD_BY_TEMPLATEMERGER);
            HashtableUtil.addSafety(paramTable, JetConstant.XDOC_PARAM_MERGE_XML_ + "1", paramXml);
            HashtableUtil.addSafety(paramTable, JetConstant.XDOC_PARAM_ACTION, ObtaLioService.ServiceAction);
            ObtaLioForm obtaLioForm = FormManager.serviceForm(httpContext, jetContext, paramTable);
            return obtaLioForm;
        }

        /// <summary>
        /// Copies HttpRequest.Params, which combines query string, form, cookies and server
        /// variables, into a Hashtable. Entries with a null or empty key are skipped, and a null
        /// value becomes an empty string. A name with several values arrives as one comma-joined
        /// string: a=1 and a=2 give "1,2".
        /// </summary>
        private static Hashtable ParseParamTable(HttpRequest request)
        {
            Hashtable paramTable = new Hashtable();
            NameValueCollection paramMap = request.Params;
            for (int i = 0; i < paramMap.Count; i++)
            {
                if (paramMap.Keys[i] != null && paramMap.Keys[i].Length > 0)
                {
                    if (paramMap[i] == null)
                    {
                        paramTable[paramMap.Keys[i]] = "";
                    }
                    else
                    {
                        paramTable[paramMap.Keys[i]] = paramMap[i];
                    }
                }
            }
            return paramTable;
        }

        /// <summary>
        /// Deletes the form's inline files from disk through PathUtil, then clears the form's
        /// session state. ClearUserCache below does the same at user scope.
        /// </summary>
        public static void ClearFormCache(HttpContext httpContext)
        {
            PathUtil.deleteFormInlineFileDiskPath(httpContext);
            ClearSessionWorker.clearFormSession(httpContext);
        }

        public static void ClearUserCache(HttpContext httpContext)
        {
            PathUtil.deleteUserInlineFileDiskPath(httpContext);
            ClearSessionWorker.clearUserSession(httpContext);
        }

        //Recent approach by using back-up xml is better, 
        //thus you do not need to recover obtalioform from xml.
        [Obsolete("Please backup the form xml in postback if required.")]
        public static string RecoverNonDirtyFormXml(HttpContext httpContext)
        {
            // Rebuilds the form XML from the current request parameters with a fresh context. No
            // role or view is set, and no command is added.
            ObtaLioContext jetContext = new ObtaLioContext();
            Hashtable paramTable = ParseParamTable(httpContext.Request);
            return FormManager.BuildNonDirtyFormXml(httpContext, jetContext, paramTable);
        }

        /// <summary>
        /// Delegates to FormSession.isFormSessionDataLost for the current request.
        /// </summary>
        public static bool IsFormSessionDataLost(HttpContext httpContext)
        {
            return FormSession.isFormSessionDataLost(httpContext);
        }
	}
}
