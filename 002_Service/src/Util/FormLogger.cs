/*
 * Records only that an update happened: LogUpdate ignores its argument and sets a flag that
 * IsUpdatedOnChange reports, and nothing here clears it.
 */
namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for FormLogger.
	/// </summary>
	public class FormLogger
	{
		private bool isUpdatedOnChange;

		public bool IsUpdatedOnChange
		{
			get { return isUpdatedOnChange; }
		}

		public void LogUpdate(
			string update
			)
		{
			isUpdatedOnChange = true;
		}
	}
}
