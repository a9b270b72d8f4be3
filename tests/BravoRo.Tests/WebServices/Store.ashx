<%@ WebHandler Language="C#" Class="Store" %>
// A POST keeps its body; a GET gives back what was posted or saved last.
using System.IO;
using System.Web;

public class Store : IHttpHandler
{
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        if (context.Request.HttpMethod == "POST")
            context.Application["last"] = new StreamReader(context.Request.InputStream).ReadToEnd();
        else
            context.Response.Write(context.Application["last"]);
    }
}
