/*
 * Holds a named connection and its credentials as serializable string properties: authentication
 * type, realm, user name and password. Clone gives an independent copy of these values.
 */
using System;
using System.Web;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Definition of connection which required authentication.
	/// </summary>
	[Serializable]
	public class UnauthorizedConnection: System.ICloneable
	{
		//__________________________________________________________________________
		
		private string connectionName;
		private string authenticateType;
		private string realm;
		private string username;
		private string password;
		
		public string ConnectionName {
			get { return this.connectionName; }
			set { this.connectionName = value; }
		}
		public string AuthenticateType {
			get { return this.authenticateType; }
			set { this.authenticateType = value; }
		}
		public string Realm {
			get { return this.realm; }
			set { this.realm = value; }
		}
		public string Username {
			get { return this.username; }
			set { this.username = value; }
		}
		public string Password {
			get { return this.password; }
			set { this.password = value; }
		}
		
    	//_____________________________________________________________________
    	
    	public object Clone()	//实现IClone接口
    	{
    		// MemberwiseClone makes a shallow copy. Every field is an immutable string, so setting
    		// a property on the clone does not change the original.
    		return this.MemberwiseClone();	//调用基类的MemberWiseClone方法实现对象的Clone
    	}
    	
		//___________________________________________________________________________
		
	}

}
