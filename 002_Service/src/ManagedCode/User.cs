/*
 * Answers user checks against the Windows identity of the process: a name comparison with the
 * environment user name, and a role test through the current Windows principal.
 */
using System;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using System.Security.Principal;

namespace BravoRo.Service.ManagedCode
{
	/// <summary>
	/// Summary description for User.
	/// </summary>
	public class User : UserObject,Microsoft.Office.Interop.InfoPath.SemiTrust.User
	{

		#region User Members

		public bool IsCurrentUser(string userName)
		{
			// A null argument or a missing environment user name gives false instead of throwing.
			if(userName==null||System.Environment.UserName==null)
			{
				return false;
			}

			// The comparison is ordinal and case-sensitive, so "Admin" does not match "admin".
			if(System.Environment.UserName.Equals(userName))
			{
				return true;
			}
			return false;
		}

		public bool IsUserMemberOf(string role)
		{
			System.Security.Principal.WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
			WindowsPrincipal windowsPrincipal = new WindowsPrincipal(windowsIdentity);
			if(windowsPrincipal.IsInRole(role))
			{
				return true;
			}
			return false;
		}

		#endregion
	}
}
