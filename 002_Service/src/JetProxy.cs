/*
 * Exposes the service's registry and form calls as static methods that take and return only
 * strings, arrays and bools. Registry calls go straight to ObtaLioService; those taking a request
 * pass HttpContext.Current, which is null outside a request. serviceForm turns parallel key and
 * value arrays into a Hashtable, builds an ObtaLioContext from it and hands both to FormManager.
 */
using System;
using System.Collections;
using System.Web;

using BravoRo.Service.Util;
using BravoRo.Service.Manager;

namespace BravoRo.Service
{
    /// <summary>
    /// The facade the JetClient helpers call: ObtaLioService's registry and form calls in their string form,
    /// on the current request's HttpContext.
    /// </summary>
    public class JetProxy
    {
        public const string XDOC_PARAM_XSN_URI = JetConstant.XDOC_PARAM_XSN_URI;
        public const string XDOC_PARAM_COMMAND = JetConstant.XDOC_PARAM_COMMAND;
        public const string XDOC_PARAM_ACTION = JetConstant.XDOC_PARAM_ACTION;
        public const string XDOC_PARAM_XML = JetConstant.XDOC_PARAM_XML;
        /// <summary>
        /// Defined here rather than in JetConstant; serviceForm copies this parameter into
        /// ObtaLioContext.UserRole and also leaves it in the table it passes on.
        /// </summary>
        public const string XDOC_PARAM_USER_ROLE = "xdoc_param_user_role";
        public const string CMD_BUILD_BY_TEMPLATE = JetConstant.CMD_BUILD_BY_TEMPLATE;
        public const string CMD_BUILD_BY_XML = JetConstant.CMD_BUILD_BY_XML;
        public const string CMD_BUILD_BY_PARAMETERS = JetConstant.CMD_BUILD_BY_PARAMETERS;

        public static void license(String licenseKey)
        {
            ObtaLioService.License(licenseKey);
        }

        public static bool register(String xsnURI, byte[] xsnContent, String webContext)
        {
            return ObtaLioService.Register(HttpContext.Current, xsnURI, xsnContent, webContext);
        }

        public static bool registerWithLastModifiedTime(String xsnURI, byte[] xsnContent, String webContext, String lastModifiedTime)
        {
            // The last-modified time is passed to RegisterWithMD5, and getXSNLastModifiedTime
            // answers through GetMD5.
            return ObtaLioService.RegisterWithMD5(HttpContext.Current, xsnURI, xsnContent, webContext, lastModifiedTime);
        }

        public static String getXSNLastModifiedTime(String xsnURI)
        {
            return ObtaLioService.GetMD5(xsnURI);
        }

        public static String[] list()
        {
            return ObtaLioService.List();
        }

        public static void remove(String xsnURI)
        {
            ObtaLioService.Remove(xsnURI);
        }

        public static bool containsXSN(String xsnURI)
        {
            return ObtaLioService.ContainsXSN(xsnURI);
        }

        /// <summary>
        /// Services a form with the given parameters: {xml, xhtml, valid} or, on an error, {message}.
        /// </summary>
        public static String[] serviceForm(String[] keys, String[] values)
        {
            Hashtable paramTable = new Hashtable();
            // values must be at least as long as keys; null keys are skipped and null values
            // stored as "", so keys {"a", null} with values {null, "x"} give the table {a: ""}.
            for (int i = 0; i < keys.Length; i++)
            {
                if (keys[i] == null) continue;
                HashtableUtil.addSafety(paramTable, keys[i], values[i] == null ? "" : values[i]);
            }
            ObtaLioContext jetContext = new ObtaLioContext();
            jetContext.UserRole = (String)paramTable[XDOC_PARAM_USER_ROLE];
            try
            {
                ObtaLioForm form = FormManager.serviceForm(HttpContext.Current, jetContext, paramTable);
                // Callers tell the outcomes apart by length: one element holds the message, three
                // hold xml, xhtml and the validity as text.
                if (form.Error) return new String[] { form.Message };
                return new String[] { form.Xml, form.Xhtml, form.Valid.ToString() };
            }
            catch (ObtaLioException e)
            {
                // Only ObtaLioException becomes a message; any other exception reaches the caller.
                return new String[] { e.Message };
            }
        }
    }
}
