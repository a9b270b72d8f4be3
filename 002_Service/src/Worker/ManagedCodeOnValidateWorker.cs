/*
 * Runs form-code validation handlers against the form XML, once for each node that a handler's
 * match path selects. With no model type, OnValidate calls the proxy's static validating methods
 * with a proxy object. Otherwise it creates the model and wraps each OnValidate method in the
 * model's _Startup and _Shutdown. Before each call, setDisableAction decides from the command and
 * ValueChangeNode whether actions run, and findSourceNode picks the event source. DisableAction is
 * reset to false after every call. An exception is recorded on the form only when actions were
 * enabled for that node.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Xml;

using BravoRo.Service.Util;
using BravoRo.Service.ManagedCode;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// DOMEvent OnValidate of managed code: the [InfoPathEventHandler(EventType=OnValidate)] methods
    /// (or the "Validating" methods of a VBA proxy), run for every node their match path selects.
    /// </summary>
    internal class ManagedCodeOnValidateWorker
    {
        public static void OnValidate(Entity.Form form, string operation)
        {
            if (form.Manifest.ManagedAssembly == null)
                return; // no .net code

            // A missing model type marks the proxy assembly, whose handler methods are looked up
            // on MainType instead.
            if (form.Manifest.ManagedAssembly.ModelType == null)
            {
                // execute VBA project.
                foreach (ProxyCodeMethod proxyMethod in ProxyCodeUtil.findValidatingMethods(form.Manifest.ManagedAssembly.MainType))
                {
                    foreach (XmlNode xmlChangedNode in selectMatchNodes(form, proxyMethod.MatchPath))
                    {
                        OnProxyValidating(form, proxyMethod.Method, xmlChangedNode);
                    }
                }
                return;
            }

            // execute VSTO project.
            ManagedCodeUtil.createModel(form);
            // The model is created before the handlers are looked up, since findOnValidateMethods
            // reads form.ManagedCodeModel.
            foreach (ManagedCodeMethod managedMethod in ManagedCodeUtil.findOnValidateMethods(form.ManagedCodeModel))
            {
                string matchPath = managedMethod.EventAttr.MatchPath;
                foreach (XmlNode xmlChangedNode in selectMatchNodes(form, matchPath))
                {
                    OnManagedValidate(form, managedMethod.Method, matchPath, operation, xmlChangedNode);
                }
            }
        }

        private static ArrayList selectMatchNodes(Entity.Form form, string matchPath)
        {
            // A handler with a null or empty match path selects nothing, so it is never run.
            if (matchPath == null || matchPath.Length <= 0)
                return new ArrayList();
            XmlNodeList nodeList = DOMUtil.selectNodes(form.XmlDoc.DocumentElement, matchPath,
                (int)DOMUtil.XPathResultType.XPFT_ANY, form.XmlNsResolver);
            return DOMUtil.toArrayList(nodeList);
        }

        /// <summary>
        /// Actions (alerts) only run for the changed node, or for every node when the form is opened.
        /// </summary>
        private static void setDisableAction(Entity.Form form, XmlNode xmlChangedNode)
        {
            // When the form is built from a template or from XML, actions stay enabled for every
            // node. Otherwise only the node equal to ValueChangeNode gets them. For example, a
            // handler matching three rows runs with actions for the one edited row and without
            // them for the other two.
            if (form.Command.Equals(JetConstant.CMD_BUILD_BY_TEMPLATE) || form.Command.Equals(JetConstant.CMD_BUILD_BY_XML))
                form.DisableAction = false;
            else
                form.DisableAction = !(form.ValueChangeNode != null && form.ValueChangeNode.Equals(xmlChangedNode));
        }

        /// <summary>
        /// The source of the event: the inserted node, the text of the changed node, or the root.
        /// </summary>
        private static XmlNode findSourceNode(Entity.Form form, XmlNode xmlChangedNode)
        {
            // A node inserted by a structure change is the source for every matched node, ahead of
            // any value change.
            if (form.NewStructureNode != null)
                return form.NewStructureNode;

            if (form.ValueChangeNode != null && form.ValueChangeNode.Equals(xmlChangedNode))
            {
                if (xmlChangedNode is XmlElement)
                {
                    // For an element, its first text child is the source. An element without text
                    // falls through and is returned itself.
                    XmlText text = (XmlText)xmlChangedNode.SelectSingleNode("text()");
                    if (text != null)
                        return text;
                }
                if (xmlChangedNode is XmlAttribute)
                    return form.XmlDoc.CreateTextNode(((XmlAttribute)xmlChangedNode).Value);
                return xmlChangedNode;
            }
            // Every matched node other than the changed one reports the document root as its
            // source.
            return form.XmlDoc.DocumentElement;
        }

        private static void OnManagedValidate(Entity.Form form, MethodInfo methodInfo, string matchPath, string operation, XmlNode xmlChangedNode)
        {
            object model = form.ManagedCodeModel;
            setDisableAction(form, xmlChangedNode);

            ManagedCode.XDocument document = new ManagedCode.XDocument(form);
            ManagedCode.Application application = new ManagedCode.Application(form);
            ManagedCode.DataDOMEvent evt = new ManagedCode.DataDOMEvent(document, form);
            evt.NewValue = DOMUtil.getNodeValue(xmlChangedNode);
            evt.Source = ManagedCode.XMLNode.createXMLNode(form, findSourceNode(form, xmlChangedNode), form.XmlNsResolver);
            evt.Site = ManagedCode.XMLNode.createXMLNode(form, xmlChangedNode, form.XmlNsResolver);
            evt.Operation = operation;
            evt.MatchExpression = matchPath;

            try
            {
                // startUp code
                {
                    MethodInfo StartUp = ManagedCodeUtil.findMethod(model, "_Startup");
                    // Startup, handler and shutdown run as a full cycle on the same model object
                    // for each matched node, so _Startup runs once per node.
                    StartUp.Invoke(model, new object[] { application, document });
                }

                // validate
                methodInfo.Invoke(model, new object[] { evt });

                // shutDown
                {
                    MethodInfo shutDown = ManagedCodeUtil.findMethod(model, "_Shutdown");
                    shutDown.Invoke(model, new object[] { });
                }

                // Errors the handler left on the event are reported only when all three
                // invocations completed without throwing.
                ScriptCodeOnValidateWorker.reportError(form, evt);
            }
            catch (System.Exception e)
            {
                // Failures on nodes that are not the changed one are dropped, so only the edited
                // node, or any node while the form is built, shows handler errors.
                if (!form.DisableAction)
                    FormUtil.addInnerExceptionMassage(form, methodInfo.Name, e);
            }
            // Resetting keeps one node's setting from carrying over to code that later reads
            // form.DisableAction.
            form.DisableAction = false;
        }

        /// <summary>
        /// Execute VBA code; it reports errors through the proxy (_OnReportError).
        /// </summary>
        private static void OnProxyValidating(Entity.Form form, MethodInfo methodInfo, XmlNode xmlChangedNode)
        {
            setDisableAction(form, xmlChangedNode);
            try
            {
                Hashtable halfProxyTable = new Hashtable();
                halfProxyTable[XmlFormHostItemContainer.XmlValidatingEventSite] = xmlChangedNode;
                halfProxyTable[XmlFormHostItemContainer.XmlEventSite] = xmlChangedNode;
                halfProxyTable[XmlFormHostItemContainer.XmlEventSender] = findSourceNode(form, xmlChangedNode);
                halfProxyTable[XmlFormHostItemContainer.XmlEventNewValue] = DOMUtil.getNodeValue(xmlChangedNode);

                object proxy = ProxyCodeUtil.CreateProxyObject(form, halfProxyTable);

                // Proxy methods are static and take either the proxy alone or the proxy plus a
                // second argument, which is passed as null.
                if (methodInfo.GetParameters().Length == 1)
                    methodInfo.Invoke(null, new object[] { proxy });
                else
                    methodInfo.Invoke(null, new object[] { proxy, null });
            }
            catch (System.Exception e)
            {
                if (!form.DisableAction)
                    FormUtil.addInnerExceptionMassage(form, methodInfo.Name, e);
            }
            form.DisableAction = false;
        }
    }
}
