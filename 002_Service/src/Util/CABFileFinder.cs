using System;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>Finds a file of the XSN among the files extracted from its CAB archive</summary>
	internal class CABFileFinder
	{
		/// <summary>the file of that name (case-insensitive); throws when the XSN has none</summary>
		public static CABFile findCABFile(Manifest manifest, string fileName)
		{
			CABFile cabFile = lookupCABFile(manifest, fileName);
			if (cabFile == null)
			{
				throw new ObtaLioException("no file " + fileName + " in the xsn", "CFF01");
			}
			return cabFile;
		}

		/// <summary>the file of that name (case-insensitive), or null</summary>
		public static CABFile lookupCABFile(Manifest manifest, string fileName)
		{
			if (fileName == null || manifest.CabFileList == null)
			{
				return null;
			}
			foreach (CABFile cabFile in manifest.CabFileList)
			{
				if (String.Compare(cabFile.Name, fileName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return cabFile;
				}
			}
			return null;
		}
	}
}
