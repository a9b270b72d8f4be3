/*
 * Presents a SharePoint list adapter through the InfoPath semi-trust interface. The constructor
 * swaps the given adapter for the form's current one via DataAdapterTableUtil, and the read-only
 * properties report that current adapter's settings. Query maps the current adapter back to its
 * template adapter to find the owning data object in the manifest.
 */
using System;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.Entity;

namespace BravoRo.Service.ManagedCode
{
    public class SharepointListAdapter : SharepointListAdapterObject
    {
        private BravoRo.Service.Entity.Form form;
        private DataSPListAdapter spListAdapter;

        public SharepointListAdapter(BravoRo.Service.Entity.Form frm, DataSPListAdapter adapter)
        {
            form = frm;
            spListAdapter = (DataSPListAdapter) BravoRo.Service.Util.DataAdapterTableUtil.getCurrentAdapter(form, adapter);
        }

        public string SiteUrl
        {
            get
            {
                return spListAdapter.SiteUrl;
            }
        }

        public bool QueryAllowed
        {
            get
            {
                return spListAdapter.QueryAllowed;
            }
        }

        public bool SubmitAllowed
        {
            get
            {
                return spListAdapter.SubmitAllowed;

            }
        }

        public string Name
        {
            get
            {
                return spListAdapter.Name;
            }
        }

        public void Query()
        {

            // Data objects are matched against the template adapter, while the load itself uses
            // spListAdapter. If no data object matches, nothing is loaded.
            DataSPListAdapter templateAdapter = (DataSPListAdapter) BravoRo.Service.Util.DataAdapterTableUtil.getTemplateAdapter(form, spListAdapter);

            // When queries are disallowed, Query returns without loading anything.
            if (spListAdapter.QueryAllowed)
            {
                foreach (BravoRo.Service.Entity.DataObject dataObject in form.Manifest.DataObjectList)
                {
                    if (dataObject.SPListAdapter != null && dataObject.SPListAdapter.Equals(templateAdapter))
                    {
                        BravoRo.Service.Worker.DataObjectSPLoadWorker.loadSPDataObject(form, dataObject, spListAdapter);
                        // Only the first matching data object is loaded.
                        break;
                    }
                }
            }
        }

        public void Submit()
        {

        }
    }
}
