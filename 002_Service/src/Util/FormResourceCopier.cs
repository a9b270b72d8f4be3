/*
 * Writes image and HTML entries from a manifest's cab file list into a per-form resource folder.
 * The folder name is the manifest Id; it is set on the first copy and stored on the manifest. A
 * local directory under the configured resource path is created only when the context has no
 * ResourceFileStorage. Each target path is checked to stay inside the folder before writing, and
 * write failures are swallowed.
 */
using System;
using System.IO;
using System.Web;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for FormResourceCopier.
	/// </summary>
	public class FormResourceCopier
	{
		/// <summary>
		/// Matching is against the lowercased name. "html" and "htm" have no leading dot, so any
		/// name ending in those letters qualifies.
		/// </summary>
		static string[] resPostfixes = {"html","htm",".jpg",".jpeg",".jfif",".jpe",".png",".bmp",".dib",".rle",".bmz",".gif",".gfa",".tif",".tiff"};

		public static void copyResource(HttpContext context,ObtaLioContext jetContext,Manifest manifest)
		{
            foreach(CABFile cabFile in manifest.CabFileList)
			{
				if(isResFile(cabFile.Name.ToLower()))
				{
					copyResource(context,jetContext,manifest,cabFile);
				}
			}
		}


		public static void copyResource(HttpContext context,ObtaLioContext jetContext,Manifest manifest,CABFile cabFile)
		{
			string resPath = ConfigUtil.ResourceFilePath();
			if(resPath==null)
			{
				return;
			}

			// When ResourceFileStorage is set, ResourceFolderPath is not assigned here, and the
			// write below uses whatever path the manifest already holds.
			if(manifest.ResourceFolderName==null)
			{
				if(jetContext.ResourceFileStorage!=null)
				{
					manifest.ResourceFolderName = manifest.Id;
				}
				else
				{
					manifest.ResourceFolderName = manifest.Id;
					manifest.ResourceFolderPath=context.Request.MapPath(resPath)+ "\\"+manifest.ResourceFolderName;
					Directory.CreateDirectory(manifest.ResourceFolderPath);
				}
			}

			try
			{
				string filePath = manifest.ResourceFolderPath+"\\"+cabFile.Name;
				// Names that resolve outside the folder, or to the folder itself, are skipped
				// without a message.
				if(!isInsideFolder(manifest.ResourceFolderPath,filePath))
				{
					return;
				}

				// File.Create overwrites an existing file of the same name.
				FileStream fileStream = File.Create(filePath);
				fileStream.Write(cabFile.ByteOutput,0,cabFile.ByteOutput.Length);
				fileStream.Close();
			}
			catch(Exception)
			{
			}
		}

		private static bool isInsideFolder(string folder,string filePath)
		{
			string basePath = Path.GetFullPath(folder+"\\");
			string fullPath = Path.GetFullPath(filePath);
			return fullPath.Length>basePath.Length
				&&fullPath.StartsWith(basePath,StringComparison.OrdinalIgnoreCase);
		}

		private static bool isResFile(string fileName)
		{
			foreach(string postfix in resPostfixes)
			{
				if(fileName.EndsWith(postfix))
				{
					return true;
				}
			}

			return false;
		}
	}
}
