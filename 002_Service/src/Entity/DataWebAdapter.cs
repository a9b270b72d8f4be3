/*
 * Holds an identifier, an authentication type and a realm as plain settable strings, on top of the
 * DataAdapter base.
 */
using System;
namespace BravoRo.Service.Entity{
	public class DataWebAdapter:DataAdapter
	{
		public string Id
		{
			get
			{
				return id;
			}
			
			set
			{
				this.id = value;
			}
			
		}
		public string AuthenticateType
		{
			get
			{
				return authenticateType;
			}
			
			set
			{
				this.authenticateType = value;
			}
			
		}
		public string Realm
		{
			get
			{
				return realm;
			}
			set
			{
				this.realm = value;
			}
			
		}
		
		//The DataWebAdapter Id
		private string id;
		
		private string authenticateType;
		
		private string realm;
		
		/// <summary> Default constructor</summary>
		public DataWebAdapter()
		{
			// Each instance starts with a fresh GUID string as its Id, which stays until Id is
			// assigned.
			id = System.Guid.NewGuid().ToString();
		}
	}
}
