namespace BravoRo.SharePointPeople {
    
    /// <summary>The kinds of principal People.SearchPrincipals looks for (an xsd:list, hence flags).</summary>
    [System.FlagsAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sharepoint/soap/")]
    public enum SPPrincipalType {
        
        /// <remarks/>
        None = 0,
        
        /// <remarks/>
        User = 1,
        
        /// <remarks/>
        DistributionList = 2,
        
        /// <remarks/>
        SecurityGroup = 4,
        
        /// <remarks/>
        SharePointGroup = 8,
        
        /// <remarks/>
        All = 15,
    }
}
