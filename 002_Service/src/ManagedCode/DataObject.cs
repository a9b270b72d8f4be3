/*
 * Exposes a form's entity data object through the InfoPath semi-trust DataObject interface. The
 * constructor builds at most one query adapter wrapper, checking the ADO, XML file, SharePoint
 * list and web service adapters in that order. Query then forwards to whichever wrapper was built.
 * DOM reads the data object's loaded XML from the form's DataTable by name on each access.
 */
using System.Xml;
using Microsoft.Office.Interop.InfoPath.SemiTrust;

namespace BravoRo.Service.ManagedCode
{
    public class DataObject : Microsoft.Office.Interop.InfoPath.SemiTrust.DataObject
    {
        private BravoRo.Service.Entity.Form form;
        private BravoRo.Service.Entity.DataObject dataObject;
        private object dataAdapter;


        public DataObject(BravoRo.Service.Entity.Form frm, BravoRo.Service.Entity.DataObject datObj)
        {
            form = frm;
            dataObject = datObj;

            // Only the first non-null adapter counts. If the entity has none, dataAdapter stays
            // null and Query does nothing.
            if (dataObject.AdoAdapter != null)
            {
                dataAdapter = new ADOAdapter(form, dataObject.AdoAdapter);
            }
            else if (dataObject.FileAdapter != null)
            {
                dataAdapter = new XMLFileAdapter(form, dataObject.FileAdapter);
            }
            else if (dataObject.SPListAdapter != null)
            {
                dataAdapter = new SharepointListAdapter(form, dataObject.SPListAdapter);
            }
            else if (dataObject.WSAdapter != null)
            {
                dataAdapter = new WebServiceAdapter(form, dataObject.WSAdapter);
            }

        }


        public IXMLDOMDocument DOM
        {
            get
            {
                // A new wrapper is made on every read, over the XmlDocument currently stored under
                // this name. When that DataTable entry is null, DOM returns null.
                XmlDocument doc = (XmlDocument)form.DataTable[dataObject.Name];

                if (doc != null)
                {
                    return XMLDocument.createXMLDocument(form, doc,
                        new BravoRo.Service.Util.NamespaceResolver(doc));
                }
                else
                {
                    return null;
                }
            }
        }


        public object QueryAdapter
        {
            get
            {
                return dataAdapter;
            }
        }

        public string Name
        {
            get
            {
                return dataObject.Name;
            }
        }


        public void Query()
        {
            if (dataAdapter != null)
            {
                // Dispatches by runtime type because the field is held as object. A new adapter
                // class needs a branch both here and in the constructor.
                if (dataAdapter is ADOAdapter)
                {
                    ((ADOAdapter)dataAdapter).Query();
                }
                else if (dataAdapter is XMLFileAdapter)
                {
                    ((XMLFileAdapter)dataAdapter).Query();
                }
                else if (dataAdapter is SharepointListAdapter)
                {
                    ((SharepointListAdapter)dataAdapter).Query();
                }
                else if (dataAdapter is WebServiceAdapter)
                {
                    ((WebServiceAdapter)dataAdapter).Query();
                }
            }
        }
    }
}
