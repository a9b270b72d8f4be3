/*
 * Runs the form's manifest query, if there is one, through its web-service adapter and then its
 * database adapter. Failures become modal messages on the form rather than exceptions. Only the
 * web-service adapter gets a second attempt, made with a login connection when the failure is
 * recognised as an authorization problem.
 */
using System;
using System.Collections.Generic;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    class FormDataQueryWorker
    {
        public static void query(Form form)
        {
            Query q = form.Manifest.Query;
            if (q == null)
            {
                return;
            }
            form.Logger.LogUpdate(null);
            // Names the target in error messages. When both adapters are present, the database
            // table name replaces the service URL before the database query runs.
            String serverUrl = "";
            try
            {
                if (q.WSAdapter != null)
                {
                    serverUrl = q.WSAdapter.ServiceUrl;
                    DataWSAdapter dataWSQueryAdapter = (DataWSAdapter)DataAdapterTableUtil.getAvaliableAdapter(form, q.WSAdapter); 
                    DataObjectWSQueryWorker.queryDoc(form, dataWSQueryAdapter);
                }
                if (q.AdoAdapter != null)
                {
                    serverUrl = q.AdoAdapter.TableName;
                    DataADOAdapter dataADOQueryAdapter = (DataADOAdapter)DataAdapterTableUtil.getAvaliableAdapter(form, q.AdoAdapter);
                    DataObjectDBQueryWorker.queryDoc(form, dataADOQueryAdapter);
                }
                
            }
            catch (Exception e)
            {
                // Set just before the retry with a login connection. A retry that throws is
                // reported once through the inner catch, and the original error is then
                // suppressed.
                Boolean handled = false;
                try
                {
                    if (q.WSAdapter != null)
                    {
                        UnauthorizedConnection result = DataWebUnauthorizedWorker.checkUnauthorizedWebAdapter(form, q.WSAdapter, e);
                        if (result != null)
                        {
                            UnauthorizedConnection loginConnection = DataWebUnauthorizedWorker.findLoginConnection(form, q.WSAdapter);
                            if (loginConnection != null)
                            {
                                handled = true;
                                DataWSAdapter dataWSQueryAdapter = (DataWSAdapter)DataAdapterTableUtil.getAvaliableAdapter(form, q.WSAdapter);
                                DataObjectWSQueryWorker.queryDoc(form, dataWSQueryAdapter, loginConnection);
                                form.UnauthorizedConnectionList.Remove(result);                            
                            }
                        }
                    }
                }
                catch(Exception ee){
                    // The retry's own exception is reported here, prefixed with the same query
                    // error text and target.
                    FormUtil.addModalMessage(form, MessageUtil.Error2Query()+serverUrl, ee, q.WSAdapter != null);
                }
                // Covers every failure that was not an authorization problem or had no login
                // connection, including every database-adapter failure.
                if (!handled)
                {
                    FormUtil.addModalMessage(form, MessageUtil.Error2Query()+serverUrl, e, q.WSAdapter != null);
                }
            }
        }

    }
}
