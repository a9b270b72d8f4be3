/*
 * Runs the form script's XDocument_OnLoad handler, if the script defines one, when a form loads.
 * The form's script context is built on first use and reused afterwards. The handler receives a
 * DocReturnEvent over the context's XDocument. Any failure is recorded on the form through
 * FormUtil instead of being thrown to the caller.
 */
using System;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using MSScriptControl;
using Microsoft.Office.Interop.InfoPath;
using XDOM = Microsoft.Office.Interop.InfoPath.SemiTrust.XDocument;

namespace BravoRo.Service.Worker
{
    class ScriptCodeOnLoadWorker
    {
        public static void OnLoad(Form form)
        {
            ScriptSource scriptSource = form.Manifest.ScriptSource;

            if (scriptSource == null)
            {
                return;
            }

            try
            {
                // The context is built once per form. The lines below read
                // form.ScriptControlContext, so they rely on buildContext having set it.
                if (form.ScriptControlContext == null)
                {
                    ScriptControlContext.buildContext(scriptSource, form);

                }

                XDOM xDoc = form.ScriptControlContext.XDocument;
                Application app = form.ScriptControlContext.Application;

                BravoRo.Service.ManagedCode.DocReturnEvent docEvent = new BravoRo.Service.ManagedCode.DocReturnEvent(xDoc);

                ScriptControl sc = form.ScriptControlContext.ScriptControl;

                foreach (Procedure proc in sc.Procedures)
                {
                    if (proc.Name.Equals("XDocument_OnLoad"))
                    {
                        Object[] args = { docEvent };
                        sc.Run("XDocument_OnLoad", ref args);
                    }
                }

            }
            catch (Exception ef)
            {

                FormUtil.addInnerExceptionMassage(form, "XDocument_OnLoad", ef);
            }

        }
    }
}
