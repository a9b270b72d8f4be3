/*
 * Reshapes bound text boxes in the form's HTML. A text or password input is handled only if its id
 * starts with "_" or it has a non-empty xd binding attribute. Such an input either becomes a
 * textarea, when its format is multiline or its style wraps text, or has its text content moved
 * into its value attribute. Every textarea then has its row counts, scroll flags and wrapping set
 * from its control type, format and style.
 */
using System;
using BravoRo.Service.Entity;
using System.Xml;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    class FormFormatTextBoxWorker
    {

        public static void formatTextBox(Form form)
        {
            XmlElement root = form.HtmlDoc.DocumentElement;
            String datafmtName = NamespaceUtil.toFullName(form.XdPrefix, "datafmt");
            String xctnameName = NamespaceUtil.toFullName(form.XdPrefix,"xctname");

            String inputTextXPath = "//input[@type='text' or @type='password']" ;
            XmlNodeList inputTextNodeList = DOMUtil.selectNodes(root, inputTextXPath, 0, form.HtmlNsResolver);

            foreach (XmlElement inputTextElement in inputTextNodeList)
            {
                String id = inputTextElement.GetAttribute(JetConstant.HTML_id);
                // GetAttribute returns an empty string for a missing attribute, so an input
                // without an id reaches the binding test below.
                if (id != null && id.IndexOf("_") == 0)
                {
                    formatInputText(inputTextElement, datafmtName);
                    continue;
                }
                String bindingName = inputTextElement.GetAttribute(NamespaceUtil.toFullName(form.XdPrefix, JetConstant.XD_binding));
                if (bindingName != null && bindingName.Length > 0)
                {
                    formatInputText(inputTextElement, datafmtName);
                }
            }
            String textAreaXPath = "//" + JetConstant.HTML_textarea;
            XmlNodeList textAreaNodeList = DOMUtil.selectNodes(root, textAreaXPath, 0, form.HtmlNsResolver);
            foreach (XmlElement textAreaElement in textAreaNodeList)
            {
                formatTextArea(form, textAreaElement, datafmtName, xctnameName);
            }
        }

        /// <summary>
        /// The local reassignment after a rename does not change the caller's node list. Each
        /// rename branch returns at once, so a renamed element keeps its inner text as textarea
        /// content.
        /// </summary>
        private static void formatInputText(XmlElement inputTextElement, String datafmtName)
        {
            String datafmt = inputTextElement.GetAttribute(datafmtName);
            // Matches the quoted token anywhere past index 0 of the datafmt attribute.
            if (datafmt.IndexOf("\"plainMultiline\"") > 0)
            {
                inputTextElement = (XmlElement)DOMUtil.renameElementName(inputTextElement, JetConstant.HTML_textarea);
                return;
            }
            String style = inputTextElement.GetAttribute("style");
            if (style.IndexOf("WHITE-SPACE: normal") >= 0)
            {
                inputTextElement = (XmlElement)DOMUtil.renameElementName(inputTextElement, JetConstant.HTML_textarea);
                inputTextElement.SetAttribute("rows", "1");
                inputTextElement.SetAttribute("default_rows", "1");
                return;
            }
            // For an input, the browser shows the value attribute and not the element's content.
            // The content is therefore copied into value and then cleared.
            inputTextElement.SetAttribute(JetConstant.HTML_value, inputTextElement.InnerText);
            DOMUtil.resetText(inputTextElement, "");
        }

        /// <summary>
        /// Steps run in order and later ones win. Trace for a plain-text control whose format is
        /// not multiline and that has no default_rows: the missing-default step sets rows and
        /// default_rows to 3, then the plain-text step sets both to 1. A style holding both scroll
        /// rules then drops rows entirely.
        /// </summary>
        private static void formatTextArea(Form form, XmlElement textAreaElement, String datafmtName, String xctnameName)
        {
            String xctname = textAreaElement.GetAttribute(xctnameName);
            formatScollingStyle(textAreaElement, xctname);

            String datafmt = textAreaElement.GetAttribute(datafmtName);
            if (datafmt.IndexOf("\"plainMultiline\"") > 0)
            {
                textAreaElement.SetAttribute("rows", "3");
                textAreaElement.SetAttribute("default_rows", "3");
            } 
            if(textAreaElement.GetAttribute("default_rows").Length<=0) {
                textAreaElement.SetAttribute("rows", "3");
                textAreaElement.SetAttribute("default_rows", "3");
            }            
            if (xctname.Equals(JetConstant.XCT_PlainText))
            {
                textAreaElement.SetAttribute("rows", "1");
                if (datafmt.IndexOf("\"plainMultiline\"") > 0)
                {
                    textAreaElement.SetAttribute("default_rows", "3");
                }
                else
                {
                    textAreaElement.SetAttribute("default_rows", "1");
                }
            } 
            
            // Style is read again because formatScollingStyle may have rewritten it.
            String style = textAreaElement.GetAttribute("style");
            if(style.IndexOf("OVERFLOW-Y: scroll;OVERFLOW-X: scroll;")>=0){
                textAreaElement.RemoveAttribute("rows");
            }
            if (style.IndexOf("WHITE-SPACE: nowrap") >= 0)
            {
                // The nowrap rule is swapped for normal wrapping in the style, and wrap="off" is
                // set on the element.
                style = style.Replace("WHITE-SPACE: nowrap", "WHITE-SPACE: normal");
                textAreaElement.SetAttribute("style", style);
                textAreaElement.SetAttribute("wrap", "off");
            }
        }



        /// <summary>
        /// Example: a rich-text box with style "WIDTH: 100%" ends with "WIDTH: 100%;OVERFLOW-Y:
        /// visible;". The style is written back even when unchanged, so a textarea without one gets
        /// an empty style attribute.
        /// </summary>
        private static void formatScollingStyle(XmlElement textAreaElement, String xctname)
        {
            String style = textAreaElement.GetAttribute("style");
            if (style.IndexOf("OVERFLOW-Y: scroll") >= 0)
            {
                textAreaElement.SetAttribute("hasScrollBar", "true");
            }
            if (xctname.Equals(JetConstant.XCT_RichText) && style.IndexOf("OVERFLOW-Y:")<0)
            {
                style = style + ";OVERFLOW-Y: visible;";
            }
            textAreaElement.SetAttribute("style", style);
        }
    }
}
