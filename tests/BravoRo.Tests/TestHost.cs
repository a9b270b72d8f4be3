using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Xml;
using Microsoft.CSharp;
using Xunit;

// the registry is static per AppDomain and the licence allows one XSN: the tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BravoRo.Tests
{
    public class AspNetHost : MarshalByRefObject
    {
        /// <summary>
        /// This runs inside the hosted application, so it returns that application's domain, the
        /// one InAspNet unloads.
        /// </summary>
        public AppDomain Domain { get { return AppDomain.CurrentDomain; } }

        public void Run(Action body, string root)
        {
            // Static fields are per AppDomain, so the hosted application gets the test domain's
            // root instead of searching from its own folder.
            TestHost.Root = root;
            // The exception is rethrown with its full text as a plain Exception, which can cross
            // back to the test's domain.
            try { body(); }
            catch (Exception e) { throw new Exception(e.ToString()); }  // xunit's exceptions do not cross AppDomains
        }
    }

    static class TestHost
    {
        internal static string Root = FindRoot();

        /// <summary>
        /// Root is set by its initializer before this body runs.
        /// </summary>
        static TestHost()
        {
            // CABDecoder starts extrac32.exe: the stand-in in stubs/ hands it to cabextract
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "stubs") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "BravoRo.sln"))) dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        /// <summary>An XSN (a CAB archive) made with gcab from the files of Data/name, replaced as the test says.</summary>
        public static byte[] Xsn(string name, params string[] fileAndText)
        {
            string dir = Path.Combine(Path.GetTempPath(), "xsn-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            foreach (string file in Directory.GetFiles(Path.Combine(Root, "tests", "BravoRo.Tests", "Data", name)))
                if (file.EndsWith(".cs")) Compile(file, Path.Combine(dir, Path.GetFileNameWithoutExtension(file) + ".dll"));
                else File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            // The arguments come in pairs of file name and text. A null text removes that file
            // from the copy.
            for (int i = 0; i < fileAndText.Length; i += 2)
            {
                string path = Path.Combine(dir, fileAndText[i]);
                if (fileAndText[i + 1] == null) File.Delete(path); else File.WriteAllText(path, fileAndText[i + 1]);
            }
            // The list is taken before gcab runs, so out.cab never packs itself.
            string[] files = Array.ConvertAll(Directory.GetFiles(dir), Path.GetFileName);
            // Running in the temporary folder keeps bare file names in the archive.
            var gcab = Process.Start(new ProcessStartInfo("gcab", "-c -n out.cab \"" + string.Join("\" \"", files) + "\"") { WorkingDirectory = dir, UseShellExecute = false });
            gcab.WaitForExit();
            byte[] bytes = File.ReadAllBytes(Path.Combine(dir, "out.cab"));
            // If anything above throws, the temporary folder is left behind.
            Directory.Delete(dir, true);
            return bytes;
        }

        /// <summary>Form code, as InfoPath builds it into the XSN: a library against the InfoPath interop (here its stand-in) and ObtaLio's.</summary>
        static void Compile(string source, string dll)
        {
            var options = new CompilerParameters(new[] { "System.dll", "System.Xml.dll",
                typeof(Microsoft.Office.Interop.InfoPath.SemiTrust.InfoPathEventHandlerAttribute).Assembly.Location,
                typeof(BravoRo.Service.ObtaLioService).Assembly.Location }, dll);
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(options, source);
            // Only the first compiler error is reported.
            if (results.Errors.HasErrors) throw new InvalidOperationException(results.Errors[0].ToString());
        }

        /// <summary>
        /// Runs the test's body in a fresh ASP.NET application (its own AppDomain, so its own XSN registry and licence),
        /// hosted from the test's output folder.
        /// </summary>
        public static void InAspNet(Action body, params string[] settings)
        {
            // the application's root holds bin/, a link to the test's output folder, and a Web.config pointing the
            // connections at the servers on this machine, with the test's settings (BravoRo.Service.name, value, …)
            string app = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "aspnet");
            // The folder is reused across tests. bin is a link to its parent, the output folder,
            // so the application loads the test assemblies.
            if (!Directory.Exists(app))
            {
                Directory.CreateDirectory(app);
                Process.Start("ln", "-s .. \"" + Path.Combine(app, "bin") + "\"").WaitForExit();
            }
            string adds = "";
            for (int i = 0; i < settings.Length; i += 2)
                adds += "<add key='BravoRo.Service." + settings[i] + "' value='" + settings[i + 1] + "'/>";
            // Web.config is rewritten on every call, so each test's settings replace the previous
            // test's.
            File.WriteAllText(Path.Combine(app, "Web.config"), WebConfig.Replace("URL", Servers.Url).Replace("ODBC", Servers.Odbc)
                .Replace("SMTP", "127.0.0.1").Replace("TEMP", Path.GetTempPath()).Replace("<!--SETTINGS-->", adds));
            var host = (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", app);
            // The domain is unloaded even when the body fails, so the next test starts with a
            // fresh registry, licence and session.
            try { host.Run(body, Root); }
            finally { AppDomain.Unload(host.Domain); }
        }

        // the settings that point the data connections at the servers on this machine
        const string WebConfig = @"<?xml version=""1.0""?>
<configuration>
  <configSections>
    <sectionGroup name=""applicationSettings"" type=""System.Configuration.ApplicationSettingsGroup, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"">
      <section name=""BravoRo.Properties.Settings"" type=""System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089""/>
    </sectionGroup>
  </configSections>
  <appSettings>
    <add key=""BravoRo.Service.GlobalConnectionString"" value=""ODBC""/>
    <add key=""BravoRo.Service.SmtpServer"" value=""SMTP""/>
    <add key=""BravoRo.Service.MailFrom"" value=""forms@bravoro.test""/>
    <add key=""BravoRo.Service.TempFolder"" value=""TEMP""/>
    <add key=""BravoRo.ItemPicker.DataProviderAssembly"" value=""ItemPickerDataProvider""/>
    <add key=""BravoRo.Service.InlineFilePath"" value=""/InlineFiles""/>
    <!--SETTINGS-->
  </appSettings>
  <applicationSettings>
    <BravoRo.Properties.Settings>
      <setting name=""BravoRo_Service_SharePointLists_Lists"" serializeAs=""String""><value>URL_vti_bin/Lists.asmx</value></setting>
      <setting name=""BravoRo_Service_SharePointPeople_People"" serializeAs=""String""><value>URL_vti_bin/People.asmx</value></setting>
    </BravoRo.Properties.Settings>
  </applicationSettings>
  <system.net><mailSettings><smtp><network host=""127.0.0.1"" port=""25""/></smtp></mailSettings></system.net>
</configuration>";

        /// <summary>
        /// The fields the page of a form posts back: every input of its hidden form div (the full page, or the form part
        /// of an AJAX answer), with the given fields (name, value, …) set.
        /// </summary>
        public static string[] Fields(string xhtml, params string[] changes)
        {
            string[] parts = xhtml.Split(new[] { "----$ObtaLio_Separator$----" }, StringSplitOptions.None);
            var page = new XmlDocument();
            // The second part of an AJAX answer is bare form markup, so it is wrapped in the same
            // div the XPath looks for. Without the separator, the whole page must parse as XML.
            page.LoadXml(parts.Length > 1 ? "<div id='xdoc_form'>" + parts[1] + "</div>" : xhtml);
            var fields = new List<string>();
            foreach (XmlElement input in page.SelectNodes("//div[@id='xdoc_form']/*[@name]"))
            {
                string name = input.GetAttribute("name");
                int i = Array.IndexOf(changes, name);
                fields.Add(name);
                // A match counts only at an even index, where changes holds a name; a value that
                // happens to equal a field name is ignored. A textarea keeps its text as content,
                // not in a value attribute.
                fields.Add(i >= 0 && i % 2 == 0 ? changes[i + 1] : input.Name == "textarea" ? input.InnerText : input.GetAttribute("value"));
            }
            // Changed fields the page does not hold are appended after the page's own fields.
            for (int i = 0; i < changes.Length; i += 2)
                if (!fields.Contains(changes[i])) { fields.Add(changes[i]); fields.Add(changes[i + 1]); }
            return fields.ToArray();
        }

        /// <summary>The post-back of the page of a form, as the browser sends it, in the same session.</summary>
        public static HttpContext PostBack(string xhtml, params string[] changes)
        {
            return Post(Fields(xhtml, changes));
        }

        // one user per application: every request shares the session
        static HttpSessionStateContainer session;

        /// <summary>The path on disk of a URL path of the application.</summary>
        public static string MapPath(string url)
        {
            // Without the leading slash trimmed, Path.Combine would treat the URL as rooted and
            // drop the application path.
            return Path.Combine(HttpRuntime.AppDomainAppPath, url.TrimStart('/'));
        }

        /// <summary>A request's HttpContext with a session, as ASP.NET hands one to a page; query carries the posted parameters.</summary>
        public static HttpContext Context(string query = "", string page = "xdoc.aspx", TextWriter output = null)
        {
            return WithSession(new HttpContext(new SimpleWorkerRequest(page, query, output ?? new StringWriter())));
        }

        /// <summary>A multipart POST of the fields (name, value, …) and, if a file name is given, of a file in the field "UploadFile".</summary>
        public static HttpContext Post(string[] fields, string fileName = null, byte[] file = null)
        {
            var body = new MemoryStream();
            Action<string> write = text => { byte[] b = System.Text.Encoding.UTF8.GetBytes(text); body.Write(b, 0, b.Length); };
            // The boundary is "B", so field values and file bytes must not contain a line starting
            // with "--B".
            for (int i = 0; i < fields.Length; i += 2)
                write("--B\r\nContent-Disposition: form-data; name=\"" + fields[i] + "\"\r\n\r\n" + fields[i + 1] + "\r\n");
            if (fileName != null)
            {
                write("--B\r\nContent-Disposition: form-data; name=\"UploadFile\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                // A file name needs file bytes; file must not be null when fileName is given.
                body.Write(file, 0, file.Length);
                write("\r\n");
            }
            write("--B--\r\n");
            return WithSession(new HttpContext(new PostRequest("xdoc.aspx", "", new StringWriter(), "multipart/form-data; boundary=B", body.ToArray())));
        }

        /// <summary>A POST of the URL-encoded form to the page, with the query.</summary>
        public static HttpContext PostForm(string page, string query, string form, TextWriter output)
        {
            return WithSession(new HttpContext(new PostRequest(page, query, output, "application/x-www-form-urlencoded", System.Text.Encoding.UTF8.GetBytes(form))));
        }

        static HttpContext WithSession(HttpContext context)
        {
            // There is one session per AppDomain, created on the first request with a 20-minute
            // timeout.
            if (session == null)
                session = new HttpSessionStateContainer(Guid.NewGuid().ToString(), new SessionStateItemCollection(), new HttpStaticObjectsCollection(),
                    20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            // Code that reads HttpContext.Current sees this request.
            HttpContext.Current = context;
            return context;
        }

        class PostRequest : SimpleWorkerRequest
        {
            readonly string contentType;
            readonly byte[] body;
            public PostRequest(string page, string query, TextWriter output, string contentType, byte[] body) : base(page, query, output)
            {
                this.contentType = contentType;
                this.body = body;
            }
            public override string GetHttpVerbName() { return "POST"; }
            public override string GetKnownRequestHeader(int index)
            {
                // Content-Type and Content-Length come from the body, so ASP.NET parses it as a
                // form.
                if (index == HeaderContentType) return contentType;
                if (index == HeaderContentLength) return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override int GetPreloadedEntityBodyLength() { return body.Length; }
            /// <summary>
            /// The whole body is preloaded, so ASP.NET never asks the worker request for more.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        }
    }
}
