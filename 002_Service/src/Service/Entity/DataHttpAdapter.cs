/*
 * Adds to DataAdapter the address of an HTTP source, user credentials and proxy settings as plain
 * get/set strings, so its Type reports DataAdapter.HTTP. Unlike the ADO and list adapters, it does
 * not implement ICloneable.
 */
using System;
using System.Security;

using BravoRo.Service.Util;

namespace BravoRo.Service.Entity
{
	/// <summary>
	/// Summary description for DataHttpAdapter.
	/// </summary>
	public class DataHttpAdapter : DataAdapter
	{
        private String url;
        private String userName;
        /// <summary>
        /// Stored and returned exactly as assigned; this class applies no transformation to it.
        /// </summary>
        private String password;
        private String proxy;
        private String proxyUserName;
        private String proxyPassword;


        public String URL
        {
            get { return url; }
            set { url = value; }
        }

        public String UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public String Password
        {
            get { return password; }
            set { password = value; }
        }

        public String Proxy
        {
            get { return proxy; }
            set { proxy = value; }
        }

        public String ProxyUserName
        {
            get { return proxyUserName; }
            set { proxyUserName = value; }
        }
        public String ProxyPassword
        {
            get { return proxyPassword; }
            set { proxyPassword = value; }
        }
    }
}
