/*
 * Fills the form's DataTable with one XmlDocument per manifest data object, keyed by the object's
 * name. Objects flagged InitOnLoad go through loadDataObject, which runs every adapter the object
 * carries: file, database, web service and list, in that order. A file, list or web-service
 * failure that DataWebUnauthorizedWorker recognises as an authorization problem is retried with a
 * login connection. A failure that is not recovered puts the object on form.UnloadDataObjectList,
 * and later loads skip it. Reloading either restores the table from the session cache or repeats
 * the initial load and then overlays documents saved in form.ParamTable.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BravoRo.Service.Entity;
using System.Xml;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    class FormDataLoadWorker
    {
        /// <summary>
        /// Walks every manifest data object once. Objects not flagged InitOnLoad are not fetched;
        /// if they have a web-service adapter with an input, the table gets the document built from
        /// that input's source content instead, so later code can find an entry under the name
        /// without a service call. SDSIdUtil.refreshIds runs only after the whole pass, so it sees
        /// every entry added here.
        /// </summary>
        public static void initDataObjectOnLoad(Form form)
        {
            foreach (DataObject dataObject in form.Manifest.DataObjectList)
            {
                if (dataObject.InitOnLoad)
                {
                    loadDataObject(form, dataObject);
                }
                else if (dataObject.WSAdapter != null && dataObject.WSAdapter.Input != null)
                {
                    XmlDocument doc = DOMUtil.buildDoc(dataObject.WSAdapter.Input.SourceContent);
                    HashtableUtil.addSafety(form.DataTable, dataObject.Name, doc);
                }
            }
            SDSIdUtil.refreshIds(form);
        }


        /// <summary>
        /// Two exclusive paths. With the session cache enabled, the saved DataTable is restored,
        /// then SDSUpdater and FormChangedNodeWorker run against it in that order. Otherwise the
        /// table is rebuilt from scratch and then overwritten by any documents carried in the
        /// parameter table.
        /// </summary>
        public static void reloadDataObject(Form form)
        {
            if (ConfigUtil.EnabledSessionCache())
            {
                FormSession.restoreDataTable(form);
                SDSUpdater.updateSDS(form);
                FormChangedNodeWorker.checkSDSChangedNode(form);
            }
            else
            {
                // Runs first so that saved documents below replace the freshly loaded entries of
                // the same name rather than the other way round.
                initDataObjectOnLoad(form);
                int count = 1;
                // Open-ended loop: parameters are numbered from 1 and read until the first missing
                // number, so with entries 1, 2 and 4 only 1 and 2 are applied.
                for (count = 1; ; count++)
                {
                    // Each saved entry is one string holding the data object name, a newline, then
                    // the document's XML.
                    String savedDataObject = (String)form.ParamTable[JetConstant.XDOC_PARAM_DATAOBJECT_XML + count];
                    if (savedDataObject != null)
                    {
                        int index = savedDataObject.IndexOf("\n");
                        // An entry with no newline, or with the newline as its first character, is
                        // skipped without ending the loop.
                        if (index > 0)
                        {
                            // Trace: for "Orders\r\n<root/>" the newline is at index 7, so the key
                            // is characters 0 to 5, "Orders", and the value is "<root/>".
                            String key = savedDataObject.Substring(0, index - 1);
                            String value = savedDataObject.Substring(index + 1);
                            // The XML text is turned into UTF-8 bytes because DOMUtil.buildDoc is
                            // given bytes here, as it is for adapter source content above.
                            XmlDocument doc = DOMUtil.buildDoc(Encoding.UTF8.GetBytes(value));
                            HashtableUtil.addSafety(form.DataTable, key, doc);
                        }
                    }
                    else break;
                }
            }
        }

        /// <summary>
        /// Never returns null: a name with no table entry yields a new empty XmlDocument. That
        /// document is not stored, so changes made to it do not reach form.DataTable.
        /// </summary>
        public static XmlDocument GetXmlDoc(Form form, String dataObjectName)
        {
            XmlDocument dd;
            dd = (XmlDocument)form.DataTable[dataObjectName];
            if (dd != null) return dd;

            dd = new XmlDocument();
            return dd;
        }

        /// <summary>
        /// Loads every manifest entry whose name matches exactly (case-sensitive), then reads the
        /// result back from the table. If no entry matches, or loading fails before an entry is
        /// stored, the return value is whatever the table holds, which may be null.
        /// </summary>
        public static XmlDocument loadDataObjectByName(Form form, String dataObjectName)
        {
            foreach (DataObject dataObject in form.Manifest.DataObjectList)
            {
                if (dataObject.Name.Equals(dataObjectName))
                {
                    loadDataObject(form, dataObject);
                }
            }
            return (XmlDocument)form.DataTable[dataObjectName];
        }

        /// <summary>
        /// Objects already on the form's unload list are skipped, so one failure is not retried on
        /// each later call. Each non-null adapter is run in turn; an exception from any of them
        /// stops the rest and enters recovery.
        /// </summary>
        private static void loadDataObject(Form form, DataObject dataObject)
        {
            if (FormUtil.isUnloadDataObject(form, dataObject)) return;
            try
            {
                if (dataObject.FileAdapter != null)
                {
                    DataObjectFileLoadWorker.loadFileDataObject(form, dataObject, dataObject.FileAdapter);
                }
                if (dataObject.AdoAdapter != null)
                {
                    // getAvaliableAdapter turns the manifest adapter description into the runtime
                    // adapter object that the load worker needs. The same pattern is used for the
                    // other adapter kinds.
                    DataADOAdapter dataADOAdapter = (DataADOAdapter)DataAdapterTableUtil.getAvaliableAdapter(form, dataObject.AdoAdapter);
                    DataObjectDBLoadWorker.loadDBDataObject(form, dataObject, dataADOAdapter);
                }
                if (dataObject.WSAdapter != null)
                {
                    DataWSAdapter dataWSAdapter = (DataWSAdapter)DataAdapterTableUtil.getAvaliableAdapter(form, dataObject.WSAdapter);
                    DataObjectWSLoadWorker.loadWSDataObject(form, dataObject, dataWSAdapter);
                }
                if (dataObject.SPListAdapter != null)
                {
                    DataSPListAdapter dataSPListAdapter = (DataSPListAdapter)DataAdapterTableUtil.getAvaliableAdapter(form, dataObject.SPListAdapter);
                    DataObjectSPLoadWorker.loadSPDataObject(form, dataObject, dataSPListAdapter);
                }
            }
            catch (Exception e)
            {
                 
                // The first failure is always logged, with the service URL when there is a
                // web-service adapter, before any recovery is tried.
                FileLog.log("----------------------------------------------------------------");
                FileLog.log("DataObject: " + dataObject.Name);
                if(dataObject.WSAdapter!=null)
                {
                     FileLog.log("ServiceUrl: "+dataObject.WSAdapter.ServiceUrl);
                }     
                FileLog.log(e);
                
                // Becomes true only when a retry with a login connection is actually attempted. It
                // decides whether the original exception is reported below.
                Boolean retry = false;
                try
                {
                    // A database adapter is never retried. Only file, list and web-service
                    // adapters are checked for an authorization failure, each with the same steps:
                    // detect it, find a login connection, reload with it, then remove the recorded
                    // unauthorized entry from the form.
                    if (dataObject.FileAdapter != null)
                    {
                        UnauthorizedConnection result = DataWebUnauthorizedWorker.checkUnauthorizedWebAdapter(form, dataObject.FileAdapter, e);
                        if (result != null)
                        {
                            UnauthorizedConnection loginConnection = DataWebUnauthorizedWorker.findLoginConnection(form, dataObject.FileAdapter);
                            if (loginConnection != null)
                            {
                                retry = true;
                                DataFileAdapter dataFileAdapter = (DataFileAdapter)DataAdapterTableUtil.getAvaliableAdapter(form, dataObject.FileAdapter);
                                DataObjectFileLoadWorker.loadFileDataObject(form, dataObject, dataFileAdapter, loginConnection);
                                // The unauthorized entry is removed only after the reload with the
                                // login connection returns without throwing.
                                form.UnauthorizedConnectionList.Remove(result);
                            }
                        }
                    }
                    if (dataObject.SPListAdapter != null)
                    {
                        UnauthorizedConnection result = DataWebUnauthorizedWorker.checkUnauthorizedWebAdapter(form, dataObject.SPListAdapter, e);
                        if (result != null)
                        {
                            UnauthorizedConnection loginConnection = DataWebUnauthorizedWorker.findLoginConnection(form, dataObject.SPListAdapter);
                            if (loginConnection != null)
                            {
                                retry = true;
                                DataSPListAdapter dataSPAdapter = (DataSPListAdapter)DataAdapterTableUtil.getAvaliableAdapter(form, dataObject.SPListAdapter);
                                DataObjectSPLoadWorker.loadSPDataObject(form, dataObject, dataSPAdapter, loginConnection);
                                form.UnauthorizedConnectionList.Remove(result);
                            }
                        }
                    }
                    if (dataObject.WSAdapter != null)
                    {
                        UnauthorizedConnection result = DataWebUnauthorizedWorker.checkUnauthorizedWebAdapter(form, dataObject.WSAdapter, e);
                        if (result != null)
                        {
                            UnauthorizedConnection loginConnection = DataWebUnauthorizedWorker.findLoginConnection(form, dataObject.WSAdapter);
                            if (loginConnection != null)
                            {
                                retry = true;
                                DataWSAdapter dataWSAdapter = (DataWSAdapter)DataAdapterTableUtil.getAvaliableAdapter(form, dataObject.WSAdapter);
                                DataObjectWSLoadWorker.loadWSDataObject(form, dataObject, dataWSAdapter, loginConnection);
                                form.UnauthorizedConnectionList.Remove(result);
                            }
                        }
                    }
                }

                catch(Exception e2){
                    // A failure during recovery is reported with its own exception, e2. The object
                    // is then marked unloaded, and the form's JetContext is told about the load
                    // error.
                    FileLog.log("=====================================================================");
                    FileLog.log("DataObject: " + dataObject.Name);
                    if (dataObject.WSAdapter != null)
                    {
                        FileLog.log("ServiceUrl: " + dataObject.WSAdapter.ServiceUrl);
                    }
                    FileLog.log(e2);
                    if (!ConfigUtil.HideDataLoadErrorMessage())
                    {
                        FormUtil.addModalMessage(form, MessageUtil.Error2Load() + dataObject.Name, e2, dataObject.WSAdapter != null);
                    }
                    form.UnloadDataObjectList.Add(dataObject);
                    form.JetContext.OnDataObjectLoadErrorEvent(form, dataObject, e2);
                }

                // When no retry was attempted, the original exception is what the user sees. A
                // retry that failed has already been reported in the catch above, because retry
                // was set before the attempt.
                if (!retry)
                {
                    if (!ConfigUtil.HideDataLoadErrorMessage())
                    {
                        FormUtil.addModalMessage(form, MessageUtil.Error2Load() + dataObject.Name, e, dataObject.WSAdapter != null);
                    }
                    form.UnloadDataObjectList.Add(dataObject);
                    form.JetContext.OnDataObjectLoadErrorEvent(form, dataObject, e);
                }

            }
        }
    }
}
