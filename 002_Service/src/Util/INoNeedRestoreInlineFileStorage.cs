namespace BravoRo.Service.Util
{
	/// <summary>
	/// Marks an inline file storage whose cached files stay referenced (xdInlineFile + url) in the form XML
	/// instead of being restored into BASE64.
	/// </summary>
	public interface INoNeedRestoreInlineFileStorage : IInlineFileStorage
	{
	}
}
