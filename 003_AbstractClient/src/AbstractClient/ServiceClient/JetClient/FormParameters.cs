namespace BravoRo.ServiceClient
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Web;

	/// <summary>
	/// Form parameters.
	/// </summary>
	public class FormParameters 
	{

		/// <summary>
		/// Filled and read only through this class. keys() and values() walk the same unchanged
		/// table, so index i of one always pairs with index i of the other.
		/// </summary>
		private System.Collections.Hashtable paramTable = null;

		/// <summary>
		/// Constructs a empty form parameter object.
		/// </summary>
		public FormParameters() 
		{
			paramTable = new Hashtable();
		}

		/// <summary>
		/// Constructs a form parameter object with given HttpRequest.
		/// </summary>
		/// <param name="request">The HttpRequest</param>
		public FormParameters(HttpRequest request) 
		{
			paramTable = new Hashtable();

			NameValueCollection paramsCollection = request.Params;
			for (int i = 0; i < paramsCollection.Count; i++) 
			{
				// A name sent more than once arrives here as one comma-joined value, since the
				// collection's indexer joins repeated values.
				paramTable[paramsCollection.Keys[i]] = paramsCollection[i];
			}
		}

		/// <summary>
		/// Sets a paramater to the form parameter object.
		/// </summary>
		/// <param name="key">The paramater name</param>
		/// <param name="value">The paramater value</param>
		public void setParam(String key, String value) 
		{
			// An existing key is overwritten, so values set after building from a request replace
			// what the request sent.
			paramTable[key] = value;
		}

		/// <summary>
		/// Returns all paramater's names.
		/// </summary>
		/// <returns>The paramater names</returns>
		public String[] keys() 
		{
			String[] keys = new String[paramTable.Count];
			int i = 0;
			foreach (DictionaryEntry de in paramTable) 
			{
				keys[i++] = (string)de.Key;
			}
			return keys;
		}

		/// <summary>
		/// Returns all paramater's values.
		/// </summary>
		/// <returns>The paramater values</returns>
		public String[] values() 
		{
			String[] values = new String[paramTable.Count];
			int i = 0;
			foreach (DictionaryEntry de in paramTable) 
			{
				values[i++] = (string)de.Value;
			}
			return values;
		}
	}
}
