<%@ WebService Language="C#" Class="People" %>
// Stands in for SharePoint's People web service (_vti_bin/People.asmx): SearchPrincipals finds the
// principals of the local store People.xml beside this file whose display or account name holds the text.
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Xml;
using System.Xml.Serialization;

[WebService(Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
public class People : WebService
{
    [WebMethod]
    public PrincipalInfo[] SearchPrincipals(string searchText, int maxResults, SPPrincipalType principalType)
    {
        XmlDocument store = new XmlDocument();
        store.Load(HttpContext.Current.Server.MapPath("People.xml"));
        List<PrincipalInfo> found = new List<PrincipalInfo>();
        foreach (XmlElement p in store.DocumentElement.SelectNodes("principal"))
        {
            string display = p.GetAttribute("DisplayName"), account = p.GetAttribute("AccountName");
            if (found.Count < maxResults && (display.ToLower().Contains(searchText.ToLower()) || account.ToLower().Contains(searchText.ToLower())))
                found.Add(new PrincipalInfo { AccountName = account, DisplayName = display, Email = p.GetAttribute("Email"), IsResolved = true, PrincipalType = SPPrincipalType.User });
        }
        return found.ToArray();
    }
}

[XmlType(Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
public class PrincipalInfo
{
    public string AccountName;
    public int UserInfoID;
    public string DisplayName;
    public string Email;
    public string Department;
    public string Title;
    public bool IsResolved;
    public PrincipalInfo[] MoreMatches;
    public SPPrincipalType PrincipalType;
}

[System.Flags]
[XmlType(Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
public enum SPPrincipalType { None = 0, User = 1, DistributionList = 2, SecurityGroup = 4, SharePointGroup = 8, All = 15 }
