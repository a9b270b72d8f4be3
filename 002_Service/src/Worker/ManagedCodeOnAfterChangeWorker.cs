/*
 * Routes a data-change notification on the form's XML to the form's managed-code change handlers.
 * OnAfterChange is the entry point: a value change fires one handler call for the changed node,
 * while an insert or delete fires one call per descendant element and attribute before the call
 * for the node itself. Each call passes through OnNodeAfterChange, which filters by
 * FormUtil.checkAfterChangeTable and then takes the model path (OnManagedChanged) when the
 * assembly has a ModelType, or the proxy path (OnProxyChanged) when it does not. Both paths look
 * up a handler by match path, build event data from the site node, source node and old value, call
 * form.Logger.LogUpdate(null) and stop their change monitors afterwards.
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
    /// <summary>
    /// DOMEvent OnAfterChange
    /// </summary>
    class ManagedCodeOnAfterChangeWorker
    {
        /// <summary>
        /// There are 3 kinds of operation for onAfterChange event.
        /// insert, delete, and valueChange
        /// For insert/delete the event is fired for the node and for every node below it.
        /// </summary>
        public static void OnAfterChange(Entity.Form form, string path, XmlNode xmlChangedNode, string operation, bool isValueNode)
        {
            // Do not execute if it is native InfoPath project. 
            if (form.Manifest.ManagedAssembly == null)
                return;

            // A value change leads to exactly one handler call, and form.SelectNode is set to the
            // changed node before that call on either path.
            if (isValueNode)
            {
                // Execute for changed value 
                form.SelectNode = xmlChangedNode;

                // Execute for managed model
                if (form.Manifest.ManagedAssembly.ModelType != null)
                {
                    // On the model path the event source is a text node, while the site stays the
                    // changed node.
                    XmlNode textNode = null;

                    if (xmlChangedNode is XmlElement)
                    {
                        // An element with text uses its first text() child. An element with no
                        // text child, such as an empty field, falls back to the element itself.
                        XmlNode text = xmlChangedNode.SelectSingleNode("text()");
                        if (text != null)
                            textNode = text;
                        else
                            textNode = xmlChangedNode;
                    }
                    if (xmlChangedNode is XmlAttribute)
                    {
                        // An attribute has no text child, so a new text node holding the
                        // attribute's value is created from form.XmlDoc and is not attached to the
                        // document. For example, an attribute with value "5" gives a detached text
                        // node "5".
                        XmlText text = form.XmlDoc.CreateTextNode(((XmlAttribute)xmlChangedNode).Value);
                        textNode = text;
                    }
                    // Any other node type, such as a text node passed in directly, is its own
                    // source.
                    if (textNode == null)
                        textNode = xmlChangedNode;

                    // The old value is read from form state through FormUtil. The new value is
                    // read from the site node later, when the event is built.
                    string oldValue = FormUtil.getChangedFieldOldValue(form);

                    OnNodeAfterChange(form, path, xmlChangedNode, textNode, operation, oldValue);
                }
                else
                {
                    string oldValue = FormUtil.getChangedFieldOldValue(form);
                    // The proxy path passes the changed node as both site and source.
                    OnNodeAfterChange(form, path, xmlChangedNode, xmlChangedNode, operation, oldValue);
                }
            }
            else
            {
                // Execute for children first, then for the node itself
                if (xmlChangedNode is XmlElement)
                {
                    // Children are walked before the node itself. The changed element is both the
                    // fixed site argument and the starting parent, so every descendant call
                    // reports it as the source.
                    XmlElement ele = (XmlElement)xmlChangedNode;
                    onChildrenAfterChange(form, ele, path, ele, operation);
                }
                // The node's own call comes last and gets an empty old value, as every descendant
                // call does.
                OnNodeAfterChange(form, path, xmlChangedNode, xmlChangedNode, operation, "");
            }
        }

        /// <summary>
        /// XML DOM does not call children node.
        /// </summary>
        private static void onChildrenAfterChange(Entity.Form form, XmlElement siteElement, string parentPath, XmlElement parentElement, string operation)
        {
            // find normal leaf node
            foreach (XmlNode childNode in parentElement.ChildNodes)
            {
                // Only element children recurse; text, comment and other nodes are skipped. Each
                // child fires before its own descendants, and a parent's attributes fire after all
                // of its child elements. Example: a changed element /r/g has child f with
                // attribute a, and g itself has attribute x. The order is /r/g/f, /r/g/f/@a,
                // /r/g/@x, and then /r/g from OnAfterChange.
                if (childNode is XmlElement)
                {
                    XmlElement childEle = (XmlElement)childNode;

                    // The path is extended with the child's qualified Name, prefix included; /my:r
                    // plus my:f gives /my:r/my:f.
                    string path = parentPath + "/" + childEle.Name;                    
                    OnNodeAfterChange(form, path, childEle, siteElement, operation, "");

                    // siteElement is passed unchanged through every level, so the source stays the
                    // originally changed element.
                    onChildrenAfterChange(form, siteElement, path, childEle, operation);
                }
            }

            // find leaf node refer to attribute
             foreach (XmlAttribute attr in parentElement.Attributes)
            {
                // Attribute paths use an /@ step; /my:r/my:f plus attribute a gives /my:r/my:f/@a.
                // Attributes have no children, so there is no recursion here.
                string path = parentPath + "/@" + attr.Name;                    
                OnNodeAfterChange(form, path, attr, siteElement, operation, "");
            }
        }

        /// <summary>
        /// Invoke after really changed DOM node
        /// </summary>
        private static void OnNodeAfterChange(Entity.Form form, string path, XmlNode xmlSiteNode, XmlNode xmlSourceNode, string operation, string oldValue)
        {
            // check change node context
            if (!FormUtil.checkAfterChangeTable(form, xmlSiteNode))
                return;

            // Every handler call is filtered by checkAfterChangeTable first, whether it comes from
            // a value change or from the descendant walk. The model/proxy choice uses the same
            // ModelType test as OnAfterChange.
            if (form.Manifest.ManagedAssembly.ModelType != null)
            {
                OnManagedChanged(form, path, xmlSiteNode, xmlSourceNode, operation, oldValue);
            }
            else
            {
                OnProxyChanged(form, path, xmlSiteNode, xmlSourceNode, operation, oldValue);
            }
        }

        private static void OnManagedChanged(Entity.Form form, string path, XmlNode xmlSiteNode, XmlNode xmlSourceNode, string operation, string oldValue)
        {
            MethodInfo methodInfo = null;

            // createModel is called before form.ManagedCodeModel is read. The handler lookup then
            // uses that model, keyed by event type and match path.
            ManagedCodeUtil.createModel(form);
            object model = form.ManagedCodeModel;

            methodInfo = ManagedCodeUtil.findMethod(model, InfoPathEventType.OnAfterChange, path);
            // If no handler exists for this path, the method returns before any event object or
            // monitor is created, so nothing needs stopping.
            if (methodInfo == null)
                return;

            ManagedCode.XDocument document = new ManagedCode.XDocument(form);
            ManagedCode.Application application = new ManagedCode.Application(form);
            ManagedCode.DataDOMEvent evt = new ManagedCode.DataDOMEvent(document, form);
            evt.OldValue = oldValue;
            // NewValue always comes from the site node, while the source may be the detached text
            // node built in OnAfterChange.
            evt.NewValue = DOMUtil.getNodeValue(xmlSiteNode);
            evt.Site = ManagedCode.XMLNode.createXMLNode(form, xmlSiteNode, form.XmlNsResolver);
            evt.Source = ManagedCode.XMLNode.createXMLNode(form, xmlSourceNode, form.XmlNsResolver);
            evt.Operation = operation;
            evt.MatchExpression = path;

            // Both monitors are created before the try, so the finally block can stop them
            // whatever happens inside it.
            MDSMonitor mdsMonitor = new MDSMonitor(form);
            SDSMonitor sdsMonitor = new SDSMonitor(form);
            try
            {                
                // Do not call EnableLogging(), SAVE_NOTE, SAVE_LAST_MODIFY. because in InfoPath Form
                // the changed event will be ignored;
                form.Logger.LogUpdate(null);

                // startUp code
                {
                    // _Startup runs before the handler and _Shutdown after it, on every change
                    // call. If _Startup or the handler throws, the later steps are skipped and
                    // control goes to the catch.
                    MethodInfo StartUp = ManagedCodeUtil.findMethod(model, "_Startup");
                    StartUp.Invoke(model, new object[] { application, document });
                }

                // changed
                methodInfo.Invoke(model, new object[] { evt });

                // shutDown             
                {
                    MethodInfo ShutDown = ManagedCodeUtil.findMethod(model, "_Shutdown");
                    ShutDown.Invoke(model, new object[] { });
                }
            }
            catch (System.Exception e)
            {
                // A failure in any of the three steps is recorded on the form under the handler's
                // method name and does not reach the caller.
                if (methodInfo == null)
                    FormUtil.addInnerExceptionMassage(form, "OnAfterChange", e);
                else
                    FormUtil.addInnerExceptionMassage(form, methodInfo.Name, e);
            }
            finally
            {
                // The nested try/finally makes sdsMonitor.Stop run even if mdsMonitor.Stop throws.
                try
                {
                    mdsMonitor.Stop();
                }
                finally
                {
                    sdsMonitor.Stop();
                }
            }
        }

        private static void OnProxyChanged(Entity.Form form, string path, XmlNode xmlSiteNode, XmlNode xmlSourceNode, string operation, string oldValue)
        {            
            MethodInfo methodInfo = null;

            // Proxy handlers are found on the assembly's MainType, using the event name "Changed"
            // and the match path.
            methodInfo = ProxyCodeUtil.findMethod(form.Manifest.ManagedAssembly.MainType, "Changed", path);
            if (methodInfo == null)
                return;
            
            // The proxy gets its event data from this table, keyed by XmlFormHostItemContainer
            // names: site, sender (the source node), old value and new value.
            Hashtable halfProxyTable = new Hashtable();
            halfProxyTable[XmlFormHostItemContainer.XmlEventSite] = xmlSiteNode;
            halfProxyTable[XmlFormHostItemContainer.XmlEventSender] = xmlSourceNode;
            halfProxyTable[XmlFormHostItemContainer.XmlEventOldValue] = oldValue;
            halfProxyTable[XmlFormHostItemContainer.XmlEventNewValue] = DOMUtil.getNodeValue(xmlSiteNode);
            
            object proxy = ProxyCodeUtil.CreateProxyObject(form, halfProxyTable);
            
            // Only the MDS monitor is used on this path.
            MDSMonitor mdsMonitor = new MDSMonitor(form);

            try
            {                
                // Do not call EnableLogging(), SAVE_NOTE, SAVE_LAST_MODIFY. because in InfoPath Form
                // the changed event will be ignored;
                form.Logger.LogUpdate(null);

                // The handler is invoked as a static method. A one-parameter handler gets the
                // proxy alone; any other handler gets the proxy plus a null second argument.
                if (methodInfo.GetParameters().Length == 1)
                    methodInfo.Invoke(null, new object[] { proxy });
                else
                    methodInfo.Invoke(null, new object[] { proxy, null });
            }
            catch (System.Exception e)
            {
                // Failures on this path are written to FileLog as well as recorded on the form,
                // which the model path does not do.
                FileLog.log(e);

                if (methodInfo == null)
                    FormUtil.addInnerExceptionMassage(form, "Changed", e);
                else
                    FormUtil.addInnerExceptionMassage(form, methodInfo.Name, e);
            }
            finally
            {
                mdsMonitor.Stop();
            }
        }
    }
}
