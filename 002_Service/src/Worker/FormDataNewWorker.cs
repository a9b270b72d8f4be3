/*
 * Resets a form's XML to a fresh document built from the template's cab file bytes, but only when
 * the query uses an ADO adapter. The namespace resolver is replaced together with the document so
 * later XPath lookups match it.
 */
namespace BravoRo.Service.Worker
{
    using System.Xml;
    using BravoRo.Service.Entity;
    using BravoRo.Service.Util;

    internal class FormDataNewWorker
    {
        public static void newData(Form form) 
        {
            Query query = form.Manifest.Query;
            if (query.AdoAdapter != null) {
                form.Logger.LogUpdate(null);

                if (form.Manifest.IsADOSubmit) {
                    // The session data set is cleared only when the manifest submits through ADO.
                    FormSession.clearDataSet(form);
                }

                XmlDocument doc = DOMUtil.buildDoc(form.Manifest.Template.CabFile.ByteOutput);

                form.XmlDoc = doc;
                form.XmlNsResolver = new NamespaceResolver(doc);
                FormUtil.formatPiHref(form);
            }
        }
    }
}
