/*
 * Disables HTML form controls in the rendered view. Every input, textarea and select element is
 * found by name. Text, radio and untyped inputs, textareas and selects are disabled unless their
 * id starts with an underscore. Checkboxes are treated the same except inside an element with
 * class xdMultiSelectListItem. Other input types are left unchanged.
 */
namespace BravoRo.Service.Worker
{
    using System;
    using System.Xml;
    using BravoRo.Service.Entity;
    using BravoRo.Service.Util;
    using System.Text;

    internal class FormDisableNoBindingControlWorker
    {
        private static void setDisabledById(XmlElement element)
        {
            string id = element.GetAttribute(JetConstant.HTML_id);
            // An id starting with an underscore keeps the control enabled; an element without an
            // id gets an empty string, IndexOf returns -1, and the control is disabled.
            if (id.IndexOf("_") != 0)
            {
                element.SetAttribute(JetConstant.HTML_disabled, JetConstant.HTML_true);
            }
        }
        private static void setDisabledOnCheckbox(XmlElement element)
        {
            XmlElement parentElement = element.ParentNode as XmlElement;
            string parentClass = parentElement.GetAttribute("class");
            // Checkboxes that are items of a multi-select list are never disabled.
            if (parentClass.Equals("xdMultiSelectListItem"))
            {
                return;
            }

            setDisabledById(element);
        }
        public static void disableNoBindingControl(Form form)
        {
            XmlElement rootElement = form.HtmlDoc.DocumentElement;

            string input = JetConstant.HTML_input;
            string textarea = JetConstant.HTML_textarea;
            string select = JetConstant.HTML_select;

            StringBuilder sb = new StringBuilder();
            // name() matching is case-sensitive, so elements must be named exactly input, textarea
            // or select to be selected.
            sb.Append("//*[name()='").Append(input);
            sb.Append("' or name()='").Append(textarea);
            sb.Append("' or name()='").Append(select).Append("']");

            XmlNodeList childNodes = DOMUtil.selectNodes(rootElement,sb.ToString(),
                0, form.HtmlNsResolver);

            string inputType;

            foreach (XmlElement node in childNodes)
            {
                if (node.LocalName.ToLower().Equals("input"))
                {
                    inputType = node.GetAttribute("type");
                    //<input ...></input>, the inputType property is empty
                    if (inputType.Length <= 0 || inputType.Equals("text")
                        || inputType.Equals("radio"))
                    {
                        setDisabledById(node);
                    }

                    //the checkbox has multi-select
                    if (inputType.Equals("checkbox"))
                    {
                        setDisabledOnCheckbox(node);
                    }
                }
                else
                {
                    // Textarea and select elements are disabled by the same id rule, with no type
                    // check.
                    setDisabledById(node);
                }
            }
        }
    }
}
