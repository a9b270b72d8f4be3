/*
 * Handles a people-picker search postback. It reads the picker id and search text from the
 * request, queries the People.asmx web service for matching principals, and returns a JavaScript
 * snippet that hands the results to the client. The snippet is wrapped in the AJAX bracket
 * markers. Without AJAX it is also enclosed in a script tag, and every call is prefixed with
 * "parent." so it targets functions in the parent window. An exception produces an alert instead
 * of a result list.
 */
using System;
using System.Net;
using System.Text;
using System.Web;
using BravoRo.Service.Entity;
using BravoRo.SharePointPeople;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker {
    /// <summary>
    /// Summary description for PNGSearchPrincipalsWorker.
    /// </summary>
    internal class PNGSearchPrincipalsWorker {
        public static string searchPrincipals(Form form) {
            string ajaxBracket = FormUtil.getAjaxBracket(form);
            StringBuilder sb = new StringBuilder();
            sb.Append(ajaxBracket);
            string prefix = "";
            if (ConfigUtil.UseAJAX()) {
                prefix = "";
            } else {
                sb.Append("<script>");
                prefix = "parent.";
            }

            // These reset calls are emitted before the try, so they are sent whether or not the
            // search fails.
            sb.Append(prefix + "ObtaLio_StopProgress();");
            sb.Append(prefix + "ObtaLio_Postbacking = 0;");
            sb.Append(prefix + "ObtaLio_OnPostbackEnd();");

            try {
                string formId = form.HttpContext.Request.Params["xdoc_param_form_id"];
                string clientId = form.HttpContext.Request.Params["xdoc_param_png_id"];
                string searchText = form.HttpContext.Request.Params["xdoc_param_png_search_text"];

                // The picker's settings come from the manifest table keyed by the client id sent
                // in the request.
                PNGInfo pngInfo = form.Manifest.PNGInfoTable[clientId] as PNGInfo;

                People peoplews = new People();
                // The service is called with the process's default credentials, not with a form
                // login connection.
                peoplews.Credentials = CredentialCache.DefaultCredentials;

                string server = pngInfo.Server;
                if (server.Equals("http://")) {
                    server = PathUtil.getBasePath(form.HttpContext);
                }
                if(! server.ToLower().EndsWith("/_vti_bin/people.asmx")) {
                    if (server.EndsWith("/")) {
                        server += "_vti_bin/People.asmx";
                    } else {
                        server += "/_vti_bin/People.asmx";
                    }
                }
                peoplews.Url = server;

                SPPrincipalType searchType = SPPrincipalType.None;
                // Only the exact value "true" restricts the search to users. Any other value also
                // includes distribution lists, security groups and site groups.
                if (pngInfo.SearchPeopleOnly.Equals("true")) {
                    searchType = SPPrincipalType.User;
                } else {
                    searchType = SPPrincipalType.User | SPPrincipalType.DistributionList | SPPrincipalType.SecurityGroup | SPPrincipalType.SharePointGroup;
                }

                // Asks for at most 200 results.
                PrincipalInfo[] principalInfoArray = peoplews.SearchPrincipals(searchText, 200, searchType);

                sb.Append("var ObtaLio_Principals = new Array();");
                int b = 0;
                // Each principal becomes one array entry. Names pass through escapeJs because they
                // are placed inside single-quoted literals.
                foreach (PrincipalInfo principalInfo in principalInfoArray) {
                    sb.Append("ObtaLio_Principals[" + b + "] = { ");
                    sb.Append("DisplayName: '" + escapeJs(principalInfo.DisplayName) + "', ");
                    sb.Append("AccountName: '" + escapeJs(principalInfo.AccountName) + "', ");
                    sb.Append("PrincipalType: '" + principalInfo.PrincipalType + "' ");
                    sb.Append("};\r\n");
                    b++;
                }
                sb.Append(prefix + "ObtaLio_CurrentDialog.EnableFindButton();");
                sb.Append(prefix + "ObtaLio_ShowPNGPrincipals( ObtaLio_Principals );");

            } catch (Exception e) {
                // The find button is re-enabled on failure too, and the exception message is
                // escaped before being put into the alert string.
                sb.Append(prefix + "ObtaLio_CurrentDialog.EnableFindButton();");
                sb.Append(prefix + "alert(\"" + escapeJs(e.Message) + "\");");
            }

            if (! ConfigUtil.UseAJAX()) {
                sb.Append("</script>");
            }
            sb.Append(ajaxBracket);
            return sb.ToString();
        }

        private static string escapeJs(string value) {
            StringBuilder builder = new StringBuilder(value.Length);
            foreach (char c in value) {
                if (c == '\\') {
                    builder.Append("\\\\");
                } else if (c == '\'') {
                    builder.Append("\\'");
                } else if (c == '"') {
                    builder.Append("\\\"");
                } else if (c < ' ' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029') {
                    builder.Append("\\u");
                    builder.Append(((int) c).ToString("x4"));
                } else {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }
    }
}
