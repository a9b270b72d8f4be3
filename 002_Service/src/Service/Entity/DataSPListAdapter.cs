/*
 * Describes a list data source by site URL, list URL, authentication mode, credentials and domain,
 * plus query and submit flags; its inherited Type reports DataAdapter.SPLIST. All values are
 * stored as assigned, with no validation or defaults beyond false for the flags.
 */
using System;

namespace BravoRo.Service.Entity
{
    /// <summary>
    /// Summary description for DataSPListAdapter.
    /// </summary>
    public class DataSPListAdapter : DataAdapter, System.ICloneable
    {
        private String siteUrl;
        private String url;
        private String authenticationMode;
        private String userName;
        private String password;
        private String domain;

        private bool queryAllowedValue;
        private bool submitAllowedValue;

        public String SiteUrl
        {
            get { return siteUrl; }
            set { siteUrl = value; }
        }
        public String Url
        {
            get { return url; }
            set { url = value; }
        }
        public String AuthenticationMode
        {
            get { return authenticationMode; }
            set { authenticationMode = value; }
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
        public String Domain
        {
            get { return domain; }
            set { domain = value; }
        }
        /// <summary>
        /// Declared on this class, not on DataAdapter, so code holding only a DataAdapter reference
        /// needs a cast to read the flag.
        /// </summary>
        public bool QueryAllowed
        {
            get { return queryAllowedValue; }
            set { queryAllowedValue = value; }
        }
        public bool SubmitAllowed
        {
            get { return submitAllowedValue; }
            set { submitAllowedValue = value; }
        }

        /// <summary>
        /// Shallow copy; because every field here, including the inherited name, is a string or a
        /// bool, the copy shares no mutable state with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
