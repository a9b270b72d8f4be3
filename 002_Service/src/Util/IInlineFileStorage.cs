/*
 * Contract for storing file bytes under a returned URL and reading back their content, size and
 * name by that URL.
 */
using System;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for IInlineFileStorage.
	/// </summary>
	public interface IInlineFileStorage
	{
		String Cache(String fileName, byte[] fileContent);
		
		byte[] Restore(String fileUrl);
		
		String GetSize(String fileUrl);
		
		String GetName(String fileUrl);
	}
}
