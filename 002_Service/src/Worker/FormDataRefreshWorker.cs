using System;
using System.Text;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// Refresh after a field change: the changed value is already in the form XML (FormChangedNodeWorker);
    /// a posted auxiliary DOM (secondary data source) replaces the document of its data object.
    /// </summary>
    class FormDataRefreshWorker
    {
        /// <param name="auxDoc">"dataObjectName\nxml" (the format of XDOC_PARAM_DATAOBJECT_XML), or empty</param>
        public static void refresh(Form form, string auxDoc)
        {
            if (auxDoc == null || auxDoc.Trim().Length <= 0)
            {
                return;
            }

            int index = auxDoc.IndexOf("\n");
            if (index <= 0)
            {
                throw new ObtaLioException("Invalid auxiliary DOM.", "FDRW01");
            }
            // the browser posts line breaks as "\r\n"
            String name = auxDoc.Substring(0, index).Trim();

            DataObject dataObject = null;
            foreach (DataObject obj in form.Manifest.DataObjectList)
            {
                if (obj.Name.Equals(name))
                {
                    dataObject = obj;
                    break;
                }
            }
            if (dataObject == null)
            {
                throw new ObtaLioException("No data object " + name, "FDRW02");
            }

            XmlDocument doc = DOMUtil.buildDoc(Encoding.UTF8.GetBytes(auxDoc.Substring(index + 1)));
            HashtableUtil.addSafety(form.DataTable, name, doc);
            form.Logger.LogUpdate(null);

            SDSIdUtil.refreshIds(form, dataObject, doc);
            // the changed node of a secondary data source must be the one in the new document
            FormChangedNodeWorker.checkSDSChangedNode(form);
            FormCalculatedFieldWorker.calculateDataSource(form, name);
        }
    }
}
