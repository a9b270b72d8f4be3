using BravoRo.Service.Util;
namespace BravoRo.Service
{
    namespace Util
    {
        /// <summary>
        ///  Defines a helper class for proxy configuration info.
        /// </summary>
        public class WebProxyConfiguration
        {
            /// <summary>
            /// Every property starts null. None of the setters validates or normalises its value.
            /// </summary>
            public WebProxyConfiguration()
            {
            }
            private string url;
            /// <summary>
            /// Gets or sets the url of the web proxy.
            /// </summary>
            /// <value>The url of the web proxy.</value>
            public string Url
            {
                get { return url; }
                set { url = value; }
            }
            private string authType;
            /// <summary>
            /// Gets or sets the authentication type of the web proxy.
            /// </summary>
            /// <value>The authentication type of the web proxy.</value>
            public string AuthType
            {
                // AuthType is kept as free text, and this class does not check which values are
                // accepted.
                get { return authType; }
                set { authType = value; }
            }
            private string domain;
            /// <summary>
            /// Gets or sets the domain of the web proxy.
            /// </summary>
            /// <value>The domain of the web proxy.</value>
            public string Domain
            {
                get { return domain; }
                set { domain = value; }
            }
            private string userName;
            /// <summary>
            /// Gets or sets the user name of the web proxy.            
            /// </summary>
            /// <value>The user name of the web proxy.</value>
            public string UserName
            {
                get { return userName; }
                set { userName = value; }
            }
            private string password;
            /// <summary>
            /// Gets or sets the password of the web proxy.
            /// </summary>
            /// <value>The password of the web proxy.</value>
            public string Password
            {
                // The password is held as the given string, with no transformation.
                get { return password; }
                set { password = value; }
            }
        }
    }
}
