// Example: does installutil's part for an installer assembly, which Mono 6.8's installutil cannot do (it takes no
// /Name=value switches and hands the installer no InstallContext). Loads the given assembly, builds the InstallContext
// from the /Name=value arguments and assemblypath, sets it on each public Installer marked [RunInstaller(true)] and
// calls Install, or Uninstall with /u.
//   mono InstallHost.exe [/u] ASSEMBLY [/Name=value …]
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

namespace BravoRo.ServiceWebClientInstall.Example
{
    static class InstallHost
    {
        static int Main(string[] args)
        {
            string assemblyPath = null;
            bool uninstall = false;
            // Mono's InstallContext(logFile, args) lowercases names and values (the assembly's path too) and keeps a
            // leading "/": the parameters are set as given, as .NET's installutil passes them
            var context = new InstallContext();
            foreach (string arg in args)
            {
                int equals = arg.IndexOf('=');
                if (arg == "/u")
                    uninstall = true;
                else if (arg.StartsWith("/") && equals > 0)    // /Name=value; a path on Linux starts with "/" too
                    context.Parameters[arg.Substring(1, equals - 1)] = arg.Substring(equals + 1);
                else
                    assemblyPath = Path.GetFullPath(arg);
            }
            if (assemblyPath == null)
            {
                Console.Error.WriteLine("usage: mono InstallHost.exe [/u] ASSEMBLY [/Name=value …]");
                return 2;
            }
            context.Parameters["assemblypath"] = assemblyPath;
            try
            {
                foreach (Type type in Assembly.LoadFrom(assemblyPath).GetExportedTypes())
                {
                    var run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                    if (type.IsAbstract || !typeof(Installer).IsAssignableFrom(type) || run == null || !run.RunInstaller)
                        continue;
                    var installer = (Installer)Activator.CreateInstance(type);
                    installer.Context = context;
                    if (uninstall)
                        installer.Uninstall(new Hashtable());
                    else
                        installer.Install(new Hashtable());
                    Console.WriteLine((uninstall ? "Uninstalled " : "Installed ") + type.FullName + " (" + assemblyPath + ")");
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.GetBaseException().Message);
                return 1;
            }
            return 0;
        }
    }
}
