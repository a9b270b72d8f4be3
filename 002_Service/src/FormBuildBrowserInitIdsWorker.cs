/*
 * Scans the form's HTML document and collects element ids into two lists on the form. Ids of
 * elements whose class attribute begins with "xdDTText" go into the date-picker list. Ids of all
 * textarea elements go into the text-area list. Elements without an id are skipped in both passes.
 */
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service
{
    namespace Worker
    {
        /// <summary>
        /// Responsible for building InitIds of form.
        /// </summary>
        internal class FormBuildBrowserInitIdsWorker
        {
            public static void buildBrowserInitIds(Form form)
            {
                XmlElement root = form.HtmlDoc.DocumentElement;
                // starts-with tests the whole class attribute value, so an element whose class
                // list names "xdDTText..." only after another class does not match.
                string filter = "//*[starts-with(@class,'xdDTText')]";
                XmlNodeList selectedNodes = root.SelectNodes(filter);                
                foreach (XmlElement selectedNode in selectedNodes)
                {
                    string jetId = selectedNode.GetAttribute(JetConstant.HTML_id);
                    // GetAttribute returns an empty string when the attribute is absent, so this
                    // length test skips elements that carry no id.
                    if(jetId.Length > 0)
                    {
                        form.DatePickerIdList.Add(jetId);
                    }
                }
                filter = "//" + JetConstant.HTML_textarea;
                selectedNodes = root.SelectNodes(filter);
                foreach (XmlElement selectedNode in selectedNodes)
                {
                    string jetId = selectedNode.GetAttribute(JetConstant.HTML_id);
                    if (jetId.Length > 0)
                    {
                        form.TextAreaIdList.Add(jetId);
                    }
                }
            }
        }
    }
}
