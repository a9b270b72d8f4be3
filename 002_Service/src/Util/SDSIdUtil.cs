/*
 * Gives every element of a data object's XML document a JetId attribute, built from the data
 * object's Id and a running counter. This only happens for data objects whose names appear in some
 * view's SDS list. The form-wide overload looks each such document up in the form's DataTable,
 * while the other overload is handed the document directly. Both stop at the first matching view,
 * so a document is numbered only once per call.
 */
using System;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Worker;

namespace BravoRo.Service.Util
{
    class SDSIdUtil
    {
        public static void refreshIds(Form form)
        {
            // Data objects with no entry in DataTable, or whose entry is not an XmlDocument, are
            // skipped without error.
            foreach (DataObject dataObject in form.Manifest.DataObjectList)
            {
                foreach (View view in form.Manifest.ViewList)
                {
                    if(view.SDSInView.SDSList != null && view.SDSInView.SDSList.Contains(dataObject.Name))
                    {
                        XmlDocument xmlDoc = form.DataTable[dataObject.Name] as XmlDocument;
                        if (xmlDoc != null)
                        {
                            // Numbering restarts at 0 for each document, so ids are distinct
                            // across documents only because the data object Id is part of them.
                            setElementId(dataObject, xmlDoc.DocumentElement, 0);
                            break;
                        }
                    }
                }
            }
        }

        public static void refreshIds(Form form, DataObject dataObject, XmlDocument dataDoc)
        {
            foreach (View view in form.Manifest.ViewList)
            {
                if (view.SDSInView.SDSList != null && view.SDSInView.SDSList.Contains(dataObject.Name))
                {
                    setElementId(dataObject, dataDoc.DocumentElement, 0);
                    break;
                }
            }
        }

        /// <summary>
        /// Numbers elements in pre-order: the element takes index, its children continue from index
        /// + 1, and the return value is the next unused number. For example, with Id 5, a root with
        /// two leaf children gets _s_5_0 and the children get _s_5_1 and _s_5_2, and the call
        /// returns 3.
        /// </summary>
        private static int setElementId(DataObject dataObject, XmlElement element, int index)
        {
            element.SetAttribute(JetConstant.JetId, "_s_" + dataObject.Id + "_" + index);
            index++;

            // "*" selects child elements only, so text, comments and attributes use up no numbers.
            XmlNodeList childNodeList = element.SelectNodes("*");
            if(childNodeList.Count > 0)
            {
                int newIndex = index;

                foreach (XmlElement child in childNodeList)
                {
                    newIndex = setElementId(dataObject, child, newIndex);
                }
                return newIndex;
            }
            else
            {
                return index;
            }
        }
    }
}
