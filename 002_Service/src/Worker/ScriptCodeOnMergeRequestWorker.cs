/*
 * Runs the form script's XDocument_OnMergeRequest procedure once per XML string to be merged. It
 * does nothing when the manifest has no script source; otherwise it builds the form's
 * ScriptControlContext on first use, reuses it afterwards, and looks for the procedure among the
 * script control's procedures. Each string becomes an XmlDocument wrapped in an XMLDocument and a
 * MergeEvent before the procedure runs. Any exception stops the remaining calls and is recorded on
 * the form.
 */
using System;
using System.Collections;

using BravoRo.Service.Entity;
using System.Xml;
using BravoRo.Service.Util;
using BravoRo.Service.XPath;
using BravoRo.Service.XPath.Tokens;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.ManagedCode;
using MSScriptControl;

namespace BravoRo.Service.Worker
{
    internal class ScriptCodeOnMergeRequestWorker
    {
        public static void OnMergeRequest(Form form, ArrayList xmlList)
        {
            ScriptSource scriptSource=form.Manifest.ScriptSource;
            if(scriptSource==null)
            {
                return;
            }
            try
            {
                if(form.ScriptControlContext==null)
                {
                    ScriptControlContext.buildContext(scriptSource, form);
                }
                ManagedCode.XDocument xdocument=form.ScriptControlContext.XDocument;
                ManagedCode.Application application=form.ScriptControlContext.Application;
                ScriptControl sc=form.ScriptControlContext.ScriptControl;
                foreach(MSScriptControl.Procedure proc in sc.Procedures)
                {
                    // Exact, case-sensitive name match; when no procedure matches, nothing runs.
                    if(proc.Name.Equals("XDocument_OnMergeRequest"))
                    {
                        int index=0;
                        foreach(string xml in xmlList)
                        {
                            XmlDocument doc=new XmlDocument();
                            doc.LoadXml(xml);
                            NamespaceResolver resolver=new NamespaceResolver(doc);
                            ManagedCode.XMLDocument xmlDoc=new ManagedCode.XMLDocument(form, doc, resolver);
                            ManagedCode.MergeEvent evt=new ManagedCode.MergeEvent(xdocument, xmlDoc);
                            // Count is the list size and Index is zero-based; for example, three
                            // strings give events with (Count, Index) of (3, 0), (3, 1) and (3,
                            // 2).
                            evt.Count=xmlList.Count;
                            evt.Index=index;
                            object[] args=new object[]{evt};
                            sc.Run("XDocument_OnMergeRequest", ref args);
                            index++;
                        }

                    }
                }

            }catch(Exception e)
            {
                FormUtil.addInnerExceptionMassage(form, "XDocument_OnMergeRequest", e);
            }
                
        }
    }
}
