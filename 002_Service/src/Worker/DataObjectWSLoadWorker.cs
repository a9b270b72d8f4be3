/*
 * Loads a form's web-service data object by posting a SOAP request built from the data object's
 * input XML and merging the reply back into that same document. The short overload looks up a
 * login connection and hands off to the full one. The full overload returns early when test data
 * is loaded or when a cached reply exists for an identical request. Otherwise it sets cookies, a
 * proxy or credentials, sends the request, and fixes the response element prefixes. It then stores
 * the document in the form's data table, refreshes ids and calculated fields, and caches the
 * result under an MD5 of the request.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Web;
using System.Web.Caching;
using System.Security.Cryptography;
using System.Data;
using BravoRo.Service;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// DataObjectWSLoadWorker
	/// </summary>
	internal class DataObjectWSLoadWorker {
		/// <summary>
		/// load Web Service DataSource
		/// </summary>
		public static void loadWSDataObject(Form form, DataObject dataObject, DataWSAdapter wsAdapter) {
			// The login connection is found from the form and adapter. It is passed on so the full
			// overload can build credentials from it and, after a successful call, keep it in
			// session.
			UnauthorizedConnection loginConnection = DataWebUnauthorizedWorker.findLoginConnection(form, wsAdapter);
			loadWSDataObject(form, dataObject, wsAdapter, loginConnection);
		}

		/// <summary>
		/// load Web Service DataSource
		/// </summary>
		public static void loadWSDataObject(Form form, DataObject dataObject, DataWSAdapter wsAdapter, UnauthorizedConnection loginConnection) {
			// Test data takes precedence: when it was loaded into the form, no request is sent and
			// nothing is cached.
			if (TestDataObject.loadTestDataObject(form, dataObject)) {
				return;
			}
			
			// A URL stored in the form session under the prefix plus adapter name overrides the
			// adapter's configured service URL.
			string url = FormSession.getValue(form, JetConstant.WebServiceUrlValueKeyPrefix + wsAdapter.Name);
			if (url == null) {
				url = wsAdapter.ServiceUrl;
			}
			
			DataInput input = wsAdapter.Input;
			// With no input definition nothing is loaded at all, because the whole request path
			// lives inside this block.
			if (input != null) {
				// InputXml
				XmlDocument inputDoc = (XmlDocument)form.DataTable[dataObject.Name];
				if (inputDoc == null) {
					inputDoc = DOMUtil.buildDoc(input.SourceContent);
				}

				NamespaceResolver inputNsResolver = new NamespaceResolver(inputDoc);

				XmlDocument requestSoapDoc = DataObjectWSUtil.buildSoapRequestDoc(wsAdapter, inputDoc, inputNsResolver);
				
				// When first-query caching is configured for this data object, the MD5 of the
				// serialized SOAP request is the cache key. A hit stores a document parsed from
				// the cached text and returns, which skips the call and also the id refresh and
				// calculated-field steps below.
				FormConfigFirstQueryCache configFirstQueryCache = form.Manifest.FormConfiguration.GetFirstQueryCache(dataObject.Name);
				if (configFirstQueryCache != null) {
					string MD5 = toMD5(requestSoapDoc);
					string xmlResponse = form.HttpContext.Cache.Get(MD5) as string;
					if (xmlResponse != null) {
						XmlDocument dataDoc = new XmlDocument();
						dataDoc.LoadXml(xmlResponse);
						HashtableUtil.addSafety(form.DataTable, dataObject.Name, dataDoc);
						
						return;
					}
				}

				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				request.Headers.Add("SOAPAction", wsAdapter.SoapAction);
				// The session id to forward comes from the form session first, then from
				// configuration. In either case it is sent as the ASP.NET session cookie only when
				// the URL is local to this host or configured as a local web service URL.
				string sessionId = FormSession.getValue(form, JetConstant.ReusedSessionIDForLocalWebServiceKey);
				if (sessionId != null) {
					if (PathUtil.isLocalPath(form.HttpContext, url) || ConfigUtil.IsLocalWSUrl(form.Manifest, url)) {
						request.Headers.Add("cookie",  "ASP.NET_SessionId="+sessionId+"; path=/;");
					}
				}
				else {
					sessionId = ConfigUtil.ReusedSessionIDForLocalWebService();
					if (sessionId != null) {
						if (PathUtil.isLocalPath(form.HttpContext, url) || ConfigUtil.IsLocalWSUrl(form.Manifest, url)) {
							request.Headers.Add("cookie",  "ASP.NET_SessionId="+sessionId+"; path=/;");
						}
					}
				}
				
				// A web service cookie on the JetContext is added as a further cookie header, on
				// top of any session cookie.
				if (form.JetContext.WebServiceCookie != null) {
					request.Headers.Add("cookie",  form.JetContext.WebServiceCookie);
				}
				
				request.ContentType = "text/xml;charset=\"utf-8\"";
				request.Accept = "text/xml";
				request.Method = "POST";
				request.PreAuthenticate = true;
				
				// A configured proxy for the URL replaces request credentials: the proxy gets
				// named credentials for its auth type, or the default credentials, and the request
				// itself gets none. Without a proxy, credentials come from the login connection.
				WebProxyConfiguration wpConfig = ConfigUtil.GetWebServiceProxyConfiguration(url);
				if (wpConfig != null) {
					WebProxy wp = new WebProxy(wpConfig.Url, true);

					if (wpConfig.AuthType != null) {
						NetworkCredential nc = new NetworkCredential(wpConfig.UserName, wpConfig.Password, wpConfig.Domain);
						CredentialCache cc = new CredentialCache();
						cc.Add(new Uri(wpConfig.Url), wpConfig.AuthType, nc);
						wp.Credentials = cc;
					}
					else {
						wp.Credentials = CredentialCache.DefaultCredentials;
					}
					
					request.Proxy = wp;
				}
				else {
					request.Credentials = DataWebUnauthorizedWorker.getCredentialCache(form.HttpContext, new Uri(url), loginConnection);
				}

				// The SOAP text is written as UTF-8 bytes to match the content type header, and
				// the request stream is closed before the response is requested.
				Stream resDbStream = request.GetRequestStream();
				byte[] byteArray = Encoding.UTF8.GetBytes(requestSoapDoc.OuterXml);
				resDbStream.Write(byteArray, 0, byteArray.Length);
				resDbStream.Close();
				
				HttpWebResponse response = (HttpWebResponse)request.GetResponse();
				// Get the stream associated with the response.
				Stream receiveStream = response.GetResponseStream();
				// Pipes the stream to a higher level stream reader with the required encoding format. 
				StreamReader readStream = new StreamReader(receiveStream);
				string respxml = readStream.ReadToEnd();

				// load response Xml
				XmlDocument respdoc = new XmlDocument();
				// The whole response body is read and parsed as XML; a body that isn't well-formed
				// XML makes LoadXml throw before anything is stored.
				respdoc.LoadXml(respxml);

				NamespaceResolver respNsResolver = new NamespaceResolver(respdoc);

				// The SOAP response is copied into inputDoc, so inputDoc, not respdoc, becomes the
				// data object's document. Its result elements are then given prefixes the document
				// root already declares.
				DataObjectWSUtil.setSoapResponseDoc(wsAdapter, inputDoc, inputNsResolver, respdoc, respNsResolver);
				formatSoapResponseDoc(wsAdapter, inputDoc);
				
				HashtableUtil.addSafety(form.DataTable, dataObject.Name, inputDoc);
			
				// Only a 200 or 201 status stores the login connection in session under the
				// adapter id, and only when a session exists.
				if(response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created) {
					if(form.HttpContext.Session != null) {
						form.HttpContext.Session[wsAdapter.Id] = loginConnection;
					}
				}
				response.Close();

				SDSIdUtil.refreshIds(form, dataObject, inputDoc);
				// Calculated fields run after the document is stored, since they are looked up by
				// data object name.
				FormCalculatedFieldWorker.calculateDataSource(form, dataObject.Name);

				FormConfigFirstQueryCache configFirstQueryCache1 = form.Manifest.FormConfiguration.GetFirstQueryCache(dataObject.Name);
				// The cache key is the same request MD5 used for the lookup above, and the value
				// is the merged input document text. An AbsoluteExpiration of zero or less means
				// no expiry; a value of 30, for example, expires the entry 30 minutes from now.
				if (configFirstQueryCache1 != null) {
					string MD5 = toMD5(requestSoapDoc);
					// Cache API
					if (configFirstQueryCache1.AbsoluteExpiration <= 0) {
						form.HttpContext.Cache.Insert(MD5, inputDoc.OuterXml, null, Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.High, null);
					}
					else {
						form.HttpContext.Cache.Insert(MD5, inputDoc.OuterXml, null, DateTime.Now.AddMinutes(configFirstQueryCache1.AbsoluteExpiration), Cache.NoSlidingExpiration, CacheItemPriority.High, null);
					}
				}
			}
		}

		/// <summary>
		/// Finds the element named dataFields or the operation name plus Response. When it has no
		/// prefix but has an xmlns attribute whose URI the root element maps to a prefix, it takes
		/// that prefix and drops the xmlns attribute. Its operation name plus Result child, if
		/// unprefixed and namespaced, then gets the root's prefix for that same xmlns URI. In every
		/// other case the document is left unchanged.
		/// </summary>
		private static void formatSoapResponseDoc(DataWSAdapter wsAdapter, XmlDocument dataDoc) {
			XmlElement docElement = dataDoc.DocumentElement;

			string[] localNames = {"dataFields", wsAdapter.OperationName + "Response"};
			XmlElement dataFieldsElement = DOMUtil.findElementByLocalNames(dataDoc, localNames);
			if (dataFieldsElement != null) {
				string op_prefix = dataFieldsElement.Prefix;
				string op_xmlns = dataFieldsElement.GetAttribute("xmlns");
				if (op_prefix == null || op_prefix.Length <= 0) {
					if (op_xmlns != null && op_xmlns.Length > 0) {
						string op_prefix2 = docElement.GetPrefixOfNamespace(op_xmlns);
						if (op_prefix2 != null) {
							dataFieldsElement.Prefix = op_prefix2;
							dataFieldsElement.RemoveAttribute("xmlns");
							string opResult = wsAdapter.OperationName + "Result";
							XmlElement opResultElement = DOMUtil.findChildElementByLocalName(dataFieldsElement, opResult);
							if (opResultElement != null) {
								string op_1_prefix = opResultElement.Prefix;
								string op_1_ns = opResultElement.NamespaceURI;
								if (op_1_prefix == null || op_1_prefix.Length <= 0) {
									if (op_1_ns != null && op_1_ns.Length > 0) {
										string prefix1 = docElement.GetPrefixOfNamespace(op_xmlns);
										if (prefix1 != null) {
											opResultElement.Prefix = prefix1;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Hashes the UTF-8 bytes of the document's outer XML with MD5 and appends each hash byte
		/// as lowercase hex, so documents with identical serialized text give the same key.
		/// </summary>
		public static string toMD5(XmlDocument doc) {
			string xmlString = doc.OuterXml;
			byte[] text = Encoding.UTF8.GetBytes(xmlString);
			MD5 md5 = MD5.Create();
			byte[] bytes = md5.ComputeHash(text);

			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < bytes.Length; i++) {
				stringBuilder.Append(bytes[i].ToString("x"));
			}
			
			return stringBuilder.ToString();
		}
	}
}
