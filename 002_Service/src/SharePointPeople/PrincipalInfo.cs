namespace BravoRo.SharePointPeople {
    
    /// <summary>A user or group found by People.SearchPrincipals.</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sharepoint/soap/")]
    public partial class PrincipalInfo {
        
        private string accountNameField;
        
        private int userInfoIDField;
        
        private string displayNameField;
        
        private string emailField;
        
        private string departmentField;
        
        private string titleField;
        
        private bool isResolvedField;
        
        private PrincipalInfo[] moreMatchesField;
        
        private SPPrincipalType principalTypeField;
        
        /// <remarks/>
        public string AccountName {
            get {
                return this.accountNameField;
            }
            set {
                this.accountNameField = value;
            }
        }
        
        /// <remarks/>
        public int UserInfoID {
            get {
                return this.userInfoIDField;
            }
            set {
                this.userInfoIDField = value;
            }
        }
        
        /// <remarks/>
        public string DisplayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        /// <remarks/>
        public string Email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        /// <remarks/>
        public string Department {
            get {
                return this.departmentField;
            }
            set {
                this.departmentField = value;
            }
        }
        
        /// <remarks/>
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        /// <remarks/>
        public bool IsResolved {
            get {
                return this.isResolvedField;
            }
            set {
                this.isResolvedField = value;
            }
        }
        
        /// <remarks/>
        public PrincipalInfo[] MoreMatches {
            get {
                return this.moreMatchesField;
            }
            set {
                this.moreMatchesField = value;
            }
        }
        
        /// <remarks/>
        public SPPrincipalType PrincipalType {
            get {
                return this.principalTypeField;
            }
            set {
                this.principalTypeField = value;
            }
        }
    }
}
