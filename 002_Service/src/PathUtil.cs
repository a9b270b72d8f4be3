/*
 * Path and URL helpers for the web application. They normalise a leading slash, report whether
 * inline or resource file storage is configured, build resource-file URLs, and locate or delete
 * inline-file folders. Inline folders sit under the configured inline path in a folder named by
 * the SHA-256 hex of the session id, with one subfolder per form id beneath it. The get and delete
 * methods rebuild that same layout independently, so they have to stay in step. The remaining
 * helpers derive the application path, the base URL, and whether a URL starts with this server's
 * address.
 */
using System;
using System.IO;
using System.Web;
using System.Security.Cryptography;
using BravoRo.Service.Entity;

namespace BravoRo.Service
{
    namespace Util
    {
        /// <summary>
        /// Helper class for treating paths in web server file system.
        /// </summary>
        internal class PathUtil
        {
            /// <summary>
            /// A path not starting with "/" is prefixed with "//", so "a/b" becomes "//a/b"; a path
            /// already starting with "/" is returned as is.
            /// </summary>
            public static string formularPath(string path)
            {
                if (!path.StartsWith("/"))
                {
                    return "//" + path;
                }
                return path;
            }
            /// <summary>
            /// Enabled when either the configured inline path or the context's inline storage
            /// object is set.
            /// </summary>
            public static bool isInlineFileEnabled(Manifest manifest)
            {
                if (ConfigUtil.InlineFilePath() == null && manifest.JetContext.InlineFileStorage == null)
                    return false;
                return true;
            }
            /// <summary>
            /// Same rule as the inline check, using the resource path and the resource storage
            /// object.
            /// </summary>
            public static bool isResourceFileEnabled(Manifest manifest)
            {
                if (ConfigUtil.ResourceFilePath() == null && manifest.JetContext.ResourceFileStorage == null)
                    return false;
                return true;
            }
            public static string getResourceFileUrl(Manifest manifest, string fileName)
            {
                if (manifest.JetContext.ResourceFileStorage != null)
                {
                    return manifest.JetContext.ResourceFileStorage.GetResourceFileUrl(manifest.Id, fileName);
                }
                string resourcePath = ConfigUtil.ResourceFilePath();
                if (resourcePath == null)
                {
                    return fileName;
                }
                else
                {
                    if (resourcePath.EndsWith("/") || resourcePath.EndsWith("\\"))
                    {
                        resourcePath += manifest.ResourceFolderName;
                    }
                    else
                    {
                        resourcePath = resourcePath + "/" + manifest.ResourceFolderName;
                    }
                    //if resourcePath is a webservice url, append "/" to end of the path.
                    if(resourcePath.IndexOf("?")<0){
                        resourcePath += "/";
                    }
                    return resourcePath + fileName;
                }
            }
            public static string getAbsolutePath(string src)
            {
                try
                {
                    Uri uri = new Uri(src);
                    src = uri.PathAndQuery;
                }
                catch (Exception)
                {
                }
                return src;
            }
            #region Inline File
            /// <summary>
            /// Gets the file system path of the current form inline diskpath.
            /// </summary>
            /// <param name="form">The form.</param>
            /// <returns>The file system path of the current form inline diskpath.</returns>
            public static string getFormInlineFileDiskPath(Form form)
            {
                // Returns null when no inline path is configured. Without a session it returns the
                // configured path itself. With a session it returns path, hashed session id and
                // form id joined by the platform directory separator, without mapping them to a
                // physical path.
                string path = ConfigUtil.InlineFilePath();
                if (path == null)
                    return null;
                if (form.HttpContext.Session == null)
                {
                    return path;
                }
                else
                {
                    string seesionId = form.HttpContext.Session.SessionID;
                    return path + System.IO.Path.DirectorySeparatorChar + getHash(seesionId) + System.IO.Path.DirectorySeparatorChar + form.Id;
                }
            }
            /// <summary>
            /// Deletes the file system path of the inline file storage of the context session.
            /// </summary>
            /// <param name="httpContext">The HTTP context.</param>
            public static void deleteFormInlineFileDiskPath(HttpContext httpContext)
            {
                string path = ConfigUtil.InlineFilePath();
                if (path != null && httpContext.Session != null)
                {
                    // Only the folder of the form id held in the session is deleted; with no form
                    // id, nothing happens.
                    string formId = FormSession.getFormId(httpContext);
                    if (formId != null)
                    {
                        string sessionId = httpContext.Session.SessionID;
                        path = path + System.IO.Path.DirectorySeparatorChar + getHash(sessionId) + System.IO.Path.DirectorySeparatorChar + formId;
                        // The virtual path is mapped to a physical path and deleted recursively.
                        // Any exception is discarded, so a failed delete never reaches the caller.
                        string diskPath = httpContext.Server.MapPath(path);
                        try
                        {
                            if (Directory.Exists(diskPath))
                            {
                                Directory.Delete(diskPath, true);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            /// <summary>
            /// Deletes the file system path of the inline file storage of the context user(session).
            /// </summary>
            /// <param name="httpContext">The HTTP context.</param>
            public static void deleteUserInlineFileDiskPath(HttpContext httpContext)
            {
                string path = ConfigUtil.InlineFilePath();
                if (path != null && httpContext.Session != null)
                {
                    string sessionId = httpContext.Session.SessionID;
                    // Targets the whole session folder, which removes the folders of every form
                    // under that session at once.
                    path = path + System.IO.Path.DirectorySeparatorChar + getHash(sessionId);
                    string diskPath = httpContext.Server.MapPath(path);
                    try
                    {
                        if (Directory.Exists(diskPath))
                        {
                            Directory.Delete(diskPath, true);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            /// <summary>
            /// Gets the hash code of the input string by using the SHA-256 algorithm.
            /// </summary>
            /// <param name="input">The input.</param>
            /// <returns>The hash code of the input.</returns>
            private static string getHash(string input)
            {
                // SHA-256 gives 32 bytes, rendered as 64 lowercase hex characters. The session id
                // therefore becomes a fixed-length folder name, the same one for the same id every
                // time. The "x2" format already yields lowercase, so ToLower does not change the
                // result.
                using (SHA256 x = SHA256.Create())
                {
                    byte[] bs = System.Text.Encoding.UTF8.GetBytes(input);
                    bs = x.ComputeHash(bs);
                    System.Text.StringBuilder s = new System.Text.StringBuilder();
                    foreach (byte b in bs)
                    {
                        s.Append(b.ToString("x2").ToLower());
                    }
                    string hashedString = s.ToString();
                    return hashedString;
                }
            }
            #endregion

            /// <summary>
            /// Gets the application path depend on developing/releasing environment.
            /// </summary>
            /// <param name="httpContext">The HTTP context.</param>
            /// <returns>Application path including context root.</returns>
            public static string getAppPath(HttpContext httpContext)
            {
                // Both null and the root application path "/" become "", so callers can append
                // "/..." without producing a double slash; a path such as "/app" is returned
                // unchanged.
                string appPath = httpContext.Request.ApplicationPath;

                if (appPath == null)
                {
                    appPath = "";
                }
                if (appPath.Equals("/"))
                {
                    appPath = "";
                }

                return appPath;
            }

            /// <summary>
            /// Gets the base path depend on developing/releasing environment.
            /// </summary>
            /// <param name="httpContext">The HTTP context.</param>
            /// <returns>Base path including domain name scheme port and context root</returns>
            public static string getBasePath(HttpContext httpContext)
            {
                string basePath = httpContext.Request.Url.Scheme + "://" + httpContext.Request.Url.Authority + getAppPath(httpContext);
                return basePath;
            }
            /// <summary>
            /// Determines whether [is local path] [the specified context].
            /// </summary>
            /// <param name="context">The context.</param>
            /// <param name="url">The URL.</param>
            /// <returns>
            /// 	<c>true</c> if [is local path] [the specified context]; otherwise, <c>false</c>.
            /// </returns>
            public static bool isLocalPath(HttpContext context,string url) 
            {
                string server_port = context.Request.ServerVariables["SERVER_PORT"];
                string server_protocol = context.Request.ServerVariables["SERVER_PROTOCOL"].ToLower();
                string server_name = context.Request.ServerVariables["SERVER_NAME"];
                string application_path = context.Request.ApplicationPath;
                string base1 = null;
                string base2 = null;
                // An HTTPS server variable equal to "on", in any case, selects the https prefixes;
                // any other value selects http.
                if (context.Request.ServerVariables["HTTPS"].ToLower().Equals("on"))
                {
                    //https
                    if (server_port.Equals("443"))
                    {
                        base1 = "https://" + server_name + application_path;
                        base2 = "https://localhost" + application_path;
                    }
                    else
                    {
                        base1 = "https://" + server_name + ":" + server_port + application_path;
                        base2 = "https://localhost:" + server_port + application_path;
                    }
                }
                else
                {
                    //http
                    if (server_port.Equals("80"))
                    {
                        base1 = "http://" + server_name + application_path;
                        base2 = "http://localhost" + application_path;
                    }
                    else
                    {
                        base1 = "http://" + server_name + ":" + server_port + application_path;
                        base2 = "http://localhost:" + server_port + application_path;
                    }
                }
                base1=base1.ToLower();
                base2=base2.ToLower();
                url=url.ToLower();
                if (url.StartsWith(base1) || url.StartsWith(base2))
                {
                    return true;
                }
                return false;
            }            
        }
    }
}
