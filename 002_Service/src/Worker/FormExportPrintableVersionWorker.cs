/*
 * Sets up a printable export of the form and queues a browser script that opens the exported file
 * in a new window. It then marks the form so that only that client code runs.
 */
using System;
using System.Web;
using System.Web.Services.Protocols;
using Util = BravoRo.Service.Util;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.ManagedCode;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Collections;
using System.IO;

namespace BravoRo.Service.Worker
{
    class FormExportPrintableVersionWorker
    {
        public static void exportPrintableVersionWorker(Form form, String type)
        {
            // The export is configured before its Path is read below, so Export.Path is taken
            // after this call; the second argument, for type "pdf", is "form.pdf".
            ViewObject.configureExport(form, "form." + type, type);

            if (form.ClientCodeList == null)
            {
                form.ClientCodeList = new ArrayList();
            }

            String page = ConfigUtil.PrintableVersionPage();
            if (page != null)
            {
                // Replace swaps every "~" in the string, not only the leading one, for the
                // request's base path.
                if (page.StartsWith("~"))
                {
                    page = page.Replace("~", PathUtil.getBasePath(form.HttpContext));
                }
                // The configured page gets the export path as its file query parameter, e.g.
                // "print.aspx?file=" plus the path.
                form.ClientCodeList.Add("window.open( '" + page + "?file=" + form.Export.Path + "');");
            }
            else
            {
                form.ClientCodeList.Add("window.open( window.location.protocol + '//'"
                    + " + window.location.host + '"
                    + form.Export.Path
                    + "');");
            }
            // With no page configured, the path is appended to the current protocol and host in
            // the browser.
            form.RunClientCodeOnly = true;
       }
    }
}
