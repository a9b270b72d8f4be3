/*
 * Runs the form script's XDocument_OnAfterImport handler when the script defines one. Nothing
 * happens without a script source. The script control context is built on first use, and a
 * DocEvent wrapping the context's XDocument is passed as the only argument. Exceptions are not
 * rethrown but recorded on the form through FormUtil.
 */
using System;
using MSScriptControl;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.ManagedCode;

namespace BravoRo.Service.Worker {
    /// <summary>
    /// Summary description for ScriptCodeOnAfterImportWorker.
    /// </summary>
    internal class ScriptCodeOnAfterImportWorker {
        public static void OnAfterImport(Form form) {
            ScriptSource scriptSource = form.Manifest.ScriptSource;
            if (scriptSource == null) {
                return;
            }
            try {
                // buildContext has to leave form.ScriptControlContext set, since the next lines
                // read it.
                if (form.ScriptControlContext == null) {
                    ScriptControlContext.buildContext(scriptSource, form);
                }
                XDocument xtDocument = form.ScriptControlContext.XDocument;
                Application application = form.ScriptControlContext.Application;
                DocEvent docEventObject = new DocEvent(xtDocument);
                MSScriptControl.ScriptControl scriptControl = form.ScriptControlContext.ScriptControl;
                // Procedures are matched by exact, case-sensitive name, and the handler runs once
                // for each matching procedure.
                foreach (Procedure procedure in scriptControl.Procedures) {
                    if (((IScriptProcedure)procedure).Name.Equals("XDocument_OnAfterImport")) {
                        object[] parms = { docEventObject };
                        scriptControl.Run("XDocument_OnAfterImport", ref parms);
                    }
                }
            } catch (System.Exception e) {
                FormUtil.addInnerExceptionMassage(form, "XDocument_OnAfterImport", e);
            }
        }
    }
}
