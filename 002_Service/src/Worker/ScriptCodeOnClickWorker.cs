/*
 * Runs the script click handler of a button through the form's script control, passing a
 * DocActionEvent whose source is the node the button belongs to. The script context is built on
 * first use and kept on the form. A missing script file or handler leaves the form untouched. Any
 * exception, including one thrown by the script, is recorded on the form under the procedure name.
 */
using System;
using System.Xml;
using MSScriptControl;

using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// Runs the script handler "buttonId_OnClick" (JScript "buttonId::OnClick") of a clicked button.
    /// </summary>
    class ScriptCodeOnClickWorker
    {
        public static void OnClick(Entity.Form form, string buttonId, string buttonSource)
        {
            Entity.ScriptSource source = form.Manifest.ScriptSource;
            if (source == null)
                return; // no script code file

            string procName = buttonId + "_OnClick";
            try
            {
                if (form.ScriptControlContext == null)
                    ScriptControlContext.buildContext(source, form);
                ScriptControl ctl = form.ScriptControlContext.ScriptControl;

                Procedure procedure = ScriptCodeUtil.findProcedure(ctl.Procedures, procName);
                if (procedure == null)
                    return; // no click handler for the button

                // Logging happens only after a handler is found, so a button without a handler
                // records nothing.
                form.Logger.LogUpdate(null);

                // Without a source node, the root node is used.
                XmlNode xmlSourceNode = null;
                if (buttonSource != null && buttonSource.Length > 0)
                    xmlSourceNode = DOMUtil.findNodeByJetId(form, buttonSource);
                if (xmlSourceNode == null)
                    xmlSourceNode = form.XmlDoc.DocumentElement;
                form.SelectNode = xmlSourceNode;

                Microsoft.Office.Interop.InfoPath.SemiTrust.DOMNode xmlSourceDOMNode =
                    ManagedCode.XMLNode.createXMLNode(form, xmlSourceNode, form.XmlNsResolver);
                ManagedCode.DocActionEvent evt = new ManagedCode.DocActionEvent(
                    form.ScriptControlContext.XDocument, xmlSourceDOMNode);

                // The monitor is stopped in finally so that it ends even when the script throws.
                SDSMonitor sdsMonitor = new SDSMonitor(form);
                try
                {
                    Object[] parms = { evt };
                    ctl.Run(procedure.Name, ref parms);
                }
                finally
                {
                    sdsMonitor.Stop();
                }
            }
            catch (System.Exception e)
            {
                FormUtil.addInnerExceptionMassage(form, procName, e);
            }
        }
    }
}
