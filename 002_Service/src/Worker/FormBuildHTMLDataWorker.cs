/*
 * Appends a hidden div to the HTML form holding values for the client side. These include the
 * namespace prefix, the current culture's date patterns, several id lists, the root element's
 * JetId, field errors, the context menu, edit fields and maximum lengths. Depending on
 * configuration, it also adds view button lists, the raw XML, print settings and a mailto link.
 * Most values go into hidden child divs built by FormUtil.createHiddenDiv from a JetConstant name
 * and a value.
 */
using System;
using System.Collections;
using System.Threading;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Summary description for FormBuildHTMLDataWorker.
	/// </summary>
	internal class FormBuildHTMLDataWorker
	{
		public FormBuildHTMLDataWorker()
		{
		}

		public static void buildHTMLData(Form form)
		{
			XmlDocument htmlDoc = form.HtmlDoc;
			XmlElement formElement = htmlDoc.DocumentElement;
			XmlElement dataDiv = htmlDoc.CreateElement("div");
			dataDiv.SetAttribute("id", JetConstant.DataId);
			dataDiv.SetAttribute("style", "display:none;");

			// The data div is appended to the document element, so it sits inside the form after
			// the existing content.
			formElement.AppendChild(dataDiv);

            string prefix = form.XdPrefix;
            // A non-empty prefix gets its colon here, so "my" becomes "my:". An empty prefix stays
            // empty.
            if (prefix.Length > 0) prefix = prefix + ":";
            XmlElement prefixHiddenDiv = FormUtil.createHiddenDiv(htmlDoc, JetConstant.XDOC_DATA_XD_PREFIX, prefix);
            dataDiv.AppendChild(prefixHiddenDiv);

            // Date patterns come from the culture of the current thread, so they follow whatever
            // culture that thread is set to.
            XmlElement dateShortDataBindingHiddenDiv = FormUtil.createHiddenDiv(htmlDoc, JetConstant.XDOC_DATA_SHORT_DATE_PATTERN, Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern);
            dataDiv.AppendChild(dateShortDataBindingHiddenDiv);

            XmlElement dateLongDataBindingHiddenDiv = FormUtil.createHiddenDiv(htmlDoc, JetConstant.XDOC_DATA_LONG_DATE_PATTERN, Thread.CurrentThread.CurrentCulture.DateTimeFormat.LongDatePattern);
            dataDiv.AppendChild(dateLongDataBindingHiddenDiv);

            XmlElement dateYearMonthDataBindingHiddenDiv = FormUtil.createHiddenDiv(htmlDoc, JetConstant.XDOC_DATA_YEAR_MONTH_PATTERN, Thread.CurrentThread.CurrentCulture.DateTimeFormat.YearMonthPattern);
            dataDiv.AppendChild(dateYearMonthDataBindingHiddenDiv);

            string listIdValue = FormUtil.buildListValue(form.ListIdList);
            XmlElement listIdDiv = FormUtil.createHiddenDiv(htmlDoc, JetConstant.XDOC_DATA_LIST_ID_ARRAY, listIdValue);
            dataDiv.AppendChild(listIdDiv);

            string noBreakIdValue = FormUtil.buildListValue(form.NoBreakIdList);
            XmlElement noBreakIdDiv = FormUtil.createHiddenDiv(htmlDoc, JetConstant.XDOC_DATA_NOBREAK_ID_ARRAY, noBreakIdValue);
            dataDiv.AppendChild(noBreakIdDiv);

			// The root JetId is read from the XML data document, not from the HTML.
			string rootElementJetIdValue = form.XmlDoc.DocumentElement.GetAttribute(JetConstant.JetId);
			XmlElement rootElementIdDiv = FormUtil.createHiddenDiv(htmlDoc, JetConstant.XDOC_DATA_ROOT_ELEMENT_ID, rootElementJetIdValue);
			dataDiv.AppendChild(rootElementIdDiv);

			// Errors are written in three passes so the container lists all schema errors, then
			// condition errors, then program errors, whatever their order in FieldErrorList.
			// Schema errors carry only the JetId, while the other two also carry the description
			// as text.
			XmlElement hiddenFieldErrors = FormUtil.createHiddenDiv(htmlDoc,JetConstant.XDOC_DATA_ERROR, "");
			dataDiv.AppendChild(hiddenFieldErrors);
			foreach (FieldError fieldError in form.FieldErrorList)
			{
				if (fieldError.ErrorType.Equals(FieldError.SchemaError))
				{
					XmlElement fieldError1 = FormUtil.createHiddenDiv(htmlDoc);
					fieldError1.SetAttribute("type", "schema");
					fieldError1.SetAttribute(JetConstant.JetId, fieldError.JetId);

					hiddenFieldErrors.AppendChild(fieldError1);
				}
			}
			foreach (FieldError fieldError in form.FieldErrorList)
			{
				if (fieldError.ErrorType.Equals(FieldError.ConditionError))
				{
					XmlElement fieldError1 = FormUtil.createHiddenDiv(htmlDoc);
					fieldError1.SetAttribute("type", "condition");
					fieldError1.SetAttribute(JetConstant.JetId, fieldError.JetId);
					fieldError1.InnerText = fieldError.Description;

					hiddenFieldErrors.AppendChild(fieldError1);
				}
			}
			foreach (FieldError fieldError in form.FieldErrorList)
			{
				if (fieldError.ErrorType.Equals(FieldError.ProgramError))
				{
					XmlElement fieldError1 = FormUtil.createHiddenDiv(htmlDoc);
					fieldError1.SetAttribute("type", "program");
					fieldError1.SetAttribute(JetConstant.JetId, fieldError.JetId);
					fieldError1.InnerText = fieldError.Description;

					hiddenFieldErrors.AppendChild(fieldError1);
				}
			}

			XmlElement menuDiv = FormUtil.createHiddenDiv(htmlDoc, JetConstant.XDOC_DATA_MENU, "");
            // Menu HTML is sent only for commands starting with CMD_BUILD_BY, for view updates and
            // for view switches. Otherwise the div is still added, with an empty html attribute. A
            // read-only form gets its menu passed through MenuUtil.format2ReadonlyMenu.
            if (form.Command.StartsWith(JetConstant.CMD_BUILD_BY) ||
                form.Command.Equals(JetConstant.CMD_UPDATE_View) ||
                form.IsViewSwitched)
            {
                if (FormUtil.isReadonly(form))
                {
                    string readonlyMenuHtml = MenuUtil.format2ReadonlyMenu(form.View.ContextMenuHtml);
                    menuDiv.SetAttribute("html", readonlyMenuHtml);
                }
                else
                    menuDiv.SetAttribute("html", form.View.ContextMenuHtml);
            }
            else
                menuDiv.SetAttribute("html", "");

            dataDiv.AppendChild(menuDiv);

            string datePickerValue = FormUtil.buildListValue(form.DatePickerIdList);
            XmlElement datePickerDiv = FormUtil.createHiddenDiv(htmlDoc, JetConstant.XDOC_DATA_DATEPICKER_ID_ARRAY, datePickerValue);
            dataDiv.AppendChild(datePickerDiv);

            string textAreaValue = FormUtil.buildListValue(form.TextAreaIdList);
            XmlElement textAreaDiv = FormUtil.createHiddenDiv(htmlDoc, JetConstant.XDOC_DATA_TEXTAREA_ID_ARRAY, textAreaValue);
            dataDiv.AppendChild(textAreaDiv);

			// Each XmlToEdit field becomes its own hidden div, named after the field.
			ArrayList editFieldList = form.XmlToEditFieldList;
			foreach (Field editField in editFieldList)
			{
				XmlElement editFieldDiv = FormUtil.createHiddenDiv(htmlDoc, editField.Name, editField.Value);
				dataDiv.AppendChild(editFieldDiv);
			}
			XmlElement maxLengthListDiv = FormUtil.createHiddenDiv(htmlDoc, JetConstant.XDOC_DATA_MAX_LENGTH_LIST, form.MaxLengthValue);
			dataDiv.AppendChild(maxLengthListDiv);

            // The view button and XmlToEdit lists are optional in the form configuration. When
            // they are null, their divs are left out entirely.
            if (form.Manifest.FormConfiguration.ValidViewButtonList != null)
            {
                string validViewButtonListValue = FormUtil.buildListValue(form.Manifest.FormConfiguration.ValidViewButtonList);
                XmlElement validViewButtonListDiv = FormUtil.createHiddenDiv(htmlDoc, JetConstant.XDOC_DATA_VALID_VIEW_BUTTON_LIST , validViewButtonListValue);
                dataDiv.AppendChild(validViewButtonListDiv);
            }
            if (form.Manifest.FormConfiguration.ValidViewXmlToEditList != null)
            {
                string validViewXmlToEditListValue = FormUtil.buildListValue(form.Manifest.FormConfiguration.ValidViewXmlToEditList);
                XmlElement validViewXmlToEditListValueDiv = FormUtil.createHiddenDiv(htmlDoc, JetConstant.XDOC_DATA_VALID_VIEW_XMLTOEDIT_LIST , validViewXmlToEditListValue);
                dataDiv.AppendChild(validViewXmlToEditListValueDiv);
            }

            if (form.Manifest.FormConfiguration.EnableXDocumentDOM)
            {
                XmlElement xmlDiv = FormUtil.createHiddenDiv(htmlDoc, JetConstant.XDOC_DATA_XML, "");
                // The whole XML document is copied into an attribute, but only when the form
                // configuration enables the XDocument DOM.
                xmlDiv.SetAttribute("xml", form.XmlDoc.OuterXml);
                dataDiv.AppendChild(xmlDiv);
            }

            // Print settings are written when either the form configuration or the global
            // configuration enables ScriptX, and only if the manifest has a view for the form's
            // ViewId.
            if (form.Manifest.FormConfiguration.EnableScriptX || ConfigUtil.EnableScriptX())
            {
                View setupView = form.Manifest.getView(form.ViewId);
                if (setupView != null)
                {
                    XmlElement printSettingDiv = FormUtil.createHiddenDiv(htmlDoc, JetConstant.XDOC_PrintSetting, "");
                    if (setupView.PrintHeader != null) printSettingDiv.SetAttribute("header", setupView.PrintHeader);
                    if (setupView.PrintFooter != null) printSettingDiv.SetAttribute("footer", setupView.PrintFooter);
                    // Negative margins are not written, and header and footer are skipped when
                    // null.
                    if (setupView.TopMargin >= 0) printSettingDiv.SetAttribute("topMargin", "" + setupView.TopMargin);
                    if (setupView.LeftMargin >= 0) printSettingDiv.SetAttribute("leftMargin", "" + setupView.LeftMargin);
                    if (setupView.BottomMargin >= 0) printSettingDiv.SetAttribute("bottomMargin", "" + setupView.BottomMargin);
                    if (setupView.RightMargin >= 0) printSettingDiv.SetAttribute("rightMargin", "" + setupView.RightMargin);
                    dataDiv.AppendChild(printSettingDiv);
                }
            }

            // The href is built as To, then ?subject=, &cc= and &bcc=, with the envelope values
            // appended as they are. The link is added only when an envelope exists and is visible.
            if (form.MailEnvelope != null && form.MailEnvelope.Visible)
            {
                XmlElement emailDiv = FormUtil.createHiddenA(htmlDoc, JetConstant.XDOC_MailEnvelope);
                string href = "mailto:" + form.MailEnvelope.To;
                href += "?subject=" + form.MailEnvelope.Subject;
                href += "&cc=" + form.MailEnvelope.CC;
                href += "&bcc=" + form.MailEnvelope.BCC;
                emailDiv.SetAttribute("href", href);
                dataDiv.AppendChild(emailDiv);
            }
		}
	}
}
