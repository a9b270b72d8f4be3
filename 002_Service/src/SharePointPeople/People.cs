namespace BravoRo.SharePointPeople {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    /// <summary>Client proxy of the SharePoint People web service (_vti_bin/People.asmx), the operations used here.</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="PeopleSoap", Namespace="http://schemas.microsoft.com/sharepoint/soap/")]
    public partial class People : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public People() {
            this.Url = global::BravoRo.Properties.Settings.Default.BravoRo_Service_SharePointPeople_People;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/sharepoint/soap/SearchPrincipals", RequestNamespace="http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace="http://schemas.microsoft.com/sharepoint/soap/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PrincipalInfo[] SearchPrincipals(string searchText, int maxResults, SPPrincipalType principalType) {
            object[] results = this.Invoke("SearchPrincipals", new object[] {
                        searchText,
                        maxResults,
                        principalType});
            return ((PrincipalInfo[])(results[0]));
        }
    }
}
