<%@ WebService Language="C#" Class="Data" %>
// The web service the tests' forms load from, query and submit to; what was submitted Store.ashx gives back.
using System.Web;
using System.Web.Services;

[WebService(Namespace = "http://bravoro.test/")]
public class Data : WebService
{
    [WebMethod]
    public string[] GetRows() { return new[] { "Ann", "Bob" }; }

    [WebMethod]
    public string Find(string name) { return name + " found"; }

    [WebMethod]
    public void Save(string name) { HttpContext.Current.Application["last"] = "Save " + name; }
}
