/*
 * Runs script OnValidate handlers through the form's script control. The first OnValidate walks
 * every handler object in the manifest and finds the script procedure named after it. It then
 * selects the nodes that object's Match expression covers and calls the second OnValidate once per
 * node. That call builds a data-DOM event, runs the procedure, and hands the event to reportError.
 * reportError turns any error the script set into a field error and, for modal errors, a message.
 * form.DisableAction is set per node around each call and is read by reportError and by the error
 * handling.
 */
using System;
using System.Xml;
using MSScriptControl;

using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    class ScriptCodeOnValidateWorker
    {
        public static void OnValidate(Entity.Form form, string operation)
        {
            Entity.ScriptSource source = form.Manifest.ScriptSource;
            if (source == null)
                return; // no script code file

            XmlElement root = form.XmlDoc.DocumentElement;

            // The script context is built once per form and reused on later calls.
            if (form.ScriptControlContext == null)
                ScriptControlContext.buildContext(source, form);
            ScriptControl ctl = form.ScriptControlContext.ScriptControl;

			// Loop handler object and call corresponding method
            foreach (Entity.HandlerObject jscommand in form.Manifest.HandlerObjectList)
            {
                // The procedure name is the handler object's Object value plus "_OnValidate", so
                // "f1" gives "f1_OnValidate". Objects with no such procedure are skipped.
                MSScriptControl.Procedure procedure = ScriptCodeUtil.findProcedure(ctl.Procedures, jscommand.Object + "_OnValidate");
                if (procedure == null)
                    continue; // no handler method

                // select match node
                XmlNodeList xmlChangedNodeList = DOMUtil.selectNodes(root, jscommand.Match, (int)DOMUtil.XPathResultType.XPFT_ANY, form.XmlNsResolver);
                foreach (System.Xml.XmlNode xmlChangedNode in xmlChangedNodeList)
                {
                    // When the form is being built from a template or from XML, every matched node
                    // runs with actions enabled. Otherwise only the node equal to
                    // form.ValueChangeNode does, and the rest run with DisableAction set.
                    if (form.Command.Equals(JetConstant.CMD_BUILD_BY_TEMPLATE) || form.Command.Equals(JetConstant.CMD_BUILD_BY_XML))
                    {
                        form.DisableAction = false;
                    }
                    else
                    {
                        // only run when on value changed node
                        if (form.ValueChangeNode != null && form.ValueChangeNode.Equals(xmlChangedNode)) 
                            form.DisableAction = false;
                        else
                            form.DisableAction = true;
                    }

                    // The procedure runs for every matched node either way. DisableAction only
                    // controls whether a thrown error is recorded here and whether reportError
                    // adds a modal message.
                    try
                    {
                        OnValidate(form, jscommand.Match, operation, xmlChangedNode, procedure.Name);
                    }
                    catch (System.Exception e)
                    {
                        if (!form.DisableAction)
                            FormUtil.addInnerExceptionMassage(form, procedure.Name, e);
                    }
                    // DisableAction is reset after each node so it is not left true for later
                    // code.
                    form.DisableAction = false;
                }
            }
        }


        // Fire dataDOM OnValidate event
        public static void OnValidate(Entity.Form form, string path, string operation, System.Xml.XmlNode xmlChangedNode, string procName)
        {
            Microsoft.Office.Interop.InfoPath.SemiTrust.DOMNode xmlSourceNode = null;
            // The event source is chosen in this order: the new structure node if there is one;
            // else, for the value-changed node, a text node derived as in the after-change path;
            // else the document element.
            if (form.NewStructureNode != null)
            {
                xmlSourceNode = ManagedCode.XMLNode.createXMLNode(form, form.NewStructureNode, form.XmlNsResolver);
            }
            else if (form.ValueChangeNode != null && form.ValueChangeNode.Equals(xmlChangedNode))
            {
                System.Xml.XmlNode node = null;

                if (xmlChangedNode is System.Xml.XmlElement)
                {
                    System.Xml.XmlText text = (System.Xml.XmlText)xmlChangedNode.SelectSingleNode("text()");
                    if (text != null)
                        node = text;
                    else
                        node = xmlChangedNode;
                }
                if (xmlChangedNode is System.Xml.XmlAttribute)
                {
                    System.Xml.XmlText text = form.XmlDoc.CreateTextNode(((System.Xml.XmlAttribute)xmlChangedNode).Value);
                    node = text;
                }
                if (node == null)
                    node = xmlChangedNode;

                xmlSourceNode = ManagedCode.XMLNode.createXMLNode(form, node, form.XmlNsResolver);
            }
            else
            {
                xmlSourceNode = ManagedCode.XMLNode.createXMLNode(form, form.XmlDoc.DocumentElement, form.XmlNsResolver);
            }


            Microsoft.Office.Interop.InfoPath.SemiTrust.DOMNode xmlChangedDOMNode = ManagedCode.XMLNode.createXMLNode(form, xmlChangedNode, form.XmlNsResolver);

            ManagedCode.XDocument xDocument = form.ScriptControlContext.XDocument;
            object apiApplication = form.ScriptControlContext.Application;

            // No OldValue is set on this event. NewValue and Site both come from the matched node.
            ManagedCode.DataDOMEvent evt = new ManagedCode.DataDOMEvent(xDocument, form);
            evt.NewValue = DOMUtil.getNodeValue(xmlChangedNode);
            evt.Source = xmlSourceNode;
            evt.Site = xmlChangedDOMNode;
            evt.Operation = operation;
            evt.MatchExpression = path;

			ScriptControl ctl = form.ScriptControlContext.ScriptControl;
			// dataDOM_onValidate handler function
            Object[] parms = {evt};
			// Run receives the argument array by reference. The event object in it is the one
			// reportError checks after the call.
			ctl.Run(procName, ref parms);

            reportError(form, evt);
        }

        // the error an OnValidate handler reported: a field error, and a message if it is modal
        internal static void reportError(Entity.Form form, ManagedCode.DataDOMEvent evt)
        {
            // Nothing is reported when the script left Error null.
            if (evt.Error != null)
            {
                // The error's node is cast to IDOMNode to reach the underlying XmlNode and its
                // JetId.
                ManagedCode.IDOMNode iErrNode = (ManagedCode.IDOMNode)evt.Error.Node;

                FieldError err = new FieldError(FieldError.ProgramError,
                    iErrNode.XmlNode, DOMUtil.getNodeJetId(iErrNode.XmlNode),
                    evt.Error.ShortErrorMessage + "\n\n" + evt.Error.DetailedErrorMessage);

                err.ProgramErrorObject = evt.Error;

                // The field error is added whether or not DisableAction is set.
                form.FieldErrorList.Add(err);

                // A modal message uses the same short-plus-detailed text, joined by a blank line,
                // and is added only while DisableAction is false.
                if (evt.Error.ErrorType != null && evt.Error.ErrorType.Equals(ManagedCode.Error.modal))
                {
                    if (!form.DisableAction)
                        form.ModalMessageList.Add(evt.Error.ShortErrorMessage + "\n\n" + evt.Error.DetailedErrorMessage);
                }
            }
        }
    }
}
