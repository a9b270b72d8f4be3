/*
 * Runs the form script's XDocument_OnVersionUpgrade procedure when the manifest has a script
 * source and the script defines that procedure. The procedure gets an event object built from the
 * script XDocument, the form and the version code. The script context is built on first use, and
 * any exception is recorded on the form instead of being thrown.
 */
using System;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.ManagedCode;
using MSScriptControl;

namespace BravoRo.Service.Worker
{
    internal class ScriptCodeOnVersionUpgradeWorker
    {
        
        public static void OnVersionUpgrade(Form form,VersionCode versionCode)
        {
            ScriptSource ss = form.Manifest.ScriptSource;
            if (ss != null)
            {
                try
                {
                	// The context is built only once. Later calls reuse form.ScriptControlContext,
                	// which is read on the next lines.
                	if (form.ScriptControlContext == null)
                    {
                        ScriptControlContext.buildContext(ss,form);
                    }

                    ManagedCode.XDocument xdoc = form.ScriptControlContext.XDocument;

                    ManagedCode.Application appObject = form.ScriptControlContext.Application;
                    ManagedCode.VersionUpgradeEvent xdocVersionUpgradeEvent = new ManagedCode.VersionUpgradeEvent(xdoc,form,versionCode);
                    //Run ScriptEngine Code
                    ScriptControl sc = form.ScriptControlContext.ScriptControl;
                    object[] Parameters;
                    // Procedure names are matched exactly and case-sensitively. Run takes its
                    // arguments by ref as an object array.
                    foreach (Procedure p in sc.Procedures)
                    {
                    	if (p.Name.Equals("XDocument_OnVersionUpgrade"))
                        {
                            Parameters = new object[] { xdocVersionUpgradeEvent };
                            sc.Run("XDocument_OnVersionUpgrade", ref Parameters);
                            break;
                        }
                    }
                }
                catch (Exception exception)
                {
                    FormUtil.addInnerExceptionMassage(form, "XDocument_OnVersionUpgrade", exception);
                }
            }
        }
    }
}
