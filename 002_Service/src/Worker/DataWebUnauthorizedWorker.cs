/*
 * Turns an HTTP 401 failure from a web data adapter into an UnauthorizedConnection record and
 * later supplies credentials for retrying that adapter. checkUnauthorizedWebAdapter reads the
 * WWW-Authenticate header into a scheme and realm. It stamps both onto the adapter and adds a
 * deduplicated entry to the form's UnauthorizedConnectionList. When the adapter is called again,
 * findLoginConnection picks saved login data from the session or the form. getCredentialCache then
 * builds the ICredentials for the request from it. parseLoginDataObject fills
 * form.LoginConnectionList from numbered request parameters, so it must run before
 * findLoginConnection can find posted logins.
 */
using System;
using System.Data;
using System.Net;
using System.Text;
using System.Web;

using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
    internal class DataWebUnauthorizedWorker
	{
        /// <summary>
        /// Returns null for anything that is not a 401 protocol error or whose challenge scheme is
        /// not recognised, so callers can treat null as "not an authentication problem".
        /// </summary>
        public static UnauthorizedConnection checkUnauthorizedWebAdapter(Form form,
			DataWebAdapter webAdapter, Exception e ){  
			if ( e is WebException ){
				WebException webException = (WebException)e;
				if ( webException.Status.Equals( WebExceptionStatus.ProtocolError) &&
					webException.Message.IndexOf("401") > 0 ){
					UnauthorizedConnection unauthConn = parseUnauthorizedConnection( webException, webAdapter.Name );
                    if (unauthConn == null)
                        return null;         
					// Both fields are set inside one lock on the adapter so code that locks the
					// same adapter never sees a new scheme paired with an old realm;
					// findLoginConnection later matches session entries against exactly these two
					// values.
					lock( webAdapter ){
						webAdapter.AuthenticateType = unauthConn.AuthenticateType;
						webAdapter.Realm = unauthConn.Realm;
					}
					// Registered on the form so the same scheme and realm is listed once, however
					// many adapters fail against it.
					addUnauthorizedConnection( form, unauthConn );
					return unauthConn;
				}
				else{
					FileLog.log("WebException.Status: " + webException.Status);
				}
			}
			return null;  // Nothing matched!
		}

        /// <summary>
        /// Returns null when the response has no WWW-Authenticate header or its scheme is none of
        /// Basic, Digest, NTLM or Negotiate; the realm comes from the header for Basic and Digest,
        /// and from the host for the Windows schemes.
        /// </summary>
        private static UnauthorizedConnection parseUnauthorizedConnection(WebException webException, string name)
		{
            UnauthorizedConnection unauthConn = new UnauthorizedConnection();
			unauthConn.ConnectionName = name;
			String wwwAuthenticate = webException.Response.Headers["WWW-Authenticate"];
			if ( wwwAuthenticate != null ){
				if ( wwwAuthenticate.StartsWith("Basic") ){
					unauthConn.AuthenticateType = "Basic";
					unauthConn.Realm = getRealm( wwwAuthenticate );
				}
				else if ( wwwAuthenticate.StartsWith("Digest") ){
					unauthConn.AuthenticateType = "Digest";
					unauthConn.Realm = getRealm( wwwAuthenticate );
				}
				else if ( wwwAuthenticate.Equals("NTLM")){
					unauthConn.AuthenticateType = "NTLM";
					// NTLM challenges carry no realm, so the response Host header, or failing that
					// the host of the response URI, stands in as the realm used for matching.
					unauthConn.Realm = webException.Response.Headers["Host"];
					if ( unauthConn.Realm == null ){
						unauthConn.Realm = webException.Response.ResponseUri.Host;
					}
				}
				else if ( wwwAuthenticate.Equals("Negotiate,NTLM")){
					unauthConn.AuthenticateType = "NTLM";
					unauthConn.Realm = webException.Response.Headers["Host"];
					if ( unauthConn.Realm == null ){
						unauthConn.Realm = webException.Response.ResponseUri.Host;
					}
				}
				else if ( wwwAuthenticate.StartsWith("Negotiate") ){
                    unauthConn.AuthenticateType = "Negotiate";
					unauthConn.Realm = webException.Response.Headers["Host"];
					if ( unauthConn.Realm == null ){
						unauthConn.Realm = webException.Response.ResponseUri.Host;
					}
				}
				else{ 
					return null;
				}
			}else{
				return null;
			}
			return unauthConn;
		}

		/// <summary>
		/// Example: for Basic realm="Example", pos is 6, the value starts at 6 + 7 = 13 (just past
		/// realm="), and the closing quote at 20 gives Substring(13, 7) = "Example"; returns null
		/// if either quote is not found.
		/// </summary>
		private static String getRealm( String wwwAuthenticate )
		{
			int pos = wwwAuthenticate.IndexOf( "realm=\"" );
			if ( pos > 0 ){
				int pos2 = wwwAuthenticate.IndexOf( "\"", pos + 7 );
				if ( pos2 > 0 ){
					return wwwAuthenticate.Substring( pos + 7, pos2 - pos - 7 );
				}
			}
			return null;
		}

        /// <summary>
        /// Skips the add when an entry with the same authentication type and realm already exists,
        /// comparing through StringUtil.EqualsNotNull; the connection name plays no part in the
        /// match.
        /// </summary>
        private static void addUnauthorizedConnection(Form form, UnauthorizedConnection unauthConnection)
		{
			foreach ( UnauthorizedConnection conn in form.UnauthorizedConnectionList ){
				if ( StringUtil.EqualsNotNull( conn.AuthenticateType, unauthConnection.AuthenticateType ) &&
					StringUtil.EqualsNotNull( conn.Realm, unauthConnection.Realm ) ){
					return;
				}
			}
			form.UnauthorizedConnectionList.Add( unauthConnection );
		}

        /// <summary>
        /// Lookup order: session entry keyed by WEB_ADAPTER_PREFIX plus adapter name, then a posted
        /// login with the same connection name, then a session entry keyed by adapter Id, then any
        /// session UnauthorizedConnection whose type and realm match the adapter's, and finally a
        /// copy of the first posted login.
        /// </summary>
        public static UnauthorizedConnection findLoginConnection(Form form, DataWebAdapter webAdapter)
		{
			if ( form.HttpContext.Session != null ){
                UnauthorizedConnection unauthConn = (UnauthorizedConnection)form.HttpContext.Session[JetConstant.WEB_ADAPTER_PREFIX + webAdapter.Name];
                if (unauthConn != null)
                {
					return unauthConn;
				}
			}
			foreach ( UnauthorizedConnection loginConnection in form.LoginConnectionList ){
				if ( loginConnection.ConnectionName.Equals( webAdapter.Name ) ){
					return loginConnection;
				}
			}
			if ( form.HttpContext.Session != null ){
				UnauthorizedConnection unauthConn = (UnauthorizedConnection)form.HttpContext.Session[webAdapter.Id];
                if (unauthConn != null)
                {
					return unauthConn;
				}
				foreach( String key in form.HttpContext.Session.Keys ){
					Object sessionValue = form.HttpContext.Session[key];
					if ( sessionValue is UnauthorizedConnection ){
						UnauthorizedConnection existingUnauthConn = (UnauthorizedConnection)sessionValue;
						if ( StringUtil.EqualsNotNull( existingUnauthConn.AuthenticateType, webAdapter.AuthenticateType ) &&
							StringUtil.EqualsNotNull( existingUnauthConn.Realm, webAdapter.Realm ) ){
							// The session object is cloned before renaming so the stored entry
							// keeps its own ConnectionName; the copy is added to
							// LoginConnectionList so the next lookup for this adapter finds it by
							// name in the earlier loop.
							UnauthorizedConnection newUnauthConn = (UnauthorizedConnection)existingUnauthConn.Clone();
							newUnauthConn.ConnectionName = webAdapter.Name;
							form.LoginConnectionList.Add( newUnauthConn );
							return newUnauthConn;
						}
					}
				}
			}
			// Last resort: reuse the first posted login for an adapter with no match of its own;
			// this clone is returned but not added to the list.
			if ( form.LoginConnectionList.Count > 0 ){
				UnauthorizedConnection conn = (UnauthorizedConnection)((UnauthorizedConnection)form.LoginConnectionList[0]).Clone();
				conn.ConnectionName = webAdapter.Name;
				return conn;
			}
			return null;
		}

        /// <summary>
        /// Scans every session value for an UnauthorizedConnection with the same type and realm and
        /// returns a renamed clone; returns null when there is no session or no match.
        /// </summary>
        public static UnauthorizedConnection findMatchedUnauthorizedConnection(Form form,
			UnauthorizedConnection unauthConnection)
		{
			if ( form.HttpContext.Session == null )
				return null;
			foreach( String key in form.HttpContext.Session.Keys ){
				Object sessionValue = form.HttpContext.Session[key];
				if ( sessionValue is UnauthorizedConnection ){
					UnauthorizedConnection existingUnauthConn = (UnauthorizedConnection)sessionValue;
					if ( StringUtil.EqualsNotNull( existingUnauthConn.AuthenticateType, unauthConnection.AuthenticateType ) &&
						StringUtil.EqualsNotNull( existingUnauthConn.Realm, unauthConnection.Realm ) ){
						UnauthorizedConnection newUnauthConn = (UnauthorizedConnection)existingUnauthConn.Clone();
						newUnauthConn.ConnectionName = unauthConnection.ConnectionName;
						return newUnauthConn; 
					}
				}
			}
			return null;
		}
        /// <summary>
        /// Reads indexed parameter groups 0, 1, 2 and so on until the name parameter for an index
        /// is missing; with names present for 0 and 1 but not 2, exactly two logins are added, and
        /// any later index after a gap is ignored.
        /// </summary>
        public static void parseLoginDataObject(Form form)
		{
			int i = 0;
			while( true ) {
				String connectionName = (String)form.ParamTable[JetConstant.XDOC_PARAM_UNAUTH_NAME + i];
				if ( connectionName == null )
					break;
                UnauthorizedConnection loginConn = new UnauthorizedConnection();
				loginConn.ConnectionName = connectionName;
				loginConn.AuthenticateType = (String)form.ParamTable[JetConstant.XDOC_PARAM_UNAUTH_AUTH + i];
				loginConn.Realm = (String)form.ParamTable[JetConstant.XDOC_PARAM_UNAUTH_REALM + i];
				loginConn.Username = (String)form.ParamTable[JetConstant.XDOC_PARAM_UNAUTH_USERNAME + i];
				loginConn.Password = (String)form.ParamTable[JetConstant.XDOC_PARAM_UNAUTH_PASSWORD + i];
				form.LoginConnectionList.Add( loginConn );
				++i;
			}
		}

        /// <summary>
        /// With a login, builds a CredentialCache entry for the URI under that login's scheme;
        /// without one, a Basic-authenticated site calling its own local path forwards the current
        /// user's Basic credentials, and everything else falls back to the process's default
        /// credentials.
        /// </summary>
        public static ICredentials getCredentialCache(HttpContext httpContext, Uri uri, UnauthorizedConnection loginConnection)
		{
			if ( loginConnection != null) {
				if ( loginConnection.AuthenticateType.Equals( "Basic" ) ){
					CredentialCache cache = new CredentialCache();
					cache.Add( uri, "Basic", new NetworkCredential( loginConnection.Username, loginConnection.Password ));
					return cache;
				}
				else if ( loginConnection.AuthenticateType.Equals( "Digest" ) ){
					CredentialCache cache = new CredentialCache();
					cache.Add( uri, "Digest", new NetworkCredential( loginConnection.Username, loginConnection.Password ) );
					return cache;
				}
				else if ( loginConnection.AuthenticateType.Equals( "Negotiate" ) ){
					CredentialCache cache = new CredentialCache();
					//For resolving Negotiate authentication and NetworkCredential, A "\" is necessary in the value of username.
					int pos = loginConnection.Username.IndexOf("\\");
					if( pos > 0 ){
						String domain = loginConnection.Username.Substring(0, pos);
						String newUsername = loginConnection.Username.Substring(pos + 1);
                        cache.Add(uri, "Negotiate", new NetworkCredential(newUsername, loginConnection.Password, domain));
					}else{
						// The Windows Domain may be the value of realm.
                        cache.Add(uri, "Negotiate", new NetworkCredential(loginConnection.Username, loginConnection.Password, loginConnection.Realm));
					}
					return cache;
				}
				else if ( loginConnection.AuthenticateType.Equals( "NTLM" ) ){
					CredentialCache cache = new CredentialCache();
					//For resolving NTLM authentication and NetworkCredential, A "\" is necessary in the value of username.
					int pos = loginConnection.Username.IndexOf("\\");
					if( pos > 0 ){
						String domain = loginConnection.Username.Substring(0, pos);
						String newUsername = loginConnection.Username.Substring(pos + 1);
                        cache.Add(uri, "NTLM", new NetworkCredential(newUsername, loginConnection.Password, domain));
					}else{
						// The Windows Domain may be the value of realm.
                        cache.Add(uri, "NTLM", new NetworkCredential(loginConnection.Username, loginConnection.Password, loginConnection.Realm));
					}
					return cache;
				}
				else {
					// Any other authentication type gets the default credentials instead of the
					// posted user name and password.
					return CredentialCache.DefaultCredentials;
				}
			}
			else {
				if ( ConfigUtil.IsBasicAuthenticationSite() &&
					PathUtil.isLocalPath( httpContext, uri.ToString() ) ){
					ICredentials basicCredentials = getCurrentBasicCredentials( httpContext );
					if ( basicCredentials != null )
						return basicCredentials;
				}
				return CredentialCache.DefaultCredentials;
			}
		}
			
        /// <summary>
        /// Returns null unless the incoming request itself carried Basic authorization, in which
        /// case the user comes from AUTH_USER, or LOGON_USER when that is empty.
        /// </summary>
        private static ICredentials getCurrentBasicCredentials(HttpContext httpContext)
		{
			String httpAuth = httpContext.Request.ServerVariables[ "HTTP_AUTHORIZATION" ];
            if (httpAuth != null && httpAuth.StartsWith("Basic"))
            {
				String authUser = httpContext.Request.ServerVariables[ "AUTH_USER" ];
                if (StringUtil.IsNullOrEmpty(authUser))
                {
					authUser = httpContext.Request.ServerVariables[ "LOGON_USER" ];
				}
				String authPassword = httpContext.Request.ServerVariables[ "AUTH_PASSWORD" ];
				// Skips the six characters of "Basic " to leave the Base64 payload, which decodes
				// to user:password text.
				String srcHex = httpAuth.Substring(6);
				String src = Encoding.Default.GetString( Convert.FromBase64String( srcHex ) );
				// Everything after the first colon is the password, so a password that itself
				// contains colons survives intact.
				authPassword = src.Substring( src.IndexOf( ":" ) + 1 );
				return new NetworkCredential( authUser, authPassword );
			}
            return null;
		}
	}
}
