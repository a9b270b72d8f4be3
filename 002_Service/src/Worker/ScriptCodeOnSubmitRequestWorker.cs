/*
 * Runs a script procedure named XDocument_OnSubmitRequest and returns whether the submit may go
 * on. The script control context is built once and kept on the form for later calls. Its
 * procedures are then scanned by name, and the matching procedure is run with a DocReturnEvent. A
 * false ReturnStatus queues the OnSubmitRequestFailed message.
 */
using System;
using System.Xml.XPath;
using BravoRo.Service.Util;
using MSouce = Microsoft.Office.Interop;
using MSScript = MSScriptControl;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
    internal class ScriptCodeOnSubmitRequestWorker
    {
        public static bool OnSubmitRequest(Form form)
        {

            ScriptSource scriptSource = form.Manifest.ScriptSource;
            if (scriptSource == null)
            {
                return false;
            }

            try
            {
                if (form.ScriptControlContext == null)
                {
                   Util.ScriptControlContext.buildContext(scriptSource, form);
                }

                ManagedCode.XDocument document = form.ScriptControlContext.XDocument;
                ManagedCode.Application app = form.ScriptControlContext.Application;

                ManagedCode.DocReturnEvent eventObj = new ManagedCode.DocReturnEvent(document);
                MSScript.ScriptControl scriptCtr = form.ScriptControlContext.ScriptControl;
                foreach (MSScript.Procedure proc in scriptCtr.Procedures)
                {
                    if (proc.Name.Equals("XDocument_OnSubmitRequest"))
                    {
                        object[] arg = new object[] { eventObj };
                        scriptCtr.Run("XDocument_OnSubmitRequest", ref arg);
                        if (!eventObj.ReturnStatus)
                        {
                            form.ModalMessageList.Add(Util.MessageUtil.OnSubmitRequestFailed());
                            return false;
                        }
                        return true;
                    }
                }

            }
            catch (Exception excp)
            {
                  FormUtil.addInnerExceptionMassage(form, "XDocument_OnSubmitRequest", excp);
            }


            // false is also returned when there is no script source, when no procedure has that
            // name, or after an exception, which is reported under the procedure name.
            return false;
        }

   



    }
}
