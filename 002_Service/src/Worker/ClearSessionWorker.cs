/*
 * Removes form state from the ASP.NET session at three scopes: every form of the user, the current
 * form, or one named data object in the current form. Each method does nothing when the request
 * has no session.
 */
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web;
using System.Security.Principal;
using System.Collections;
using System.Data;
using System.Resources;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// ClearSessionWorker
    /// </summary>
    internal class ClearSessionWorker
    {
        public static void clearUserSession(HttpContext httpContext)
        {
            if (httpContext.Session != null)
            {
                // Only the entries named in the list are removed; the list itself is not emptied
                // here.
                ArrayList formIdList = UserSession.GetFormIdList(httpContext);
                if (formIdList != null)
                {
                    foreach (string formId in formIdList)
                    {
                        httpContext.Session.Remove(formId);
                    }
                }
            }
        }

        public static void clearFormSession(HttpContext httpContext)
        {
            if (httpContext.Session != null)
            {
                // Each form's FormSession is stored in the session under its form id, as the cast
                // in clearDataObject shows.
                string formId = FormSession.getFormId(httpContext);
                if (formId != null)
                {
                    httpContext.Session.Remove(formId);
                }
            }
        }

        public static void clearDataObject(HttpContext httpContext, string dataObjectName)
        {
            if (httpContext.Session != null)
            {
                string formId = FormSession.getFormId(httpContext);
                if (formId != null)
                {
                    // The rest of the FormSession stays; only the named entry leaves its
                    // DataTable.
                    FormSession formSession = (FormSession)httpContext.Session[formId];
                    if (formSession != null)
                    {
                        if (formSession.DataTable != null)
                        {
                            formSession.DataTable.Remove(dataObjectName);
                        }
                    }
                }
            }
        }
    }
}
