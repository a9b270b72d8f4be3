// Plain stand-in for Microsoft SharePoint (a host program), keeping the site in a local folder.
// The site is the web application (server-relative URL = its virtual path). Its content lives in the folder the
// appSetting Microsoft.SharePoint.SiteFolder names (relative values and "~/" against the application folder),
// by default <application folder>/App_Data/SharePoint: the URL <site>/a/b.xml is the file <folder>/a/b.xml.
// A document library is a first-level folder; its form template is <library>/Forms/template.xsn.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Configuration;

namespace Microsoft.SharePoint
{
    public class SPSite : IDisposable
    {
        private readonly string authority; // "http://host:port"
        private readonly string folder;

        // url: an absolute URL of the site or of anything below it.
        public SPSite(string url)
        {
            int s = url.IndexOf("://", StringComparison.Ordinal);
            if (s < 0)
            {
                throw new ArgumentException("An absolute URL is needed: " + url, "url");
            }
            int p = url.IndexOfAny(new[] { '/', '?', '#' }, s + 3);
            authority = p < 0 ? url : url.Substring(0, p);
            ServerRelativeUrl = HttpRuntime.AppDomainAppVirtualPath ?? "/";
            Url = authority + ServerRelativeUrl.TrimEnd('/');

            string app = HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory;
            string f = WebConfigurationManager.AppSettings["Microsoft.SharePoint.SiteFolder"];
            if (string.IsNullOrEmpty(f))
            {
                f = Path.Combine("App_Data", "SharePoint");
            }
            else if (f.StartsWith("~/"))
            {
                f = f.Substring(2);
            }
            folder = Path.GetFullPath(Path.Combine(app, f)).TrimEnd(Path.DirectorySeparatorChar);
            SitePath(url); // throws when the URL is not below the site
        }

        public string ServerRelativeUrl { get; }

        internal string Url { get; }

        internal string Folder
        {
            get { return folder; }
        }

        public SPWeb OpenWeb()
        {
            return new SPWeb(this);
        }

        // Nothing to release: the site is a folder.
        public void Dispose()
        {
        }

        public string MakeFullUrl(string url)
        {
            // SharePoint's MakeFullUrl is for a server-relative URL. This stub also returns an
            // absolute URL unchanged and accepts a site-relative one.
            if (url.IndexOf("://", StringComparison.Ordinal) >= 0)
            {
                return url;
            }
            string path = SitePath(url);
            return path.Length == 0 ? Url : Url + "/" + path;
        }

        // The path below the site ("" for the site itself, no leading or trailing '/') of an absolute,
        // server-relative ("/…") or site-relative URL. A server-relative URL that lost its leading '/'
        // (001 strips it before MakeFullUrl) is recognised by the site's own path at its start.
        internal string SitePath(string url)
        {
            string path = url;
            int s = path.IndexOf("://", StringComparison.Ordinal);
            if (s >= 0)
            {
                int p = path.IndexOf('/', s + 3);
                path = p < 0 ? "/" : path.Substring(p);
                int q = path.IndexOfAny(new[] { '?', '#' });
                if (q >= 0)
                {
                    path = path.Substring(0, q);
                }
            }
            string root = ServerRelativeUrl.TrimEnd('/'); // "" or "/app"
            if (!path.StartsWith("/") && root.Length > 0
                && (path + "/").StartsWith(root.Substring(1) + "/", StringComparison.OrdinalIgnoreCase))
            {
                path = "/" + path;
            }
            if (path.StartsWith("/"))
            {
                if (!(path + "/").StartsWith(root + "/", StringComparison.OrdinalIgnoreCase))
                {
                    throw new FileNotFoundException("The URL " + url + " is not below the site " + Url + ".");
                }
                path = path.Substring(root.Length);
            }
            return path.Trim('/');
        }

        internal string PhysicalPath(string sitePath)
        {
            string full = Path.GetFullPath(Path.Combine(folder, sitePath.Replace('/', Path.DirectorySeparatorChar)));
            if (full != folder && !full.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                throw new UnauthorizedAccessException("The URL " + sitePath + " leaves the site.");
            }
            return full;
        }

        internal string ServerRelative(string sitePath)
        {
            return sitePath.Length == 0 ? ServerRelativeUrl : ServerRelativeUrl.TrimEnd('/') + "/" + sitePath;
        }
    }

    public class SPWeb : IDisposable
    {
        internal SPWeb(SPSite site)
        {
            Site = site;
        }

        public SPSite Site { get; }

        public string Url
        {
            get { return Site.Url; }
        }

        // No effect here: the web parts check the form digest themselves (SPUtility.ValidateFormDigest).
        public bool AllowUnsafeUpdates { get; set; }

        // The stand-in has no users or roles: every request acts as the site's owner, who holds every permission.
        public bool DoesUserHavePermissions(SPBasePermissions permissions)
        {
            return true;
        }

        // Nothing to release, as for the site.
        public void Dispose()
        {
        }

        public SPListCollection Lists
        {
            get { return new SPListCollection(this); }
        }

        public SPFile GetFile(string url)
        {
            return new SPFile(this, Site.SitePath(url));
        }

        public SPFolder GetFolder(string url)
        {
            return new SPFolder(this, Site.SitePath(url));
        }
    }

    public enum SPBasePermissions
    {
        ManageWeb
    }

    public class SPFile
    {
        private readonly SPWeb web;
        private readonly string path;

        internal SPFile(SPWeb web, string path)
        {
            this.web = web;
            this.path = path;
        }

        private string Physical
        {
            get { return web.Site.PhysicalPath(path); }
        }

        public string ServerRelativeUrl
        {
            get { return web.Site.ServerRelative(path); }
        }

        public long Length
        {
            get { return new FileInfo(Physical).Length; }
        }

        public DateTime TimeLastModified
        {
            get
            {
                string p = Physical;
                if (!File.Exists(p))
                {
                    throw new FileNotFoundException("The file " + ServerRelativeUrl + " does not exist.", p);
                }
                return File.GetLastWriteTimeUtc(p);
            }
        }

        public SPFolder ParentFolder
        {
            get
            {
                int i = path.LastIndexOf('/');
                return new SPFolder(web, i < 0 ? "" : path.Substring(0, i));
            }
        }

        public byte[] OpenBinary()
        {
            return File.ReadAllBytes(Physical);
        }

        public void SaveBinary(byte[] file)
        {
            File.WriteAllBytes(Physical, file);
        }
    }

    public class SPFolder
    {
        internal SPFolder(SPWeb web, string path)
        {
            ParentWeb = web;
            Url = path;
        }

        public SPWeb ParentWeb { get; }

        // Site-relative, as in SharePoint ("Shared Documents/sub").
        public string Url { get; }

        public string ServerRelativeUrl
        {
            get { return ParentWeb.Site.ServerRelative(Url); }
        }

        public SPFileCollection Files
        {
            get { return new SPFileCollection(this); }
        }

        // The library is the first folder of the path; Guid.Empty for the site's own folder.
        public Guid ContainingDocumentLibrary
        {
            get { return Url.Length == 0 ? Guid.Empty : SPList.IdOf(Url.Split('/')[0]); }
        }
    }

    public class SPFileCollection
    {
        private readonly SPFolder folder;

        internal SPFileCollection(SPFolder folder)
        {
            this.folder = folder;
        }

        // url: a file name in this folder or a site-relative, server-relative or absolute URL.
        // An existing file is not overwritten (IOException), as in SharePoint.
        public SPFile Add(string url, byte[] file)
        {
            SPWeb web = folder.ParentWeb;
            string path = url.IndexOf('/') >= 0 ? web.Site.SitePath(url)
                : folder.Url.Length == 0 ? url : folder.Url + "/" + url;
            using (FileStream stream = new FileStream(web.Site.PhysicalPath(path), FileMode.CreateNew))
            {
                stream.Write(file, 0, file.Length);
            }
            return new SPFile(web, path);
        }
    }

    public class SPListCollection
    {
        private readonly SPWeb web;

        internal SPListCollection(SPWeb web)
        {
            this.web = web;
        }

        public SPList this[Guid id]
        {
            get
            {
                foreach (string dir in Directory.GetDirectories(web.Site.Folder))
                {
                    string name = Path.GetFileName(dir);
                    if (SPList.IdOf(name) == id)
                    {
                        return new SPDocumentLibrary(web, name);
                    }
                }
                throw new ArgumentException("No document library has the id " + id + ".", "id");
            }
        }
    }

    public class SPList
    {
        internal SPList(SPWeb web, string name)
        {
            RootFolder = new SPFolder(web, name);
        }

        public SPFolder RootFolder { get; }

        // A library's id: the MD5 hash of its folder name.
        internal static Guid IdOf(string name)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
            }
        }
    }

    public class SPDocumentLibrary : SPList
    {
        internal SPDocumentLibrary(SPWeb web, string name) : base(web, name)
        {
        }

        // Server-relative, as in SharePoint.
        public string DocumentTemplateUrl
        {
            get { return RootFolder.ServerRelativeUrl + "/Forms/template.xsn"; }
        }
    }
}
