/*
 * Drives the installer the way installutil would, with an InstallContext carrying the assembly
 * path and the VDir and Port switches. It checks the web info and launcher files that Install
 * writes under a fresh temp root, and that an empty port makes Install throw.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using BravoRo.ServiceWebClientInstall;
using Xunit;

namespace BravoRo.Tests
{
    public class InstallActionTests
    {
        // as installutil does: the installed assembly's path (in the bin folder of the install root) and the /VDir /Port switches
        static InstallAction NewAction(string root, string vdir, string port)
        {
            string bin = Path.Combine(root, "bin");
            Directory.CreateDirectory(bin);
            var action = new InstallAction();
            // InstallContext reads each name=value string into its parameters. The assembly sits
            // in root\bin, and the assertions below expect the generated files one level up, in
            // root.
            action.Context = new InstallContext(null, new[] { "assemblypath=" + Path.Combine(bin, "BravoRo.ServiceWebClientInstall.dll"), "VDir=" + vdir, "Port=" + port });
            return action;
        }

        [Fact]
        public void InstallWritesWebInfoAndLaunchers()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            InstallAction action = NewAction(root, "obtalio", "8090");
            action.Install(new Hashtable());
            // With VDir obtalio and Port 8090, every generated URL has the form
            // localhost:8090/obtalio/...
            Assert.Contains("http://localhost:8090/obtalio/ObtaLio Service .NET Web Client.csproj", File.ReadAllText(Path.Combine(root, "ObtaLio Service .NET Web Client.csproj.webinfo")));
            Assert.Contains("localhost:8090/obtalio/Index.aspx", File.ReadAllText(Path.Combine(root, "Launch.bat")));
            Assert.Contains("localhost:8090/obtalio/Manager.aspx", File.ReadAllText(Path.Combine(root, "Manager.bat")));
            action.Uninstall(new Hashtable());
        }

        [Fact]
        public void InstallWithoutPortFails()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Even with a VDir given, an empty Port makes Install throw the virtual directory
            // message.
            var e = Assert.ThrowsAny<Exception>(() => NewAction(root, "ObtaLio", "").Install(new Hashtable()));
            Assert.Equal("Virtual Directory information is not passed.", e.Message);
        }
    }
}
