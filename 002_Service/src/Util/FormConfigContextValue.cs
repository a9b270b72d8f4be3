using System.Collections;
using System.Web;
using System.Xml;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Config element /ObtaLioService/ContextValue: when a form is opened, writes the value of Key,
	/// taken from the web application, the session, the request or ObtaLioContext.Variables (scope "context"),
	/// into the nodes at Path.
	/// </summary>
	public class FormConfigContextValue
	{
		public static string Application = "application";
		public static string Session = "session";
		public static string Request = "request";
		public static string Context = "context";

		private string scope;
		private string key;
		private string path;
		private bool openTemplate;
		private bool openXml;

		public string Scope
		{
			get { return scope; }
			set { scope = value; }
		}

		public string Key
		{
			get { return key; }
			set { key = value; }
		}

		/// <summary>
		/// XPath of the target nodes in the form XML.
		/// </summary>
		public string Path
		{
			get { return path; }
			set { path = value; }
		}

		/// <summary>
		/// Write the value when a new form is built from the template.
		/// </summary>
		public bool OpenTemplate
		{
			get { return openTemplate; }
			set { openTemplate = value; }
		}

		/// <summary>
		/// Write the value when a form is opened from XML.
		/// </summary>
		public bool OpenXml
		{
			get { return openXml; }
			set { openXml = value; }
		}

		/// <summary>
		/// Applies the entries whose OpenTemplate is set; used when a new form is built from the
		/// template.
		/// </summary>
		public static void UpdateWhileOpenTemplate(Form form)
		{
			update(form, true);
		}

		/// <summary>
		/// Applies the entries whose OpenXml is set; used when a form is opened from existing XML.
		/// </summary>
		public static void UpdateWhileOpenXml(Form form)
		{
			update(form, false);
		}

		/// <summary>
		/// Entries run in list order, so a later entry with the same Path overwrites an earlier
		/// one. An entry with both flags false never writes.
		/// </summary>
		private static void update(Form form, bool byTemplate)
		{
			ArrayList contextValueList = form.Manifest.FormConfiguration.ContextValueList;
			if (contextValueList == null)
			{
				return;
			}
			foreach (FormConfigContextValue contextValue in contextValueList)
			{
				if (byTemplate ? !contextValue.OpenTemplate : !contextValue.OpenXml)
				{
					continue;
				}
				if (contextValue.Path == null || contextValue.Path.Length <= 0)
				{
					continue;
				}
				// A null value leaves the target nodes untouched rather than clearing them.
				object value = contextValue.getValue(form);
				if (value == null)
				{
					continue;
				}
				XmlNodeList nodeList = DOMUtil.selectNodes(form.XmlDoc.DocumentElement, contextValue.Path, 0, form.XmlNsResolver);
				foreach (XmlNode node in nodeList)
				{
					DOMUtil.setNodeValue(node, value.ToString());
				}
			}
		}

		/// <summary>
		/// Scope is compared case-sensitively and must be set. Any other scope name falls through
		/// to JetContext.Variables.
		/// </summary>
		private object getValue(Form form)
		{
			HttpContext httpContext = form.HttpContext;
			if (scope.Equals(Application))
			{
				return httpContext == null ? null : httpContext.Application[key];
			}
			if (scope.Equals(Session))
			{
				// Session is null when session state is not enabled for the request.
				return httpContext == null || httpContext.Session == null ? null : httpContext.Session[key];
			}
			if (scope.Equals(Request))
			{
				// Request.Params combines the query string, form fields, cookies and server
				// variables.
				return httpContext == null ? null : httpContext.Request.Params[key];
			}
			return form.JetContext.Variables == null ? null : form.JetContext.Variables[key];
		}
	}
}
