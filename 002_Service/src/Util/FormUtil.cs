/*
 * Static helpers used by the form engine. They read request parameters, build hidden HTML elements
 * in an XmlDocument, record which nodes changed, turn exceptions into modal messages, rewrite the
 * href of the solution processing instruction, and guard against endless recalculation. Several
 * methods create collections on the Form they receive on first use, such as UpdatedNodeIdList,
 * AfterChangeTable and ChangedBase64NodeList, so state builds up on that form across calls. The
 * loop guards compare per-node or per-field counts with JetConstant.MAX_LOOP_COUNT.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Net;
using System.Text;
using BravoRo.Service.Entity;


namespace BravoRo.Service.Util
{
	/// <summary>
    /// FormUtil 是一个工具类，进一步归集了关于表单处理的工具方法。
	/// </summary>
	internal class FormUtil
	{
        /// <summary>
        /// 获取请求参数。
        /// </summary>
        /// <param name="paramTable">请求参数表。</param>
        /// <param name="key">参数键。</param>
        /// <returns></returns>
		public static string getParameter(Hashtable paramTable, string key)
		{
			// A missing key and a key mapped to null both raise ObtaLioException with code FU01. A
			// value that is not a string fails the cast.
			string value = (string)paramTable[key];
			if (value == null)
			{
				throw new ObtaLioException("No parameter " + key, "FU01");
			}
			return value;
		}

		static public XmlElement createHiddenInput(XmlDocument doc, string name, string value)
		{
			XmlElement span = doc.CreateElement("input");
			span.SetAttribute("type", "hidden");
			span.SetAttribute("id", name);
			span.SetAttribute("name", name);
			span.SetAttribute("value", value);
			return span;
		}

		static public XmlElement createHiddenTextArea(XmlDocument doc, string name, string value)
		{
			XmlElement span = doc.CreateElement("textarea");
			span.SetAttribute("style", "display:none;");
			span.SetAttribute("id", name);
			span.SetAttribute("name", name);
			// Non-empty text is parsed as markup, so it must be a well-formed XML fragment or
			// InnerXml throws. Empty text is set as plain text.
			if (value.Length > 0)
			{
				span.InnerXml = value;
			}
			else
			{
				span.InnerText = value;
			}
			return span;
		}

		static public XmlElement createHiddenDiv(XmlDocument doc, string name, string value)
		{
			XmlElement span = doc.CreateElement("div");
			span.SetAttribute("id", name);
			span.SetAttribute("style", "display:none;");
			span.InnerText = value;
			return span;
		}

		static public XmlElement createHiddenDiv(XmlDocument doc, string name)
		{
			XmlElement span = doc.CreateElement("div");
			span.SetAttribute("id", name);
			span.SetAttribute("style", "display:none;");
			return span;
		}

		static public XmlElement createHiddenDiv(XmlDocument doc)
		{
			XmlElement span = doc.CreateElement("div");
			span.SetAttribute("style", "display:none;");
			return span;
		}

		static public XmlElement createHiddenA(XmlDocument doc, string name)
		{
			XmlElement span = doc.CreateElement("a");
			span.SetAttribute("id", name);
			span.SetAttribute("style", "display:none;");
			return span;
		}


		static public XmlElement createHiddenTable(XmlDocument doc, string name)
		{
			XmlElement span = doc.CreateElement("table");
			span.SetAttribute("id", name);
			span.SetAttribute("style", "display:none;");
			return span;
		}


		/// <summary>
		/// Puts JetConstant.ID_SEPARATOR only between items: three items give a, separator, b,
		/// separator, c, and an empty list gives an empty string.
		/// </summary>
		static public string buildListValue(ArrayList valueList)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < valueList.Count; i++)
			{
				string value = (string)valueList[i];
				sb.Append(value);
				if (i < valueList.Count - 1)
				{
					sb.Append(JetConstant.ID_SEPARATOR);
				}
			}
			return sb.ToString();
		}

		static public void addUpdatedNodeId(Form form, XmlNode updatedNode)
		{
			// The list is created on first use, and the same id can be added more than once.
			if (form.UpdatedNodeIdList == null) 
			{
				form.UpdatedNodeIdList = new ArrayList();
			}
			// Nodes without a jet id are not recorded.
			string jetId = DOMUtil.getNodeJetId(updatedNode);
			if (jetId != null)
			{
				form.UpdatedNodeIdList.Add(jetId);
			}
		}


		static public void addUpdatedNodeId(Form form, string jetId)
		{
			if (form.UpdatedNodeIdList == null) 
			{
				form.UpdatedNodeIdList = new ArrayList();
			}
			form.UpdatedNodeIdList.Add(jetId);
		}


		/// <summary>
		/// Decides whether an HTML element must be refreshed. Expression boxes and hyperlinks are
		/// matched by prefix and always are. Otherwise the id, reduced by FieldUtil.getPureJetId,
		/// must equal the reduced ValueChangeId or appear in UpdatedNodeIdList.
		/// </summary>
		static public bool isUpdateNodeId(Form form, string htmlId)
		{
			// 如果是表达式，就不用判断了
			if (htmlId.StartsWith(JetConstant.ObtaLioExprBox))
			{
				return true;
			}
			if (htmlId.StartsWith(JetConstant.ObtaLioHyperLink))
			{
				return true;
			}
			
			string pureJetId = FieldUtil.getPureJetId(htmlId);
			string changedPureJetId = null;
			if (form.ValueChangeId != null)
			{
				changedPureJetId = FieldUtil.getPureJetId(form.ValueChangeId);
				if (changedPureJetId.Equals(pureJetId))
				{
					return true;
				}
			}
			
			// With no recorded updates and no match on the changed field, nothing is refreshed.
			if (form.UpdatedNodeIdList == null) return false;
			foreach (string toRefreshId in form.UpdatedNodeIdList)
			{
				if (toRefreshId.Equals(pureJetId)) 
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Starts from the prefix, a colon, a newline and the exception message. For SOAP web
		/// errors the message may be refined. A protocol error whose message contains 401 is
		/// dropped entirely when configuration hides such messages. Otherwise a response body is
		/// read as UTF-8, and the first faultstring element found in it either replaces the message
		/// with the bare fault text or is appended after a blank line.
		/// </summary>
		static public void addModalMessage(Form form, string prefix, Exception e, bool isSoap)
		{
			// 2008.7.30 add begin
			string message = prefix + ":\n" + e.Message;
			if (e is WebException)
			{
				if (isSoap)
				{
					WebException we = (WebException)e;
					// When the 401 case is not hidden, this branch is still taken, so the response
					// body is not read and the base message is kept.
					if (we.Status.Equals(WebExceptionStatus.ProtocolError)
						&& we.Message.IndexOf("401") > 0)
					{
						if (ConfigUtil.HideWS401Message())
						{
							return; // 不显示
						}
					}
					else if (we.Response != null)
					{
						StreamReader streamReader = new StreamReader(
							we.Response.GetResponseStream(), Encoding.UTF8);
						string faultstring = streamReader.ReadToEnd();
						streamReader.Close();
			
						XmlDocument xmlDoc = new XmlDocument();
						// A body that is not XML is ignored, and the base message is still added.
						try
						{
							xmlDoc.LoadXml(faultstring);
							if (xmlDoc.DocumentElement != null)
							{
								XmlElement faultstringEe = (XmlElement)xmlDoc.SelectSingleNode("//faultstring");
								if (faultstringEe != null)
								{
									if (ConfigUtil.PureSoapExceptionMessage())
									{
										message = getPureSoapExceptionMessage(faultstringEe);
									}
									else
									{
										message = message + "\n\n" + faultstringEe.InnerText;
									}
								}
							}
						}
						catch (Exception) 
						{
						}
					}
				}
			}
			// 2008.7.30 add end
			form.ModalMessageList.Add(message);
		}


		/// <summary>
		/// Strips the leading SoapException type name and the stack trace that starts at the first
		/// " at ": "System.Web.Services.Protocols.SoapException: Bad input at X.Y()" becomes "Bad
		/// input". Without " at ", the whole trimmed fault text is returned, prefix included.
		/// </summary>
		static private string getPureSoapExceptionMessage(XmlElement faultStringElement)
		{
			string faultstring = faultStringElement.InnerText.Trim();
			if (faultstring.StartsWith(
				"System.Web.Services.Protocols.SoapException:"))
			{
				int start = "System.Web.Services.Protocols.SoapException:".Length;
				int end = faultstring.IndexOf(" at ");
				if (end > 0)
				{
					string subMessage = faultstring.Substring(start, end - start);
					return subMessage.Trim();
				}
			}
			return faultstring;
		}


        /// <summary>
        /// Prefers the inner exception's message. The 401 suppression applies only when the inner
        /// exception is a web protocol error, and the outer message is used only when there is no
        /// inner exception.
        /// </summary>
        static public void addInnerExceptionMassage(Form form, string prefix, Exception e)
        {
            if (e.InnerException != null)
            {
				if (e.InnerException is WebException)
				{
					WebException we = e.InnerException as WebException;
					if (we.Status.Equals(WebExceptionStatus.ProtocolError)
						&& we.Message.IndexOf("401") > 0)
					{
						if (ConfigUtil.HideWS401Message())
						{
							return; // 不显示
						}
					}
				}
				form.ModalMessageList.Add(prefix + ": " + e.InnerException.Message); // 2008.7.30 chg
            }
            else
            {
				form.ModalMessageList.Add(prefix + ": " + e.Message); // 2008.7.30 chg
            }
        }


		static public void updateFieldValue(Form form, string jetId, string value)
		{
			if (form.FieldList != null)
			{
				// Only the first field with a matching jet id is updated. With no match, or with
				// no field list, nothing changes.
				foreach (Field field in form.FieldList)
				{
					if (field.JetId.Equals(jetId))
					{
						field.Value = value;
						break;
					}
				}
			}
		}


		static public void updateFieldValue(Form form, XmlNode node)
		{
			if (form.FieldList != null)
			{
				string jetId = DOMUtil.getNodeJetId(node);
				if (jetId != null)
				{
					foreach (Field field in form.FieldList)
					{
						if (field.JetId.Equals(jetId))
						{
							field.Value = DOMUtil.getNodeValue(node);
							break;
						}
					}
				}
			}
		}


		static public bool isUnloadDataObject(Form form, DataObject dataObject)
		{
			foreach (DataObject iDataObject in form.UnloadDataObjectList)
			{
				if (iDataObject.Equals(dataObject))
				{
					return true;
				}
			}
			return false;
		}

		static public void updateFormattingNode(Form form, XmlNode node, string nodeValue)
		{
			if (node == null) return;
			DOMUtil.setNodeValue(node, nodeValue);
		}

		/// <summary>
		///  根据组合的url的改变，更新pi里的href属性的值
		/// </summary>
		/// <param name="form"></param>
		/// <returns></returns>
        static public string replacePiHref(string piValue, string uri)
		{
			// pi值不含href，则增加一个
            if (piValue.IndexOf("href=") < 0)
			{
				piValue = piValue + " href=\"" + uri + "\"";
			}
			else
			{
				// When both quote styles occur, the single-quoted position wins because it is
				// checked second. The search for the closing quote starts six characters on, past
				// href= and the opening quote, so a="1" href="old" b="2" with uri new becomes
				// a="1" href="new" b="2", and the original closing quote is kept.
				int ajaxUrlStart = -1;
				string eot = "";
				int start1 = piValue.IndexOf("href=\"");
				int start2 = piValue.IndexOf("href='");
				if (start1 > 0)
				{
					ajaxUrlStart = start1;
					eot = "\"";
				}
				if (start2 > 0)
				{
					ajaxUrlStart = start2;
					eot = "'";
				}
				// If no quoted href is found, or its closing quote is missing, piValue is returned
				// unchanged.
				if (ajaxUrlStart > 0)
				{
					int ajaxUrlEnd = piValue.IndexOf(eot, ajaxUrlStart + 6);
					if (ajaxUrlEnd > 0)
					{
						piValue = piValue.Substring(0, ajaxUrlStart) + "href=" + eot + uri + piValue.Substring(ajaxUrlEnd);
					}
				}
			}
			return piValue;
		}


		/// <summary>
		/// 重新生成pi里的href属性的值
		/// </summary>
		/// <param name="form"></param>
		static public void formatPiHref(Form form)
		{
			// Only top-level nodes of the document are scanned, so the instruction must sit
			// outside the root element. Each mso-infoPathSolution instruction gets
			// Manifest.PublishUrl as its href.
			XmlDocument xmlDoc = form.XmlDoc;
			// 2008.2.1 modified begin

			foreach (XmlNode node in xmlDoc.ChildNodes)
			{
				if (node is XmlProcessingInstruction)
				{
					XmlProcessingInstruction pi = (XmlProcessingInstruction)node;
					if (pi.Name.Equals("mso-infoPathSolution"))
					{
						pi.Value = FormUtil.replacePiHref(pi.Value, form.Manifest.PublishUrl);
					}
				}
			}			
			// 2008.2.1 modified end
		}


		/// <summary>
		/// 元素变化表中是否存在此元素
		/// </summary>
		/// <remarks>
		/// 存在，则判断JetConstant.MAX_LOOP_COUNT，如果已经超过JetConstant.MAX_LOOP_COUNT，返回假。
		/// 不在则加入。
		/// </remarks>
		/// <param name="form"></param>
		/// <param name="xmlSiteNode"></param>
		/// <returns></returns>
		static public bool checkAfterChangeTable(Form form, XmlNode xmlSiteNode)
		{
			// Counts visits per node object, stored as boxed short values in a table created on
			// first use.
			if (form.AfterChangeTable == null)
			{
				form.AfterChangeTable = new Hashtable();
			}
			if (form.AfterChangeTable.ContainsKey(xmlSiteNode))
			{
				short c = (short)form.AfterChangeTable[xmlSiteNode];
				// With a MAX_LOOP_COUNT of 3, calls for one node return true, true, true, and then
				// false on every later call, because the count stops at the limit.
				if (c == JetConstant.MAX_LOOP_COUNT)
				{
					return false;
				}
				else
				{
					c ++;
					form.AfterChangeTable[xmlSiteNode] = c;
					return true;
				}
			}
			else
			{
				short c = 1;
				form.AfterChangeTable[xmlSiteNode] = c;
				return true;
			}
		}


		static public bool isReadonly(Form form)
		{
			// An explicit parameter overrides the context. Only a case-insensitive true makes the
			// form read-only, and any other value, even an empty one, does not. Without the
			// parameter, the JetContext setting decides.
			string readonlyString = (string)form.ParamTable[JetConstant.XDOC_PARAM_READONLY];
			if (readonlyString == null)
			{
				return form.JetContext.IsReadonly;
			}
			else if (readonlyString.ToLower().Equals("true"))
			{
				return true;
			}
			return false;
		}


		static public string parseAjaxBracket(Form form)
		{
			string ajaxBracket = (string)form.ParamTable[JetConstant.XDOC_PARAM_AJAX_BRACKET];
			if (ajaxBracket == null)
			{
				ajaxBracket = "";
			}
			return ajaxBracket;
		}

		/// <summary>
		/// Unlike parseAjaxBracket, this wraps a non-blank value in double dashes, so x becomes
		/// --x--. A missing or blank value gives an empty string.
		/// </summary>
		static public string getAjaxBracket(Form form)
		{
			string ajaxBracket = (string)form.ParamTable[JetConstant.XDOC_PARAM_AJAX_BRACKET];
			if (ajaxBracket == null)
			{
				ajaxBracket = "";
			}
			if (ajaxBracket.Trim().Length <= 0)
			{
				return "";
			}
			return "--" + ajaxBracket + "--";
		}

        /// <summary>
        /// 判断是否为重建表单命令。
        /// </summary>
        /// <param name="form"></param>
        /// <returns></returns>
		static public bool isRebuildCommand(Form form)
		{
			string loadMap = (string)form.ParamTable[JetConstant.XDOC_PARAM_REBUILD_COMMAND];
			if (loadMap != null && loadMap.Length > 0)
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// 判断是否是打开表单的命令。
        /// </summary>
        /// <param name="form"></param>
        /// <returns></returns>
        static public bool isOpeningForm(Form form)
        {
            // A build command counts as opening a form only when it is not a rebuild. Every other
            // command returns false.
            if (form.Command.Equals(JetConstant.CMD_BUILD_BY_TEMPLATE) ||
                form.Command.Equals(JetConstant.CMD_BUILD_BY_XML))
            {
                // 判断是否重建表单命令
                if (isRebuildCommand(form))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 判断自定义函数已更新的次数是否已经超过最大循环次数JetConstant.MAX_LOOP_COUNT。
        /// </summary>
        /// <param name="runnedList"></param>
        /// <param name="operationField"></param>
        /// <returns></returns>
		static public bool isOutOfLimits(ArrayList runnedList, CalculatedField calcField)
		{
			// Counts occurrences of calcField by Equals and stops once the count reaches
			// MAX_LOOP_COUNT. With a limit of 3, the third occurrence returns true.
			int c = 0;
			foreach (CalculatedField i in runnedList)
			{
				if (i.Equals(calcField))
				{
					c ++;
					if (c >= JetConstant.MAX_LOOP_COUNT)
					{
						return true;
					}
				}
			}
			return false;
		}

        /// <summary>
        /// 检查xJd:base64Binary文件域是否被修改过。
        /// </summary>
        /// <param name="form"></param>
        /// <param name="targetNode"></param>
        static public void checkChangedBase64Node(Form form, XmlNode targetNode)
        {
            // Only elements that XmlToEditUtil identifies as base64 data are recorded. The list is
            // created on first use and may hold a node more than once.
            if (targetNode is XmlElement &&
                XmlToEditUtil.isBASE64Data(form, (XmlElement)targetNode))
            {
                if (form.ChangedBase64NodeList == null)
                {
                    form.ChangedBase64NodeList = new ArrayList();
                }
                form.ChangedBase64NodeList.Add(targetNode);
            }
        }


		/// <summary>
		///  获取已经更改了的字段的旧值
		/// </summary>
		/// <param name="form"></param>
		/// <returns></returns>
		static public string getChangedFieldOldValue(Form form)
		{
			// With field caching enabled, the old value comes from the form's cache. Otherwise it
			// comes from the request parameter, which yields null when it is missing or not a
			// string.
			if (form.Manifest.FormFieldsCacheEnabled)
			{
				return form.CachedOldValue;
			}
			return form.ParamTable[JetConstant.XDOC_PARAM_OLD_VALUE] as string;
		}
	}
}
