/*
 * Makes the HTML of a read-only view non-editable by changing view.Doc in place. formatReadOnly
 * returns at once unless view.IsReadonly is set. Otherwise it removes the optional placeholders,
 * disables the date pickers' calendar buttons, and locks every element that has an xd:binding
 * attribute in a way that fits its tag.
 */
using System;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// XSNViewFormatReadOnlyWorker: a view with xsf2:viewExtension readOnly="yes" shows the data but edits nothing.
    /// </summary>
    class XSNViewFormatReadOnlyWorker
    {
        public static void formatReadOnly(View view)
        {
            if (!view.IsReadonly)
            {
                return;
            }
            XmlElement viewNode = view.Doc.DocumentElement;

            // no inserting of sections and rows (the context menus of read-only views have no xmlToEdit actions either)
            XmlNodeList placeholderList = DOMUtil.selectNodes(viewNode, "//*[@class='optionalPlaceholder']", 0, view.NsResolver);
            foreach (XmlElement placeholder in placeholderList)
            {
                placeholder.ParentNode.RemoveChild(placeholder);
            }

            // the calendar buttons of the date pickers
            string xctname = NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_xctname);
            // The attribute name is built from the view's own xd prefix, so the query follows
            // whatever prefix the view declares.
            XmlNodeList dtButtonList = DOMUtil.selectNodes(viewNode, "//*[@" + xctname + "='DTPicker_DTButton']", 0, view.NsResolver);
            foreach (XmlElement dtButton in dtButtonList)
            {
                dtButton.SetAttribute(JetConstant.HTML_disabled, JetConstant.HTML_true);
            }

            // the bound controls: buttons have no binding and keep working
            string xdBinding = NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_binding);
            XmlNodeList controlList = DOMUtil.selectNodes(viewNode, "//*[@" + xdBinding + "]", 0, view.NsResolver);
            foreach (XmlElement control in controlList)
            {
                // Lower-casing lets "INPUT" and "input" match alike.
                string nodeName = control.Name.ToLower();
                if (nodeName.Equals(JetConstant.HTML_input))
                {
                    string inputType = control.GetAttribute("type");
                    // HTML ignores readonly on checkboxes and radio buttons, so only disabled
                    // stops changes there; other inputs get readonly, which keeps their values
                    // posted with the form.
                    if (inputType.Equals("checkbox") || inputType.Equals("radio"))
                    {
                        control.SetAttribute(JetConstant.HTML_disabled, JetConstant.HTML_true);
                    }
                    else
                    {
                        control.SetAttribute("readonly", JetConstant.HTML_true);
                    }
                }
                else if (nodeName.Equals(JetConstant.HTML_textarea))
                {
                    control.SetAttribute("readonly", JetConstant.HTML_true);
                }
                else if (nodeName.Equals(JetConstant.HTML_select))
                {
                    // A select has no readonly attribute in HTML, so it is disabled.
                    control.SetAttribute(JetConstant.HTML_disabled, JetConstant.HTML_true);
                }
                else if (control.GetAttribute("contentEditable").Equals(JetConstant.HTML_true))
                {
                    control.SetAttribute("contentEditable", JetConstant.HTML_false);
                }
            }
        }
    }
}
