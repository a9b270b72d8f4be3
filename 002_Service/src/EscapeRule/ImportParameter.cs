/*
 * Parses import rules written as "Name: value; Name: value" into ImportParameter instances and
 * applies them to a form's XML document. Each rule holds a node selection, the events on which it
 * fires, and where its value comes from: a freshly generated GUID, or a key looked up in one named
 * part of the current HTTP context. The ExecuteOn methods walk form.Manifest.ImportParameterList
 * in order and run every rule flagged for that event. Because of that order, a later rule can
 * overwrite nodes set by an earlier one.
 */
using System;
using System.Xml;
using System.Web;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.EscapeRule
{
	/// <summary>
	/// Summary description for ImportParameter.
	/// </summary>
	class ImportParameter
	{
		/// <summary>
		/// Selection expression passed unchanged to DOMUtil.selectNodes against form.XmlDoc each
		/// time the rule runs.
		/// </summary>
		private String _match;
		
		/// <summary>
		/// Event flags; all three start false and are set only by parseContent when the Event entry
		/// names them.
		/// </summary>
		private bool _onNew = false;

		private bool _onOpen = false;

		private bool _onPostback = false;

		/// <summary>
		/// Only the exact value NewGuid has an effect in Execute; any other Source value is stored
		/// but ignored.
		/// </summary>
		private String _source;

		/// <summary>
		/// Scope and key work as a pair: Execute looks up a value only when both are set.
		/// </summary>
		private String _sourceScope;

		private String _sourceKey;
		
		/// <summary>
		/// Takes the text between the first '{' and the last '}' of message and hands it to
		/// parseContent. For example, "rule {Event: OnNew; Source: NewGuid}" yields the content
		/// "Event: OnNew; Source: NewGuid".
		/// </summary>
		public static ImportParameter parse(String match, String message)
		{
			int pos1 = message.IndexOf("{");
			int pos2 = message.LastIndexOf("}");
			String content = message.Substring(pos1 + 1, pos2 - pos1 - 1);

			return ImportParameter.parseContent(match, content);
		}
		
		public static ImportParameter parseContent(String match, String content)
		{
			ImportParameter importParameter = new ImportParameter();
			importParameter._match = match;
			
			// Entries are split on ';' and trimmed, and empty entries, such as the one after a
			// trailing ';', are skipped. The name is the text before the first ':'. It is compared
			// case-sensitively and without further trimming, so only the value side tolerates
			// surrounding spaces. Unknown names are ignored.
			String[] fragments = content.Split(new char[]{';'});
			foreach (String fragment1 in fragments)
			{
				String fragment = fragment1.Trim();
				if (fragment.Length > 0)
				{
					String[] _pair = fragment.Split(new char[]{':'});
					String name = _pair[0];
					String value = _pair[1];
					if (name.Equals("Event"))
					{
						// The value may list several comma-separated events: "OnNew, OnPostback"
						// sets both flags. Unrecognised event names are ignored, and a repeated
						// name just sets the same flag again.
						String[] eventNames = value.Split(new char[]{','});
						foreach (String eventName1 in eventNames)
						{
							String eventName = eventName1.Trim();
							if (eventName.Equals("OnNew"))
							{
								importParameter._onNew = true;
							}
							if (eventName.Equals("OnOpen"))
							{
								importParameter._onOpen = true;
							}
							if (eventName.Equals("OnPostback"))
							{
								importParameter._onPostback = true;
							}
						}
					}
					if (name.Equals("Source"))
					{
						importParameter._source = value.Trim();
					}
					if (name.Equals("SourceScope"))
					{
						importParameter._sourceScope = value.Trim();
					}
					if (name.Equals("SourceKey"))
					{
						importParameter._sourceKey = value.Trim();
					}
				}
			}
			return importParameter;
		}
		
		/// <summary>
		/// Applies, in list order, every rule whose Event entry included OnNew; when the list is
		/// null, nothing happens. ExecuteOnOpen and ExecuteOnPostback follow the same pattern for
		/// their own flags.
		/// </summary>
		public static void ExecuteOnNew(Form form)
		{
			if (form.Manifest.ImportParameterList != null)
			{
				foreach (ImportParameter importParameter in form.Manifest.ImportParameterList)
				{
					if (importParameter._onNew)
					{
						ImportParameter.Execute(form, importParameter);
					}
				}
			}
		}

		public static void ExecuteOnOpen(Form form)
		{
			if (form.Manifest.ImportParameterList != null)
			{
				foreach (ImportParameter importParameter in form.Manifest.ImportParameterList)
				{
					if (importParameter._onOpen)
					{
						ImportParameter.Execute(form, importParameter);
					}
				}
			}
		}

		public static void ExecuteOnPostback(Form form)
		{
			if (form.Manifest.ImportParameterList != null)
			{
				foreach (ImportParameter importParameter in form.Manifest.ImportParameterList)
				{
					if (importParameter._onPostback)
					{
                        // LogUpdate(null) is called before each matching postback rule is applied,
                        // so it runs once per rule rather than once per postback.
                        form.Logger.LogUpdate(null);
						ImportParameter.Execute(form, importParameter);
					}
				}
			}
		}

		/// <summary>
		/// Applies one rule to every node matched by _match. For each node, a NewGuid source writes
		/// a new GUID, so two matched nodes receive different values. A scope lookup then runs
		/// independently and, when it finds a value, overwrites what the GUID step wrote. A lookup
		/// that returns null leaves the node as it was, and an unknown scope name does nothing.
		/// </summary>
		private static void Execute(Form form, ImportParameter importParameter)
		{
			XmlNodeList nodeList = DOMUtil.selectNodes(form.XmlDoc, importParameter._match, 0, form.XmlNsResolver);
			foreach (XmlNode node in nodeList)
			{
				if (importParameter._source != null && importParameter._source.Equals("NewGuid"))
				{
					DOMUtil.setNodeValue(node, System.Guid.NewGuid().ToString());
				}
                if (importParameter._sourceScope != null && importParameter._sourceKey != null)
                {
                    if (importParameter._sourceScope.Equals("Header"))
                    {
                        String sourceValue = form.HttpContext.Request.Headers[importParameter._sourceKey];
						if (sourceValue != null)
						{
							DOMUtil.setNodeValue(node, sourceValue);
						}
                    }
                    else if (importParameter._sourceScope.Equals("QueryString"))
                    {
						String sourceValue = form.HttpContext.Request.QueryString[importParameter._sourceKey];
						if (sourceValue != null)
						{
							DOMUtil.setNodeValue(node, sourceValue);
						}
                    }
                    else if (importParameter._sourceScope.Equals("Form"))
                    {
						String sourceValue = form.HttpContext.Request.Form[importParameter._sourceKey];
						if (sourceValue != null)
						{
							DOMUtil.setNodeValue(node, sourceValue);
						}
                    }
                    else if (importParameter._sourceScope.Equals("Cookies"))
                    {
                        HttpCookie sourceCookie = form.HttpContext.Request.Cookies[importParameter._sourceKey];
						if (sourceCookie != null && sourceCookie.Value != null)
						{
							DOMUtil.setNodeValue(node, sourceCookie.Value);
						}
                    }
                    else if (importParameter._sourceScope.Equals("ServerVariables"))
                    {
						String sourceValue = form.HttpContext.Request.ServerVariables[importParameter._sourceKey];
						if (sourceValue != null)
						{
							DOMUtil.setNodeValue(node, sourceValue);
						}
                    }
                    else if (importParameter._sourceScope.Equals("Request"))
                    {
						// Request[key] searches the query string, form, cookies and server
						// variables together, unlike the single-collection scopes above.
						String sourceValue = form.HttpContext.Request[importParameter._sourceKey];
						if (sourceValue != null)
						{
							DOMUtil.setNodeValue(node, sourceValue);
						}
                    }
                    else if (importParameter._sourceScope.Equals("Context"))
                    {
						// Context, Session and Application hold objects rather than strings, so
						// their values are written through ToString().
						Object obj = form.HttpContext.Items[importParameter._sourceKey];
						if (obj != null)
						{
							DOMUtil.setNodeValue(node, obj.ToString());
						}
                    }
                    else if (importParameter._sourceScope.Equals("Session"))
                    {
						Object obj = form.HttpContext.Session[importParameter._sourceKey];
						if (obj != null)
						{
							DOMUtil.setNodeValue(node, obj.ToString());
						}
                    }
                    else if (importParameter._sourceScope.Equals("Application"))
                    {
						Object obj = form.HttpContext.Application[importParameter._sourceKey];
						if (obj != null)
						{
							DOMUtil.setNodeValue(node, obj.ToString());
						}
                    }
                }
			}
		}
	}
}
