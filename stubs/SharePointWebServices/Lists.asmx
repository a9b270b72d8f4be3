<%@ WebService Language="C#" Class="Lists" %>
// Stands in for SharePoint's Lists web service (_vti_bin/Lists.asmx): GetListItems answers from the local
// store Lists.xml beside this file (one <list name="{guid}"> of z:row elements for each list).
using System.Web;
using System.Web.Services;
using System.Xml;

[WebService(Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
public class Lists : WebService
{
    [WebMethod]
    public XmlNode GetListItems(string listName, string viewName, XmlNode query, XmlNode viewFields, string rowLimit, XmlNode queryOptions, string webID)
    {
        XmlDocument store = new XmlDocument();
        store.Load(HttpContext.Current.Server.MapPath("Lists.xml"));
        XmlElement list = (XmlElement)store.SelectSingleNode("/lists/list[@name='" + listName + "']");
        if (list == null) throw new System.ArgumentException("List does not exist: " + listName);
        XmlDocument answer = new XmlDocument();
        answer.LoadXml("<listitems xmlns:s='uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882' xmlns:rs='urn:schemas-microsoft-com:rowset' xmlns:z='#RowsetSchema'><rs:data/></listitems>");
        XmlNode data = answer.DocumentElement.FirstChild;
        foreach (XmlNode row in list.ChildNodes)
            if (row is XmlElement) data.AppendChild(answer.ImportNode(row, true));
        ((XmlElement)data).SetAttribute("ItemCount", data.ChildNodes.Count.ToString());
        return answer.DocumentElement;
    }
}
