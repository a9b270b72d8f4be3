/*
 * Runs the form script's XDocument_OnSwitchView procedure, if the script defines one, when the
 * view changes. The script context is built on first use and reused from the form afterwards. The
 * procedure receives a DocEvent wrapping the context's XDocument. Any failure is recorded on the
 * form through FormUtil instead of being thrown, and forms without a script source return at once.
 */
using System;

using MSScriptControl;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;
using MCode = BravoRo.Service.ManagedCode;

namespace BravoRo.Service.Worker
{
    internal class ScriptCodeOnSwitchViewWorker
    {
        public static void OnSwitchView(Form form)
        {
            ScriptSource scriptSource = (ScriptSource)form.Manifest.ScriptSource;
            if (scriptSource == null)
                return;
            
            try {
                // Initialize ScriptControlContext
                if (form.ScriptControlContext == null)
                    ScriptControlContext.buildContext(scriptSource, form);

                MCode.XDocument mcXDocument = form.ScriptControlContext.XDocument;
                MCode.Application mcApplication = form.ScriptControlContext.Application;
                MCode.DocEvent mcDocEvent = new MCode.DocEvent(mcXDocument);

                ScriptControl scriptControl = form.ScriptControlContext.ScriptControl;
                // Checks the procedure list first so a script without the handler is skipped
                // instead of failing in Run; the loop stops after the first match.
                foreach (Procedure item in scriptControl.Procedures)
                {
                    if (item.Name.Equals("XDocument_" + "OnSwitchView"))
                    {
                        form.Logger.LogUpdate(null);
                        object[] args = { mcDocEvent };
                        scriptControl.Run("XDocument_" + "OnSwitchView", ref args);
                        break;
                    }
                }
            }
            catch (Exception e){
                FormUtil.addInnerExceptionMassage( form, "XDocument_OnSwitchView", e );
            }
        }
    }
}
