// Plain stand-in for Microsoft SharePoint (a host program), keeping the site in a local folder.
// Web part base class and the attributes 001's web parts use, the context web, the form digest and the encoders.
using System;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;

namespace Microsoft.SharePoint.WebPartPages
{
    public class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        // Subclasses write their content here, as in SharePoint.
        protected virtual void RenderWebPart(HtmlTextWriter output)
        {
        }

        // As in SharePoint, the part's own output replaces the panel's: Mono's WebPart cannot render the <div>
        // (its Direction throws NotImplementedException).
        protected override void Render(HtmlTextWriter writer)
        {
            RenderWebPart(writer);
        }

        // "_WPR_" becomes the web part resources URL: the appSetting Microsoft.SharePoint.WebPartResources
        // ("~/" allowed), else the application path ("" at the root), with no trailing slash.
        public string ReplaceTokens(string input)
        {
            if (input == null)
            {
                return null;
            }
            string wpr = WebConfigurationManager.AppSettings["Microsoft.SharePoint.WebPartResources"];
            if (string.IsNullOrEmpty(wpr))
            {
                wpr = HttpRuntime.AppDomainAppVirtualPath ?? "/";
            }
            else if (wpr.StartsWith("~"))
            {
                wpr = VirtualPathUtility.ToAbsolute(wpr);
            }
            return input.Replace("_WPR_", wpr.TrimEnd('/'));
        }
    }

    /// <summary>
    /// Only Personal is defined here, while SharePoint's Storage also has None and Shared.
    /// </summary>
    public enum Storage
    {
        Personal
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class WebPartStorageAttribute : Attribute
    {
        public WebPartStorageAttribute(Storage storage)
        {
            Storage = storage;
        }

        public Storage Storage { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FriendlyNameAttribute : Attribute
    {
        public FriendlyNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    public class SPControl : Control
    {
        // The web of the site the request's URL lies in.
        public static SPWeb GetContextWeb(HttpContext context)
        {
            return new SPSite(context.Request.Url.AbsoluteUri).OpenWeb();
        }
    }

    // The hidden field __REQUESTDIGEST of a web part page's form; its value holds until the application restarts.
    public class FormDigest : Control
    {
        internal static readonly string Digest = Guid.NewGuid().ToString("N");

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"hidden\" name=\"__REQUESTDIGEST\" value=\"" + Digest + "\">");
        }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public static class SPEncode
    {
        // Decodes %XX escapes; '+' stays as it is (URL path rules).
        public static string UrlDecodeAsUrl(string url)
        {
            return Uri.UnescapeDataString(url);
        }

        // The text as it may stand inside a JavaScript string literal.
        public static string ScriptEncode(string text)
        {
            return HttpUtility.JavaScriptStringEncode(text);
        }

        public static string HtmlEncode(string text)
        {
            return HttpUtility.HtmlEncode(text);
        }
    }

    public static class SPUtility
    {
        // True when the posted form carries the digest a FormDigest control of this application wrote.
        public static bool ValidateFormDigest()
        {
            return Microsoft.SharePoint.WebControls.FormDigest.Digest.Equals(HttpContext.Current.Request.Form["__REQUESTDIGEST"]);
        }
    }
}
