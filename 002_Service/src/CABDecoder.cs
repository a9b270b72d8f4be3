/*
 * Unpacks a form template's cabinet contents into a folder and records every file found there on
 * the manifest. doFDI can read a folder that is already extracted, as the configuration names.
 * Otherwise it writes the template bytes to a GUID-named .xsn temp file and extracts it into a
 * sibling ".dir" folder, using either SetupAPIExtractor or the extrac32.exe tool, then loads that
 * folder. After loading it may delete the temp file, raises the template-ready event, and copies
 * form resources when no resource folder name is set.
 */
using System;
using System.Collections;
using System.Web;
using System.IO;
using System.Diagnostics;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service
{
  /// <summary>
  /// Summary description for CABDecoder.
  /// </summary>
  internal class CABDecoder
  {
    public static void doFDI(HttpContext context, ObtaLioContext jetContext, Manifest manifest)
    {
      // When loading from a folder, nothing is written or extracted, and the event and
      // resource-copy steps below are skipped.
      if (manifest.XSNConfig.IsLoadingFromFolder)
      {
        DirectoryInfo folder = new DirectoryInfo(manifest.XSNConfig.Folder);
        loadAllCABFiles(folder, manifest);
        return;
      }
      string tempFolder = ConfigUtil.TempFolder();
      string tempPath = null;
      // The GUID keeps concurrent registrations from sharing one temp path, e.g.
      // "<temp>\<guid>.xsn" extracts into "<temp>\<guid>.xsn.dir".
      Guid g = Guid.NewGuid();
      if (tempFolder == null)
      {
        tempPath = Path.GetTempPath() + g + ".xsn";
      }
      else
      {
        tempPath = tempFolder + @"\" + g + ".xsn";
      }
      FileStream fs = System.IO.File.OpenWrite(tempPath);
      fs.Write(manifest.XSNConfig.Content, 0, manifest.XSNConfig.Content.Length);
      fs.Close();
      DirectoryInfo outFolder = Directory.CreateDirectory(tempPath + ".dir");
      if (ConfigUtil.SetupAPIExtract())
      {
        SetupAPIExtractor extractor = new SetupAPIExtractor();
        extractor.CabPath = tempPath;
        extractor.TargetPath = outFolder.FullName;
        extractor.Extract();
      }
      else
      {
        // Both paths are quoted so spaces survive. /Y suppresses overwrite prompts, /E extracts
        // all files and /L sets the output folder.
        string arguments = @"/Y /E /L """ + outFolder.FullName + @""" """ + tempPath + @"""";
        ProcessStartInfo processStartInfo = new ProcessStartInfo("extrac32.exe", arguments);
        processStartInfo.CreateNoWindow = false;
        processStartInfo.UseShellExecute = false;
        Process process = Process.Start(processStartInfo);
        // Waiting ensures the folder is fully populated before loadAllCABFiles reads it.
        process.WaitForExit();
      }       
      loadAllCABFiles(outFolder, manifest);
      if (ConfigUtil.DeleteTemplateFiles())
      {
        try
        {
          // Only the .xsn file is removed here; the extracted folder stays, since manifest.Folder
          // and each CABFile.TempFile point into it.
          File.Delete(tempPath);
        }
        catch (Exception)
        {
          // Waring: unable to delete template file.
        }
      }
      if (jetContext != null)
        jetContext.OnTemplateFilesReadyEvent(manifest);
      if (manifest.ResourceFolderName == null)
        FormResourceCopier.copyResource(context, jetContext, manifest);
    }

    /// <summary>
    /// Reads every file directly in the folder (not in subfolders) fully into memory. It replaces
    /// manifest.CabFileList with one CABFile per file, carrying its name, full path and bytes.
    /// </summary>
    private static void loadAllCABFiles(DirectoryInfo dirInfo, Manifest manifest)
    {
      ArrayList cabFileList = new ArrayList();
      string[] files = Directory.GetFiles(dirInfo.FullName, "*.*");
      foreach(string file in files)
      {
        FileStream fs = System.IO.File.OpenRead(file); 
        // The cast to int limits a single file to int.MaxValue bytes.
        byte[] bytes = new byte[(int) fs.Length];
        fs.Read(bytes, 0, bytes.Length);
        fs.Close();
        CABFile cabFile = new CABFile();
        cabFile.Name = Path.GetFileName(file);
        cabFile.TempFile = file;
        cabFile.ByteOutput = bytes;
        cabFileList.Add(cabFile);
      }
      manifest.Folder = dirInfo.FullName;
      manifest.CabFileList = cabFileList;
    }
  }
}
