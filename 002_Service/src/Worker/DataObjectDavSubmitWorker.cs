/*
 * Uploads the form's XML document to a WebDAV folder with an HTTP PUT. submitDoc builds the target
 * URL from the adapter's folder and a file name, then gets credentials for that URL from the login
 * connection. The file name comes from the adapter, else from getFileName, else the fixed
 * "Form.xml". Before writing, existForm sends a PROPFIND; if the resource exists and overwriting
 * is off, a modal message is queued and nothing is sent. After a successful PUT the login
 * connection is stored in the session under the adapter's id; other returned status codes become a
 * modal message.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker {
    /// <summary>
    /// Summary description for DataObjectDavSubmitWorker.
    /// </summary>
    internal class DataObjectDavSubmitWorker {
        /// <summary>
        /// Looks up the login connection for this adapter and passes it to the three-argument
        /// submitDoc.
        /// </summary>
        public static void submitDoc(Form form, DataDavAdapter davAdapter) {
            UnauthorizedConnection connection = DataWebUnauthorizedWorker.findLoginConnection(form, davAdapter);
            submitDoc(form, davAdapter, connection);
        }

        public static void submitDoc(Form form, DataDavAdapter davAdapter, UnauthorizedConnection loginConnection) {

            //file name.
            string relativeURI = null;
            // A file name set on the adapter wins. The name is derived only when that is null, and
            // the default is used only when derivation also gives null.
            string fileName = davAdapter.FileName;
            if (fileName == null) {
                fileName = getFileName(form, davAdapter);
            }
            if (fileName == null) {
                fileName = "Form.xml";
            }
            // Colons are replaced before URL formatting, so "a:b.xml" reaches StringUtil.formatUrl
            // as "a_b.xml".
            fileName = fileName.Replace(":", "_");
            fileName = StringUtil.formatUrl(fileName);
            if (davAdapter.FolderURLValue.EndsWith("/") || davAdapter.FolderURLValue.EndsWith("\\")) {
                relativeURI = davAdapter.FolderURLValue + fileName;
            } else {
                relativeURI = davAdapter.FolderURLValue + "/" + fileName;
            }
            // URI.
            Uri uri = new Uri(relativeURI);

            // Authentication
            ICredentials credentials = DataWebUnauthorizedWorker.getCredentialCache(form.HttpContext, uri, loginConnection);

            // if overwriteAllowed
            if (existForm(uri, credentials)) {
                // Existence only stops the upload when overwriting is disabled. Otherwise the PUT
                // replaces the existing resource.
                if (! davAdapter.OverwriteAllowed) {
                    form.ModalMessageList.Add(MessageUtil.DavFormExisted(uri));
                    return;
                }
            }

            // Token
            JetIdCache jetIdCache = new JetIdCache(form.XmlDoc.DocumentElement);
            // The document is serialized after JetIdCache is built over the root element and
            // before reset is called on it. Keep this order if the way the bytes are produced
            // changes.
            byte[] bytes = Encoding.UTF8.GetBytes(DOMUtil.toString(form.XmlDoc));
            jetIdCache.reset();

            // HTTP
            HttpWebRequest request = (HttpWebRequest) WebRequest.CreateDefault(uri);
            request.PreAuthenticate = true;
            request.Credentials = credentials;
            // ContentLength must equal the byte count written to the request stream below. The
            // stream is written in one call and closed before GetResponse is called.
            request.ContentLength = bytes.Length;
            request.Method = "PUT";
            // Timeout is in milliseconds: 600000 ms is ten minutes.
            request.Timeout = 600000;
            request.UserAgent = "ObtaLio Service (" + Environment.OSVersion + "; .NET CLR " +  Environment.Version + ")";
            // ask the server to handle the resource as is.
            request.Headers.Add("Translate", "F");
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(bytes, 0, bytes.Length);
            requestStream.Close();
            // HttpWebRequest throws WebException for error status codes. Those propagate out of
            // this method, so the else branch only sees non-success codes that complete without an
            // exception.
            HttpWebResponse response = (HttpWebResponse) request.GetResponse();
            // 200, 201 and 204 all count as a successful write.
            if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.NoContent) {
                if (form.HttpContext.Session != null) {
                    // The connection is stored only after a successful upload, and only when
                    // session state exists, keyed by the adapter's Id.
                    form.HttpContext.Session[davAdapter.Id] = loginConnection;
                }
            } else {
                form.ModalMessageList.Add(MessageUtil.HttpErrorToSubmit(response.StatusCode));
            }
            response.Close();
        }

        /// <summary>
        /// Derives the name either from the adapter's query XSLT result or from its fixed value.
        /// ".xml" is appended unless the name already ends with it in any case: "Order" becomes
        /// "Order.xml", while "Order.XML" is kept as is.
        /// </summary>
        public static string getFileName(Form form, DataDavAdapter davAdapter) {
            string fileName;
            if (davAdapter.FileNameValueType.Equals(DataDavAdapter.Expression)) {
                XmlDocument xsltResult = QueryXsltRunner.runXslt(form, davAdapter.QueryXslt);
                fileName = QueryXsltResultUtil.findFieldValue(xsltResult);
                // A missing or blank XSLT result returns null, and submitDoc then falls back to
                // "Form.xml".
                if (fileName == null) {
                    return null;
                }
                fileName = fileName.Trim();
                if (fileName.Length <= 0) {
                    return null;
                }
                if (! fileName.ToLower().EndsWith(".xml")) {
                    fileName += ".xml";
                }
            } else {
                fileName = davAdapter.FileNameValue;
                if (! fileName.ToLower().EndsWith(".xml")) {
                    fileName += ".xml";
                }
            }
            if(fileName==null){
                fileName="Form.xml";
            }
            return fileName;
        }

        /// <summary>
        /// Returns true on any successful PROPFIND and false on a 404 protocol error. Any other
        /// protocol error or network failure is rethrown to the caller.
        /// </summary>
        private static bool existForm(Uri uri, ICredentials credentials) {
            bool exist = false;
            HttpWebResponse response = null;
            try {
                HttpWebRequest request = (HttpWebRequest) WebRequest.CreateDefault(uri);
                request.Credentials = credentials;
                request.Method = "PROPFIND";
                request.Timeout = 600000;
                request.UserAgent = "ObtaLio Service (" + Environment.OSVersion + "; .NET CLR " +  Environment.Version + ")";
                // Depth 0 asks about the resource itself only, not about any members beneath it.
                request.Headers.Add("Depth", "0");
                request.Headers.Add("Translate", "F");
                response = (HttpWebResponse) request.GetResponse();
                exist = true;
            } catch (WebException webException) {
                if (webException.Status == WebExceptionStatus.ProtocolError) {
                    // For protocol errors the server's response is carried on the exception, and
                    // its status decides between "missing" and rethrow.
                    response = (HttpWebResponse) webException.Response;
                    if (response.StatusCode == HttpStatusCode.NotFound) {
                        exist = false;
                    } else {
                        throw;
                    }
                } else {
                    throw;
                }
            } finally {
                // Closes whichever response was obtained, including one taken from the exception.
                if (response != null) {
                    response.Close();
                }
            }
            return exist;
        }
    }
}
