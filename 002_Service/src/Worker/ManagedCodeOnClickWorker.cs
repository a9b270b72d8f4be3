/*
 * Runs the form code bound to a button click. OnClick resolves the clicked control's source node
 * by its JetId. When the form has a managed assembly, it takes the model path (OnManagedClicked)
 * if the assembly has a ModelType and the proxy path (OnProxyClicked) otherwise. Both paths look
 * up the handler by button id, call form.Logger.LogUpdate(null), and set form.SelectNode to the
 * source node, or to the document element when none is found. Each then invokes the handler with
 * an event built around that node, and handler failures are recorded on the form through
 * FormUtil.addInnerExceptionMassage rather than thrown.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Xml;

using Microsoft.Office.Interop.InfoPath.SemiTrust;

using BravoRo.Service.Util;
using BravoRo.Service.ManagedCode;

namespace BravoRo.Service.Worker
{
    internal class ManagedCodeOnClickWorker
    {
        public static void OnClick(Entity.Form form, string buttonId, string buttonSource)
        {
            if (form.Manifest.ManagedAssembly == null)
                return; // no .net code

            // The node is looked up once and shared by both paths; each path treats a null result
            // as the document element.
            XmlNode xmlSourceNode = DOMUtil.findNodeByJetId(form, buttonSource);

            if (form.Manifest.ManagedAssembly.ModelType == null)
            {
                // execute VBA project. 
                OnProxyClicked(form, buttonId, xmlSourceNode);
                // This return keeps the proxy path from falling through to the model path.
                return;
            }

            // execute VSTO project. 
            OnManagedClicked(form, buttonId, xmlSourceNode);
        }

        /// <summary>
        /// VSTO Project.
        /// </summary>
        private static void OnManagedClicked(Entity.Form form, string buttonId, XmlNode xmlSourceNode)
        {
            // build object if not exist
            ManagedCodeUtil.createModel(form);
            object model = form.ManagedCodeModel;
            
            // find the click handler of the button.
            MethodInfo methodInfo = ManagedCodeUtil.findMethod(model, InfoPathEventType.OnClick, buttonId);
            // A button with no handler does nothing: the method returns before LogUpdate,
            // SelectNode or the monitor is touched.
            if (methodInfo == null)
                return; // no method Click event for button            

            // Do not call EnableLogging(), SAVE_NOTE, SAVE_LAST_MODIFY. because in InfoPath Form
            // the button click event will be ignored;
            form.Logger.LogUpdate(null);

            // Build xmlSourceNode object into native XMLDOMNode.
            // Without a source node, the root node is used.
            Microsoft.Office.Interop.InfoPath.SemiTrust.DOMNode xmlSourceDOMNode = null;
            // The wrapped event node and form.SelectNode always refer to the same XML node.
            if (xmlSourceNode != null)
            {
                xmlSourceDOMNode = ManagedCode.XMLNode.createXMLNode(form, xmlSourceNode, form.XmlNsResolver);
                form.SelectNode = xmlSourceNode;
            }
            else
            {
                xmlSourceDOMNode = ManagedCode.XMLNode.createXMLNode(form, form.XmlDoc.DocumentElement, form.XmlNsResolver);
                form.SelectNode = form.XmlDoc.DocumentElement;
            }
            Service.ManagedCode.XDocument doc = new ManagedCode.XDocument(form);
            Service.ManagedCode.Application app = new ManagedCode.Application(form);
            Service.ManagedCode.DocActionEvent evt = new ManagedCode.DocActionEvent(doc, xmlSourceDOMNode);            
            // Only the SDS monitor is used for clicks. It is created just before the try so that
            // the finally block stops it.
            SDSMonitor sdsMonitor = new SDSMonitor(form);
            try
            {
                // startUp code
                {
                    // _Startup, the handler and _Shutdown run in that order on every click. A
                    // throw skips the remaining steps.
                    MethodInfo StartUp = ManagedCodeUtil.findMethod(model, "_Startup");
                    StartUp.Invoke(model, new object[] { app, doc });
                }

                // call the click handler here
                methodInfo.Invoke(model, new object[] { evt });

                // shutDown
                {
                    MethodInfo shutDown = ManagedCodeUtil.findMethod(model, "_Shutdown");
                    shutDown.Invoke(model, new object[] { });
                }
            }
            catch (System.Exception e)
            {
                // methodInfo is non-null here, because the method already returned when the lookup
                // found nothing.
                FormUtil.addInnerExceptionMassage(form, methodInfo.Name, e);
            }
            finally
            {
                sdsMonitor.Stop();
            }
        }

        /// <summary>
        /// Execute VBA code.
        /// </summary>
        private static void OnProxyClicked(Entity.Form form, string buttonId, XmlNode xmlSourceNode)
        {            
            MethodInfo methodInfo = null;
            // On this path the handler lookup and proxy creation sit inside the try, so failures
            // there are also recorded on the form. "Clicked" is used as the name when the lookup
            // itself failed.
            try
            {
                methodInfo = ProxyCodeUtil.findMethod(form.Manifest.ManagedAssembly.MainType, "Clicked", buttonId);
                if (methodInfo == null)
                    return;

                // Do not call EnableLogging(), SAVE_NOTE, SAVE_LAST_MODIFY. because in InfoPath Form
                // the button click event will be ignored;
                form.Logger.LogUpdate(null);

                // The fallback is applied before the table is built, so the proxy gets the same
                // node that form.SelectNode holds.
                if (xmlSourceNode == null)
                    xmlSourceNode = form.XmlDoc.DocumentElement;
                form.SelectNode = xmlSourceNode;

                Hashtable halfProxyTable = new Hashtable();
                // The proxy receives the button id and the source node through this table.
                halfProxyTable[XmlFormHostItemContainer.ClickedEventControlId] = buttonId;
                halfProxyTable[XmlFormHostItemContainer.ClickedEventSource] = xmlSourceNode;
                
                object proxy = ProxyCodeUtil.CreateProxyObject(form, halfProxyTable);
                
                // This follows the same calling rule as change handlers: a static invoke with the
                // proxy, plus a null second argument unless the handler takes exactly one
                // parameter.
                if (methodInfo.GetParameters().Length == 1)
                    methodInfo.Invoke(null, new object[] { proxy });
                else
                    methodInfo.Invoke(null, new object[] { proxy, null });
            }
            catch (System.Exception e)
            {
                if (methodInfo == null)
                    FormUtil.addInnerExceptionMassage(form, "Clicked", e);
                else
                    FormUtil.addInnerExceptionMassage(form, methodInfo.Name, e);
            }
        }
    }
}
