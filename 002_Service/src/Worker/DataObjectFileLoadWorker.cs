/*
 * Loads the XML document for a file-based secondary data source, stores it in the form's data
 * table under the data object's name, and then recalculates fields for that source. When the
 * adapter carries an embedded document, the result is one of three things: a custom data source
 * from the request context, the embedded instance itself, or a private copy. Otherwise the
 * document is fetched over HTTP(S), using credentials from the login connection lookup, or read
 * from a local path. Two helpers decide whether a named source may use the embedded document and
 * return that document.
 */
using System;
using System.Xml;
using System.Net;
using System.IO;

using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
    internal class DataObjectFileLoadWorker
    {
        /// <summary>
        /// Finds the login connection for this adapter first, then runs the full load with it.
        /// </summary>
        public static void loadFileDataObject(Form form, DataObject dataObject, DataFileAdapter fileAdapter)
        {
            UnauthorizedConnection conn = DataWebUnauthorizedWorker.findLoginConnection(form, fileAdapter);
            loadFileDataObject(form, dataObject, fileAdapter, conn);
        }
     
        public static void loadFileDataObject ( Form form, DataObject dataObject, DataFileAdapter fileAdapter, UnauthorizedConnection loginConnection )
        {
            XmlDocument doc=null;
            if ( fileAdapter.Doc != null )
            {
                // Names declared as custom data sources use the context's document if there is
                // one. Otherwise they fall back to a deep clone of the embedded document.
                if ( form.Manifest.CustomDSNames != null && form.Manifest.CustomDSNames.Contains ( fileAdapter.Name ) )
                {
                    doc = form.JetContext.CustomDataSources [ fileAdapter.Name ] as XmlDocument;
                    if ( doc == null )
                    {
                        doc = fileAdapter.Doc.CloneNode ( true ) as XmlDocument;
                    }
                }
                else if ( form.JetContext.CustomDataSources != null && form.JetContext.CustomDataSources.ContainsKey ( fileAdapter.Name ) )
                {
                    // Undeclared names still use a context document when one is registered under
                    // the adapter name. An entry that is not an XmlDocument leaves doc null, so
                    // nothing is stored.
                    doc = form.JetContext.CustomDataSources [ fileAdapter.Name ] as XmlDocument;
                }
                else if ( ConfigUtil.ShareXMLResourceFileDS () )
                {
                    // The embedded instance itself is stored, not a copy.
                    doc = fileAdapter.Doc;
                }
                else
                {
                    XmlDocument newDoc = new XmlDocument ();
                    // Reparsing the serialized text gives an independent copy of the embedded
                    // document.
                    newDoc.LoadXml ( fileAdapter.Doc.OuterXml );
                    doc = newDoc;
                }
            }
            else
            {
                // With no embedded document, the form's current adapter is used when one exists,
                // so its FileUrl is the one loaded.
                DataFileAdapter currentAdapter = ( DataFileAdapter ) DataAdapterTableUtil.getCurrentAdapter ( form, fileAdapter );
                if ( currentAdapter != null )
                {
                    fileAdapter = currentAdapter;
                }


                // The scheme is matched regardless of case. Anything that is not http or https is
                // treated as a file system path.
                string fileUrlLowerCase = fileAdapter.FileUrl.ToLower();
                if ( fileUrlLowerCase.StartsWith ( "http://" ) || fileUrlLowerCase.StartsWith ( "https://" ) )
                {
                    Uri uri = new Uri ( fileAdapter.FileUrl );
                    HttpWebRequest request = ( HttpWebRequest ) WebRequest.CreateDefault ( uri );
                    request.PreAuthenticate = true;
                    // PreAuthenticate sends the credentials with the first request. The timeout of
                    // 600000 ms is ten minutes.
                    request.Credentials = DataWebUnauthorizedWorker.getCredentialCache ( form.HttpContext, uri, loginConnection );
                    request.Method = "GET";
                    request.Timeout = 600000;
                    MemoryStream stream = new MemoryStream ();
                    HttpWebResponse httpResponse = ( HttpWebResponse ) request.GetResponse ();
                    // A status other than 200 leaves doc null, so nothing is stored.
                    if ( httpResponse.StatusCode == HttpStatusCode.OK )
                    {
                        doc = new XmlDocument ();
                        doc.Load ( httpResponse.GetResponseStream () );
                        if ( httpResponse.StatusCode == HttpStatusCode.OK ||
                            httpResponse.StatusCode == HttpStatusCode.Created )
                        {
                            if ( form.HttpContext.Session != null )
                            {
                                // After a successful load, the login connection is kept in the
                                // session under the adapter id, when a session exists.
                                form.HttpContext.Session [ fileAdapter.Id ] = loginConnection;
                            }

                        }
                        httpResponse.Close ();
                    }
                }
                else
                {
                    FileInfo info = new FileInfo ( fileAdapter.FileUrl );
                    FileStream fileStream = info.OpenRead ();
                    doc = new XmlDocument ();
                    doc.Load ( fileStream );
                    fileStream.Close ();
                }
            }

            if (doc != null )
            {
                // The document is stored before recalculation runs for the same data object name.
                HashtableUtil.addSafety(form.DataTable, dataObject.Name, doc);
				FormCalculatedFieldWorker.calculateDataSource(form,dataObject.Name);
            }

			
        }
        
        /// <summary>
        /// Returns true only for the first data object whose file adapter has this name and an
        /// embedded document, and only when three things hold: the name is not a declared custom
        /// source, the root's ObtaLioServiceCustomDataSource attribute is not "true" in any case,
        /// and sharing is enabled. Later matches are never checked.
        /// </summary>
        public static bool isStaticFileDataObject(Form form, string name)
        {
            foreach ( DataObject dataObject in form.Manifest.DataObjectList )
            {
                if ( dataObject.FileAdapter != null && dataObject.FileAdapter.Name.Equals(name )
                    &&  dataObject.FileAdapter.Doc != null)
                {
                    if ( form.Manifest.CustomDSNames!=null && form.Manifest.CustomDSNames.Contains(name))
                    {
                        return false;
                    }
                    string customDSAttr = dataObject.FileAdapter.Doc.DocumentElement.GetAttribute("ObtaLioServiceCustomDataSource");
                    if(customDSAttr!=null && customDSAttr.ToLower().Equals("true"))
                    {
                        return false;
                    }

                    if(ConfigUtil.ShareXMLResourceFileDS())
                    {
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the embedded document of the first matching file adapter as is, or null when no
        /// adapter with that name has one.
        /// </summary>
        public static XmlDocument getStaticFileXmlDocument(Form form, string name)
        {
            foreach ( DataObject dataObject in form.Manifest.DataObjectList )
            {
                if ( dataObject.FileAdapter != null && dataObject.FileAdapter.Name.Equals(name )
                    &&  dataObject.FileAdapter.Doc != null)
                {
                    return dataObject.FileAdapter.Doc;
                }
            }
            return null;
        }

    }
}
