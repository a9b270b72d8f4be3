/*
 * Adapts one of the form's data adapters to the InfoPath semi-trust ADOAdapter interface.
 * Connection, command text, timeout and the permission flags are read and written straight on the
 * adapter that DataAdapterTableUtil resolves for this form. Query looks for the manifest entry
 * that owns the adapter and hands the work to either the document query worker or the data object
 * load worker.
 */
using System;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.Entity;
using BravoRo.Service.Worker;
using BravoRo.Service.Util;

namespace BravoRo.Service.ManagedCode
{
    public class ADOAdapter : ADOAdapterObject, ADOAdapter2, Microsoft.Office.Interop.InfoPath.SemiTrust.ADOAdapter
    {
        private Form form;
        private DataADOAdapter adoAdapter;

        public ADOAdapter(Form frm, DataADOAdapter adapter)
            : base()
        {
            this.form = frm;
            // The adapter passed in is swapped for the form's current adapter, so every property
            // below reads and writes that current instance, not the one the caller supplied.
            this.adoAdapter = (DataADOAdapter)DataAdapterTableUtil.getCurrentAdapter(this.form, adapter);
        }

        public string Name
        {
            get
            {
                return this.adoAdapter.Name;
            }
        }

        public string Connection
        {
            get
            {
                return this.adoAdapter.ConnectionString;
            }
            set
            {
                this.adoAdapter.ConnectionString = value;
            }
        }

        public string Command
        {
            get
            {
                return this.adoAdapter.CommandText;
            }
            set
            {
                this.adoAdapter.CommandText = value;
            }
        }

        public bool QueryAllowed
        {
            get
            {
                return this.adoAdapter.QueryAllowed;
            }
        }

        public bool SubmitAllowed
        {
            get
            {
                return this.adoAdapter.SubmitAllowed;
            }
        }

        public void Query()
        {
            // Manifest entries are compared against the template adapter, while the workers
            // receive the current adapter, so they see any Connection, Command or Timeout set
            // through this wrapper.
            DataADOAdapter queryAdapter = (DataADOAdapter)DataAdapterTableUtil.getTemplateAdapter(this.form, adoAdapter);
            // When queries are not allowed, the call returns silently without touching the
            // document.
            if (this.adoAdapter.QueryAllowed)
            {
                BravoRo.Service.Entity.Query query = this.form.Manifest.Query;
                // The manifest's main query takes precedence: if its adapter matches, the whole
                // document is queried and the data object list is never searched.
                if (query != null
                    && query.AdoAdapter != null
                    && query.AdoAdapter.Equals(queryAdapter))
                {
                    DataObjectDBQueryWorker.queryDoc(this.form, this.adoAdapter);
                    return;
                }
                // Otherwise only the first data object whose adapter matches is loaded; if none
                // matches, Query does nothing.
                foreach (Entity.DataObject dataObj in this.form.Manifest.DataObjectList)
                {
                    if (dataObj.AdoAdapter != null
                        && dataObj.AdoAdapter.Equals(queryAdapter))
                    {
                        DataObjectDBLoadWorker.loadDBDataObject(this.form, dataObj, this.adoAdapter);
                        return;
                    }
                }
            }
        }

        public string BuildSQLFromXMLNodes(IXMLDOMNode pXmlNode)
        {
            return null;
        }

        public int Timeout
        {
            get
            {
                return this.adoAdapter.Timeout;
            }
            set
            {
                this.adoAdapter.Timeout = value;
            }
        }

        public void Submit()
        {
        }
    }
}
