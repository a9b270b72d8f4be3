/*
 * Returns the current local date and time as strings: Now gives a timestamp to the second with a
 * literal T separator, and Today gives only the date part.
 */
using System;
using Microsoft.Office.Interop.InfoPath.SemiTrust;

namespace BravoRo.Service.ManagedCode{
	/// <summary>
    /// Summary description for Date.
	/// </summary>
	public class Date : DateObject, Microsoft.Office.Interop.InfoPath.SemiTrust.Date
	{

		#region Date Members

		public object Now()
		{
			DateTime date = DateTime.Now;
			// No offset or zone is appended, so the text shows the server's local clock time.
			string stringDate = date.ToString("yyyy-MM-dd'T'HH:mm:ss");
			return stringDate;
		}

		public object Today(){
            DateTime date = DateTime.Now;
			string stringDate = date.ToString("yyyy-MM-dd");
			return stringDate;
		}

        #endregion
    }
}
