/*
 * Defines small data holders used elsewhere in the service. VersionCode splits a dotted version
 * string into up to four numeric parts, orders two versions part by part, and prints a version
 * back in four-part form. Upgrade carries an XML document together with its XSL prefix, its
 * namespace resolver and two flags. JetConfig holds one list, and DataField pairs a SharePoint
 * name with an InfoPath name. The types share no state; other code fills and reads their fields
 * and properties.
 */
using System;
using System.Collections;
using System.Web;
using System.Xml;
using Microsoft.Office.Interop.InfoPath.SemiTrust;

using BravoRo.Service.Util;
using BravoRo.Service.ManagedCode;
using Microsoft.Win32;

using BravoRo.Service.Worker;


namespace BravoRo.Service.Entity{
    /// <summary>
    /// Parts are compared most significant first, and any part missing from the parsed string stays
    /// at 0.
    /// </summary>
    public class VersionCode{
        public long code1;
        public long code2;
        public long code3;
        public long code4;

        public VersionCode(int c1, int c2, int c3, int c4){
            this.code1 = c1;
            this.code2 = c2;
            this.code3 = c3;
            this.code4 = c4;
        }

        /// <summary>
        /// Reads one to four dot-separated parts, in order, into code1 to code4, so "3.1" gives 3,
        /// 1, 0, 0. A part that Int64.Parse rejects, such as "3.x", throws.
        /// </summary>
        public VersionCode(String versionCode){
            StringTokenizer st = new StringTokenizer(versionCode,".");
            try{
                if(st.Count == 1){
                    code1 = Int64.Parse(st.NextToken());
                } else if(st.Count == 2){
                    code1 = Int64.Parse(st.NextToken());
                    code2 = Int64.Parse(st.NextToken());
                } else if(st.Count == 3){
                    code1 = Int64.Parse(st.NextToken());
                    code2 = Int64.Parse(st.NextToken());
                    code3 = Int64.Parse(st.NextToken());
                }else if(st.Count == 4){
                    code1 = Int64.Parse(st.NextToken());
                    code2 = Int64.Parse(st.NextToken());
                    code3 = Int64.Parse(st.NextToken());
                    code4 = Int64.Parse(st.NextToken());
                } else{
                    throw new ObtaLioException("Version format is not valid.","VC01");
                }
            } catch (System.Exception) {
                // This catch handles every exception from the block, including the VC01 one thrown
                // for five or more parts, so callers receive code VC02 for any rejected string.
                throw new ObtaLioException("Version format is not valid.","VC02");
            }
        }

        //return 0   versionCode == this
        //return < 0    this < versionCode
        //return > 0    this > versionCode
       
        public int compare(VersionCode versionCode){
            if(( this.code1 == versionCode.code1) &&
                (this.code2 == versionCode.code2) &&
                (this.code3 == versionCode.code3) &&
                (this.code4 == versionCode.code4)){
                return 0;
            }
            if(this.code1 < versionCode.code1){
                return -1;
            }
            if (this.code1 > versionCode.code1) {
                return 1;
            }
            if (this.code2 < versionCode.code2) {
                return -1;
            }
            if (this.code2 > versionCode.code2) {
                return 1;
            }

            if (this.code3 < versionCode.code3) {
                return -1;
            }
            if (this.code3 > versionCode.code3) {
                return 1;
            }

            if (this.code4 < versionCode.code4) {
                return -1;
            }

            // Reached only when code1 to code3 match and code4 is not smaller. Equality was ruled
            // out first, so code4 is larger here.
            return 1;
      
        }

        public String Value() {
            return this.code1 + "." + this.code2 + "." + this.code3 + "." + this.code4;
        }
    }

    /// <summary>
    /// Has no logic of its own; each property reads or writes its backing field directly.
    /// </summary>
    public class Upgrade {
        private System.Xml.XmlDocument doc;
        private String xslPrefix;
        private NamespaceResolver nsResolver;

        private bool useScript;
        private bool doNothing;


        public System.Xml.XmlDocument Doc {
            get {
                return this.doc;
            }
            set {
                this.doc = value;
            }
        }

        public NamespaceResolver NsResolver {
            get {
                return this.nsResolver;
            }
            set {
                this.nsResolver = value;
            }
        }
        public String XslPrefix {
            get {
                return this.xslPrefix;
            }
            set {
                this.xslPrefix = value;
            }
        }

        public bool UseScript {
            get {
                return this.useScript;
            }
            set {
                this.useScript = value;
            }
        }

        public bool DoNothing {
            get {
                return this.doNothing;
            }
            set {
                this.doNothing = value;
            }
        }


    }


    public class JetConfig{
        private ArrayList xsnConfigList;
        /// <summary>
        /// Stays null until the setter is called.
        /// </summary>
        public ArrayList XsnConfigList {
            get {
                return xsnConfigList;
            }
            set {
                xsnConfigList = value;
            }
        }
    }

    /// <summary>
    /// Maps one field's SharePoint name to its InfoPath name; both start null.
    /// </summary>
    public class DataField{
        private String sharepointName;
        private String infopathName;

        public String SharePointName {
            get {
                return sharepointName;
            }
            set {
                sharepointName = value;
            }
        }
        public String InfoPathName {
            get {
                return infopathName;
            }
            set {
                infopathName = value;
            }
        }
    }


}
