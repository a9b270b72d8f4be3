/*
 * Contract for caching and restoring resource file bytes keyed by template id and file name, and
 * for getting their URL.
 */
using System;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for IResourceFileStorage.
	/// </summary>
	public interface IResourceFileStorage
	{
		String GetResourceFileUrl(String templateId, String fileName);
		
		void Cache(String templateId, String fileName, byte[] content);
		
		byte[] Restore(String templateId, String fileName);
	}
}
