using System;
using System.Collections.Specialized;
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
        public AppDomain Domain { get { return AppDomain.CurrentDomain; } }

        public void Run(Action body, string root)
        {
            TestHost.Root = root;
            try { body(); }
            catch (Exception e) { throw new Exception(e.ToString()); }  // xunit's exceptions do not cross AppDomains
        }
    }

    static class TestHost
    {
        internal static string Root = FindRoot();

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
            for (int i = 0; i < fileAndText.Length; i += 2)
            {
                string path = Path.Combine(dir, fileAndText[i]);
                if (fileAndText[i + 1] == null) File.Delete(path); else File.WriteAllText(path, fileAndText[i + 1]);
            }
            string[] files = Array.ConvertAll(Directory.GetFiles(dir), Path.GetFileName);
            var gcab = Process.Start(new ProcessStartInfo("gcab", "-c -n out.cab \"" + string.Join("\" \"", files) + "\"") { WorkingDirectory = dir, UseShellExecute = false });
            gcab.WaitForExit();
            byte[] bytes = File.ReadAllBytes(Path.Combine(dir, "out.cab"));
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
            if (results.Errors.HasErrors) throw new InvalidOperationException(results.Errors[0].ToString());
        }

        /// <summary>
        /// Runs the test's body in a fresh ASP.NET application (its own AppDomain, so its own XSN registry and licence),
        /// hosted from the test's output folder.
        /// </summary>
        public static void InAspNet(Action body, params string[] settings)
        {
            // the application's root holds bin/, a link to the test's output folder, and a Web.config with the settings
            // (BravoRo.Service.name, value, …) and the SMTP port, that of the test's SMTP sink
            string app = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "aspnet");
            if (!Directory.Exists(app))
            {
                Directory.CreateDirectory(app);
                Process.Start("ln", "-s .. \"" + Path.Combine(app, "bin") + "\"").WaitForExit();
            }
            string adds = "";
            for (int i = 0; i < settings.Length; i += 2)
                adds += "<add key='BravoRo.Service." + settings[i] + "' value='" + settings[i + 1] + "'/>";
            File.WriteAllText(Path.Combine(app, "Web.config"), "<configuration><appSettings>" + adds + "</appSettings><system.net><mailSettings>"
                + "<smtp><network host='127.0.0.1' port='" + SmtpSink.Port + "'/></smtp></mailSettings></system.net></configuration>");
            var host = (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", app);
            try { host.Run(body, Root); }
            finally { AppDomain.Unload(host.Domain); }
        }

        /// <summary>What a page posts back: the named inputs of the form's XHTML, with the given names set to new values.</summary>
        public static string PostBack(string xhtml, params string[] nameAndValue)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xhtml);
            var values = new NameValueCollection();
            foreach (XmlElement input in doc.SelectNodes("//*[local-name()='input'][@name]"))
                values[input.GetAttribute("name")] = input.GetAttribute("value");
            for (int i = 0; i < nameAndValue.Length; i += 2) values[nameAndValue[i]] = nameAndValue[i + 1];
            return string.Join("&", Array.ConvertAll(values.AllKeys, k => HttpUtility.UrlEncode(k) + "=" + HttpUtility.UrlEncode(values[k])));
        }

        // one user per application: every request shares the session
        static HttpSessionStateContainer session;

        /// <summary>The path on disk of a URL path of the application.</summary>
        public static string MapPath(string url)
        {
            return Path.Combine(HttpRuntime.AppDomainAppPath, url.TrimStart('/'));
        }

        /// <summary>A request's HttpContext with a session, as ASP.NET hands one to a page; query carries the posted parameters.</summary>
        public static HttpContext Context(string query = "", string page = "xdoc.aspx", TextWriter output = null)
        {
            var context = new HttpContext(new SimpleWorkerRequest(page, query, output ?? new StringWriter()));
            if (session == null)
                session = new HttpSessionStateContainer(Guid.NewGuid().ToString(), new SessionStateItemCollection(), new HttpStaticObjectsCollection(),
                    20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            HttpContext.Current = context;
            return context;
        }
    }

    /// <summary>An SMTP server on 127.0.0.1 (Debian's python3-aiosmtpd) that delivers into the Maildir Folder.</summary>
    static class SmtpSink
    {
        public const int Port = 2525;
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "obtalio-mail");

        /// <summary>Starts the server with an empty Maildir; disposing stops it.</summary>
        public static IDisposable Start()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            var server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m aiosmtpd -n -l 127.0.0.1:" + Port + " -c aiosmtpd.handlers.Mailbox " + Folder) { UseShellExecute = false });
            for (int i = 0; i < 100; i++, System.Threading.Thread.Sleep(100))
                try { new System.Net.Sockets.TcpClient("127.0.0.1", Port).Close(); return new Stopper(server); }
                catch (System.Net.Sockets.SocketException) { }
            server.Kill();
            throw new InvalidOperationException("the SMTP sink (python3-aiosmtpd) did not start");
        }

        class Stopper : IDisposable
        {
            readonly Process server;
            public Stopper(Process server) { this.server = server; }
            public void Dispose() { server.Kill(); server.WaitForExit(); }
        }
    }
}
