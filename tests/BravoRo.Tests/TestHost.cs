using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using BravoRo.Service;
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
            // xunit's assertion exceptions cannot cross to the test's AppDomain: their message does
            try { body(); }
            catch (Exception e) when (!e.GetType().IsSerializable) { throw new Exception(e.GetType().Name + ": " + e.Message); }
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
            // the application's root holds only bin/, a link to the test's output folder
            string app = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "aspnet");
            if (!Directory.Exists(app))
            {
                Directory.CreateDirectory(app);
                Process.Start("ln", "-s .. \"" + Path.Combine(app, "bin") + "\"").WaitForExit();
            }
            File.WriteAllText(Path.Combine(app, "Web.config"), WebConfig.Replace("URL", Servers.Url).Replace("ODBC", Servers.Odbc)
                .Replace("SMTP", "127.0.0.1").Replace("TEMP", Path.GetTempPath()));
            var host = (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", app);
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
    <add key=""BravoRo.ItemPicker.DataProviderAssembly"" value=""BravoRo.Tests""/>
  </appSettings>
  <applicationSettings>
    <BravoRo.Properties.Settings>
      <setting name=""BravoRo_Service_SharePointLists_Lists"" serializeAs=""String""><value>URL_vti_bin/Lists.asmx</value></setting>
      <setting name=""BravoRo_Service_SharePointPeople_People"" serializeAs=""String""><value>URL_vti_bin/People.asmx</value></setting>
    </BravoRo.Properties.Settings>
  </applicationSettings>
</configuration>";

        /// <summary>A request's HttpContext with a session, as ASP.NET hands one to a page; query carries the posted parameters.</summary>
        public static HttpContext Context(string query = "")
        {
            var context = new HttpContext(new SimpleWorkerRequest("xdoc.aspx", query, new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(Guid.NewGuid().ToString(),
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            return context;
        }

        /// <summary>The page's post-back after form: its hidden inputs with the command and extra "&amp;name=value"s (which replace inputs of that name), in the same session.</summary>
        public static HttpContext PostBack(ObtaLioForm form, string command, string extra = "")
        {
            var session = SessionStateUtility.GetHttpSessionStateFromContext(HttpContext.Current);
            var query = new StringBuilder("xdoc_param_command=" + command + extra);
            foreach (Match m in Regex.Matches(form.Xhtml, "name=\"([^\"]*)\" value=\"([^\"]*)\""))
                if (m.Groups[1].Value != "xdoc_param_command" && !extra.Contains("&" + HttpUtility.UrlEncode(m.Groups[1].Value) + "="))
                    query.Append("&" + HttpUtility.UrlEncode(m.Groups[1].Value) + "=" + HttpUtility.UrlEncode(HttpUtility.HtmlDecode(m.Groups[2].Value)));
            HttpContext context = Context(query.ToString());
            SessionStateUtility.RemoveHttpSessionStateFromContext(context);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            return context;
        }
    }
}
