using System;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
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
            // an exception must cross back into the test's AppDomain: the library's own are not serializable
            try { body(); }
            catch (Exception e) when (!e.GetType().IsSerializable) { throw new Exception(e.GetType() + ": " + e.Message + "\n" + e.StackTrace); }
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
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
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

        /// <summary>
        /// Runs the test's body in a fresh ASP.NET application (its own AppDomain, so its own XSN registry and licence),
        /// hosted from the test's output folder.
        /// </summary>
        public static void InAspNet(Action body)
        {
            // the application's root holds bin/, a link to the test's output folder, and the Web.config of Data/
            string app = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "aspnet");
            if (!Directory.Exists(app))
            {
                Directory.CreateDirectory(app);
                Process.Start("ln", "-s .. \"" + Path.Combine(app, "bin") + "\"").WaitForExit();
            }
            File.Copy(Path.Combine(Root, "tests", "BravoRo.Tests", "Data", "Web.config"), Path.Combine(app, "Web.config"), true);
            var host = (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", app);
            try { host.Run(body, Root); }
            finally { AppDomain.Unload(host.Domain); }
        }

        // one browser: the requests of a test application share its session
        static readonly SessionStateItemCollection SessionItems = new SessionStateItemCollection();

        /// <summary>A request's HttpContext with a session, as ASP.NET hands one to a page; query carries the posted parameters.</summary>
        public static HttpContext Context(string query = "")
        {
            return WithSession(new HttpContext(new SimpleWorkerRequest("xdoc.aspx", query, new StringWriter())));
        }

        /// <summary>A multipart POST of the fields (name, value, …) and, if a file name is given, of a file in the field "UploadFile".</summary>
        public static HttpContext Post(string[] fields, string fileName = null, byte[] file = null)
        {
            var body = new MemoryStream();
            Action<string> write = text => { byte[] b = System.Text.Encoding.UTF8.GetBytes(text); body.Write(b, 0, b.Length); };
            for (int i = 0; i < fields.Length; i += 2)
                write("--B\r\nContent-Disposition: form-data; name=\"" + fields[i] + "\"\r\n\r\n" + fields[i + 1] + "\r\n");
            if (fileName != null)
            {
                write("--B\r\nContent-Disposition: form-data; name=\"UploadFile\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                body.Write(file, 0, file.Length);
                write("\r\n");
            }
            write("--B--\r\n");
            return WithSession(new HttpContext(new PostRequest(body.ToArray())));
        }

        static HttpContext WithSession(HttpContext context)
        {
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test-session",
                SessionItems, new HttpStaticObjectsCollection(), 20, false, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            return context;
        }

        class PostRequest : SimpleWorkerRequest
        {
            readonly byte[] body;
            public PostRequest(byte[] body) : base("xdoc.aspx", "", new StringWriter()) { this.body = body; }
            public override string GetHttpVerbName() { return "POST"; }
            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderContentType) return "multipart/form-data; boundary=B";
                if (index == HeaderContentLength) return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override int GetPreloadedEntityBodyLength() { return body.Length; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        }
    }
}
