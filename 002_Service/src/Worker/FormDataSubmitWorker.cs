/*
 * Runs the form's configured submit. Rules run first, then a script handler, then each configured
 * adapter in order: HTTP, WS, Dav, e-mail and ADO, all inside one try. Every configured channel
 * runs, and address ends up naming the last one reached, which the failure message uses. If a
 * channel throws, the remaining channels are skipped. A FormCode error is rethrown; for any other
 * exception, the web adapters get one retry using a matching entry from the form's unauthorized
 * connections. Afterwards a status message may be queued, and a successful submit can mark the
 * document to close.
 */
using System;
using System.Xml.XPath;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;
using XDoc = Microsoft.Office.Interop.InfoPath.SemiTrust;

namespace BravoRo.Service.Worker
{
    class FormDataSubmitWorker
    {

        public static void submit(Form form)
        {
            Submit submit = form.Manifest.Submit;

            // Without a Submit definition nothing happens: no log entry, no message and no close.
            if (submit == null)
            {
                return;
            }

            // The update is logged before any channel runs, so it is recorded even when the submit
            // later fails.
            form.Logger.LogUpdate(null);

            // address stays empty when no channel is configured, so nothing is then appended to
            // the failure text.
            string address = "";
            bool success = false;
            Exception error = null;

            try
            {
                if (submit.RuleSet != null)
                {
                    address = "with Rules";
                    string button = (string)form.ParamTable[JetConstant.XDOC_PARAM_BUTTON];
                    string buttonSource = (string)form.ParamTable[JetConstant.XDOC_PARAM_BUTTON_SOURCE];
                    FormRuleButtonWorker.runRule(form, button, buttonSource, submit.RuleSet);

                    success = true;

                }

                // The script result overwrites success: a false return undoes a true from the
                // rules, and a later adapter that completes sets it back to true. For example, if
                // the rules run, the script returns false and no adapters are configured, success
                // is false and the failure text ends with "via Script".
                if(submit.UseScriptHandler)
                {
                    address = "via Script";
                    success = FormCodeDispatchWorker.OnSubmitRequest(form);
                }

                if (submit.HttpAdapter != null)
                {
                    address = "to Web Server";
                    SubmitToWebServerWorker.submit2WebServer(form, submit.HttpAdapter);
                    success = true;
                }

                if (submit.WSAdapter != null)
                {
                        // For the WS, Dav, e-mail and ADO channels, the adapter is fetched through
                        // getAvaliableAdapter from the form and the configured adapter, then cast
                        // to its concrete type.
                        address = submit.WSAdapter.ServiceUrl;
                    DataWSAdapter wsAdapter = (DataWSAdapter)
                       DataAdapterTableUtil.getAvaliableAdapter(form, submit.WSAdapter);

                    DataObjectWSSubmitWorker.submitDoc(form, wsAdapter);
                    success = true;
                }

                if (submit.DavAdapter != null)
                {
                    address = submit.DavAdapter.Name;
                    DataDavAdapter davAdapter = (DataDavAdapter)
                          DataAdapterTableUtil.getAvaliableAdapter(form, submit.DavAdapter);

                    DataObjectDavSubmitWorker.submitDoc(form, davAdapter);
                    success = true;
                }

                if (submit.EmailAdapter != null)
                {
                    address = submit.EmailAdapter.Name;
                    DataEmailAdapter emailAdapter = (DataEmailAdapter)
                       DataAdapterTableUtil.getAvaliableAdapter(form, submit.EmailAdapter);

                    DataObjectEmailSubmitWorker.submitDoc(form, emailAdapter);
                    success = true;
                }

                if (submit.AdoAdapter != null)
                {
                    address = submit.AdoAdapter.Name;
                    DataADOAdapter adoAdapter = (DataADOAdapter)
                       DataAdapterTableUtil.getAvaliableAdapter(form, submit.AdoAdapter);

                    DataObjectDBSubmitWorker.submitDoc(form, adoAdapter);
                    success = true;
                }



            }catch(Exception e)
            {
                //throw for Managed Code Interceptor
                if(e is ObtaLioException)
                {
                    // Only an ObtaLioException whose ErrorCode is "FormCode" escapes. Any other
                    // exception falls through to the retry and message handling below.
                    ObtaLioException je = (ObtaLioException) e;
                    if(je.ErrorCode != null && 
                       je.ErrorCode.Equals("FormCode"))
                    {
                        throw e;
                    }
                }

                // summitBack is set before a retry is attempted, so if the retry itself throws,
                // error keeps the retry's exception instead of the original one.
                bool summitBack = false;
                try
                {
                    // The retry checks run in the order Dav, WS, then HTTP. For each adapter,
                    // checkUnauthorizedWebAdapter decides whether the exception fits it, and a
                    // resubmit happens only when findMatchedUnauthorizedConnection returns an
                    // entry. After a resubmit the unauthorized entry is removed from the form's
                    // list, and checking continues with the next adapter.
                    if (submit.DavAdapter != null)
                    {
                        UnauthorizedConnection unauthorizedConection = DataWebUnauthorizedWorker.
                            checkUnauthorizedWebAdapter(form, submit.DavAdapter, e);

                        if (unauthorizedConection != null)
                        {
                            UnauthorizedConnection matchedUnauthorized = DataWebUnauthorizedWorker.
                                findMatchedUnauthorizedConnection(form, unauthorizedConection);
                            if (matchedUnauthorized != null)
                            {
                                summitBack = true;
                                DataDavAdapter davAdapter = (DataDavAdapter)
                                     DataAdapterTableUtil.getAvaliableAdapter(form, submit.DavAdapter);

                                DataObjectDavSubmitWorker.submitDoc(form, davAdapter, matchedUnauthorized);
                                form.UnauthorizedConnectionList.Remove(unauthorizedConection);
                                success = true;
                            }
                        }
                    }

                    if (submit.WSAdapter != null)
                    {
                        UnauthorizedConnection unauthorizedConection = DataWebUnauthorizedWorker.
                            checkUnauthorizedWebAdapter(form, submit.WSAdapter, e);

                        if (unauthorizedConection != null)
                        {
                            UnauthorizedConnection matchedUnauthorized = DataWebUnauthorizedWorker.
                                findMatchedUnauthorizedConnection(form, unauthorizedConection);
                            if (matchedUnauthorized != null)
                            {
                                summitBack = true;
                                DataWSAdapter wsAdapter = (DataWSAdapter)
                                   DataAdapterTableUtil.getAvaliableAdapter(form, submit.WSAdapter);

                                DataObjectWSSubmitWorker.submitDoc(form, wsAdapter, matchedUnauthorized);
                                form.UnauthorizedConnectionList.Remove(unauthorizedConection);
                                success = true;
                            }
                        }
                    }

                    if (submit.HttpAdapter != null)
                    {
                        UnauthorizedConnection unauthorizedConection = DataWebUnauthorizedWorker.
                            checkUnauthorizedWebAdapter(form, submit.HttpAdapter, e);

                        if (unauthorizedConection != null)
                        {
                            UnauthorizedConnection matchedUnauthorized = DataWebUnauthorizedWorker.
                                findMatchedUnauthorizedConnection(form, unauthorizedConection);
                            if (matchedUnauthorized != null)
                            {
                                summitBack = true;
                                SubmitToWebServerWorker.submit2WebServer(form, submit.HttpAdapter, matchedUnauthorized);
                                form.UnauthorizedConnectionList.Remove(unauthorizedConection);
                                success = true;
                            }
                        }
                    }
                }
                catch (Exception ee)
                {
                    error = ee;
                }

                // When no retry was attempted, the original exception becomes the one reported.
                if (!summitBack)
                {
                    error = e;
                }
            }

            // On success, the configured success text or a default is queued, unless
            // isSumbitViewMailMessge reports true for the form. On failure, the configured error
            // text is used first, then the error text plus address with the exception, then the
            // error text plus address alone.
            if (submit.ShowStatusDialog)
            {
                if (success)
                {
                    if (!DataEmailAdapter.isSumbitViewMailMessge(form))
                    {
                        if (submit.SuccessMessage != null)
                        {
                            form.ModalMessageList.Add(submit.SuccessMessage);
                        }
                        else
                        {
                            form.ModalMessageList.Add(MessageUtil.FormSubmitted());
                        }
                    }
                }
                else
                {
                    if (submit.ErrorMessage != null)
                    {
                        form.ModalMessageList.Add(submit.ErrorMessage);
                    }
                    else if (error != null)
                    {
                        // The last argument tells addModalMessage whether a WS adapter was
                        // configured.
                        FormUtil.addModalMessage(form, MessageUtil.Error2Submit() + address, error,
                            (submit.WSAdapter != null));

                    }
                    else
                    {
                        // This branch is reached when nothing threw but success is false, for
                        // example when the script handler returned false or no channel is
                        // configured.
                        form.ModalMessageList.Add(MessageUtil.Error2Submit() + address);
                    }
                }
            }

            if (success)
            {
                // Closing also turns off the save prompt, and it happens only after a successful
                // submit.
                if (submit.OnAfterSubmit.Equals(Submit.AfterSubmit_close))
                {
                    form.IsCloseDoc = true ;
                    form.IsPromptToSaveChanges = false;
                }
            }
        }
    }
}
