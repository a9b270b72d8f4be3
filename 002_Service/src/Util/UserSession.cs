using System.Collections;
using System.Web;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// The ids of the forms a user (ASP.NET Session) has opened; each id is the Session key of a FormSession.
	/// </summary>
	internal class UserSession
	{
		private const string FormIdListKey = "BravoRo.Service.UserSession.FormIdList";

		public static void AddFormId(HttpContext httpContext, string formId)
		{
			if (httpContext == null || httpContext.Session == null || formId == null)
			{
				return;
			}
			ArrayList formIdList = GetFormIdList(httpContext);
			if (formIdList == null)
			{
				formIdList = new ArrayList();
			}
			if (!formIdList.Contains(formId))
			{
				formIdList.Add(formId);
			}
			httpContext.Session[FormIdListKey] = formIdList;
		}

		/// <summary>
		/// Returns null when the user has no form ids or there is no Session.
		/// </summary>
		public static ArrayList GetFormIdList(HttpContext httpContext)
		{
			if (httpContext == null || httpContext.Session == null)
			{
				return null;
			}
			return httpContext.Session[FormIdListKey] as ArrayList;
		}
	}
}
