namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for LicenseInfo.
	/// </summary>
	internal class LicenseInfo
	{
		internal int xsnCount;
		internal int XsnCount
		{
			get { return xsnCount; }
			set { xsnCount = value; }
		}

		/// <summary>
		/// Holds only a count; nothing here checks its range.
		/// </summary>
		internal LicenseInfo(int xsnCount)
		{
			this.xsnCount = xsnCount;
		}
	}
}
