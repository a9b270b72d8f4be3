/*
 * During installation, writes three files into the parent of the installed assembly's folder: a
 * .webinfo XML file holding the web project's URL, and two batch files that open Index.aspx and
 * Manager.aspx in a browser. All URLs are built from the VDir and Port installer parameters.
 */
using System;
using System.IO;
using System.Configuration.Install;
using System.ComponentModel;
using System.Collections;

namespace BravoRo.ServiceWebClientInstall
{
	[RunInstallerAttribute(true)]
	public class InstallAction : Installer
	{
      static string projFile = "ObtaLio Service .NET Web Client.csproj";
      static string infoFile = projFile + ".webinfo";
		private void onInstall ()
		{
			//setting variable
			string dir = Context.Parameters["assemblypath"];
			// The first cut drops the file name and the second drops its folder, so
			// C:\App\bin\x.dll becomes C:\App.
			dir = dir.Substring (0, dir.LastIndexOf(Path.DirectorySeparatorChar));
			dir = dir.Substring (0, dir.LastIndexOf (Path.DirectorySeparatorChar));
			string infoFilePath = Path.Combine (dir, infoFile);
			string vdir = Context.Parameters["VDir"];
			string iport = Context.Parameters["Port"];
			// Empty values stop the install with an exception before any file is written.
			if (vdir == "" || iport == "")
			{
				throw new Exception ("Virtual Directory information is not passed.");
			}

         // One writer is reused for all three files, and each finally block closes it.
         System.IO.StreamWriter sw=null;
			try
			{
				sw = new StreamWriter (infoFilePath);
				sw.WriteLine ("<VisualStudioUNCWeb>");
				sw.WriteLine ("\t<Web URLPath = \"http://localhost:" + iport + "/" + vdir + "/" + projFile + "\" />");
				sw.WriteLine ("</VisualStudioUNCWeb>");
			}
			catch (IOException ex)
			{
				throw ex;
			}
			finally
			{
				if (sw != null) {sw.Close ();}
			}

			string launchPath = Path.Combine (dir, "Launch.bat");
			try
			{
				sw = new StreamWriter (launchPath);
				sw.WriteLine ("start iexplore Http://localhost:" + iport + "/" + vdir + "/Index.aspx");
			}
			catch (IOException ex)
			{
				throw ex;
			}
			finally
			{
				if (sw != null) {sw.Close ();}
			}
			string mgrPath = Path.Combine (dir, "Manager.bat");
			try
			{
				sw = new StreamWriter (mgrPath);
				sw.WriteLine ("start iexplore Http://localhost:" + iport + "/" + vdir + "/Manager.aspx");
			}
			catch (IOException ex)
			{
				throw ex;
			}
			finally
			{
				if (sw != null) {sw.Close ();}
			}
		}
		public override void Install(IDictionary stateSaver)
		{
			try
			{
				base.Install (stateSaver);
				// The base installer runs before the files are written, and any exception from
				// writing them fails the install.
				onInstall ();
			} catch {throw;}
		}
      
		public override void Uninstall(IDictionary stateSaver)
		{
			base.Uninstall (stateSaver);
		}
      
		public override void Commit (IDictionary stateSaver)
		{
			base.Commit (stateSaver);
		}
      
		public override void Rollback (IDictionary stateSaver)
		{
			base.Rollback (stateSaver);
		}      
	}
}
