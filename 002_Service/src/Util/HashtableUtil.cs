using System.Collections;

namespace BravoRo.Service.Util
{
	/// <summary>Hashtable helpers</summary>
	public class HashtableUtil
	{
		/// <summary>
		/// Puts the value under the key without throwing on a duplicate key:
		/// an existing entry is replaced, so the last write wins. A null key is ignored.
		/// </summary>
		public static void addSafety(Hashtable table, object key, object value)
		{
			if (key == null)
			{
				return;
			}
			table[key] = value;
		}
	}
}
