/*
 * Builds an Entity.RuleSet from the manifest element whose name attribute matches the requested
 * name. Each child rule element becomes an Entity.Rule with caption, condition, enabled flag and
 * an ordered list of actions. Each action element is mapped by its prefixed element name to a
 * typed RuleAction. Missing required attributes throw ObtaLioException with a code. Action
 * elements of an unknown kind, and submit actions whose adapter cannot be found, are dropped from
 * the list.
 */
using System;
using System.Collections;
using System.Xml;

namespace BravoRo.Service.Worker
{
    class XSNManifestRuleSetParseWorker
    {
        public static Entity.RuleSet parseRuleSetByName(Entity.Manifest manifest, String ruleSetName)
        {
            XmlElement root = manifest.Doc.DocumentElement;
            String xsfPrefix = manifest.XsfPrefix;
            // The name is placed between single quotes in the XPath predicate, and the element
            // name carries the manifest's xsf prefix so the namespace resolver can match it.
            String xpath = "//" + Util.NamespaceUtil.toFullName(xsfPrefix, "ruleSet") + "[@name='" + ruleSetName + "']";
            XmlElement ruleSetElement = (XmlElement)Util.DOMUtil.selectANode(root, xpath, manifest.NsResolver);
            // A set name that is not in the manifest gives null rather than an exception.
            if (ruleSetElement == null) return null;

            Entity.RuleSet ruleSet = new Entity.RuleSet();

            String name = ruleSetElement.GetAttribute("name");
            if (name.Length <= 0) throw new ObtaLioException("No ruleSet - name attribute.", "XMRSPW01");
            ruleSet.RuleSetName = name;
            parseRules(manifest, ruleSetElement, ruleSet);
            return ruleSet;
        }


        /// <summary>
        /// The rule path has no leading slash, so it is evaluated from ruleSetElement and matches
        /// its rule children. Rules keep document order.
        /// </summary>
        private static void parseRules(Entity.Manifest manifest, XmlElement ruleSetElement, Entity.RuleSet ruleSet)
        {
            String xsfPrefix = manifest.XsfPrefix;
            ArrayList ruleList = new ArrayList();
            XmlNodeList ruleNodeList = Util.DOMUtil.selectNodes(ruleSetElement, Util.NamespaceUtil.toFullName(xsfPrefix, "rule"), 0, manifest.NsResolver);
            foreach (XmlNode ruleNode in ruleNodeList)
            {
                XmlElement ruleElement = (XmlElement)ruleNode;
                Entity.Rule rule = new Entity.Rule();
                String caption = ruleElement.GetAttribute("caption");
                if (caption.Length <= 0) throw new ObtaLioException("No rule - caption attribute.", "XMRSPW02");
                rule.Caption = caption;

                String condition =ruleElement.GetAttribute("condition");
                // A rule without a condition gets the XPath expression true(), so it always
                // applies.
                if (condition.Length <= 0) condition = "true()";
                rule.Condition = condition;

                String enabled = ruleElement.GetAttribute("isEnabled");
                // Only the exact value "no" disables a rule; any other value, or none, leaves
                // Enabled at its default.
                if (enabled.Equals("no")) rule.Enabled = false;


                ArrayList list = new ArrayList();
                XmlNodeList ruleActionNodeList = ruleElement.ChildNodes;
                foreach (XmlNode ruleActionNode in ruleActionNodeList)
                {
                    // Only element children are parsed; text and comment nodes between actions are
                    // ignored.
                    if (ruleActionNode is XmlElement)
                    {
                        XmlElement ruleActionElement = (XmlElement)ruleActionNode;
                        Entity.RuleAction ruleAction = parseRuleAction(manifest, ruleActionElement, xsfPrefix);
                        if (ruleAction != null)
                        {
                            // An action of type 0 is not added to the list; it sets the rule's
                            // ExitRuleSet flag instead. Null results from unknown elements are
                            // discarded.
                            if (ruleAction.RuleActionType == 0) rule.ExitRuleSet=true;
                            else list.Add(ruleAction);
                        }
                    }
                }
                rule.RuleActionList = list;

                ruleList.Add(rule);

            }
            ruleSet.RuleList = ruleList;
        }

        /// <summary>
        /// The element name is compared against each prefixed action name in turn, and the first
        /// match decides the RuleAction type. Each branch copies that kind's attributes or text,
        /// checks the required ones, and returns the action. Any name not listed, and a submit
        /// action whose adapter is not found, falls through to null.
        /// </summary>
        private static Entity.RuleAction parseRuleAction(Entity.Manifest manifest, XmlElement actionElement, String xsfPrefix)
        {
            if (actionElement.Name.Equals(Util.NamespaceUtil.toFullName(xsfPrefix, "dialogBoxMessageAction")))
            {
                Entity.RuleAction ruleAction = new Entity.RuleAction();
                ruleAction.RuleActionType = Entity.RuleAction.iDialogBoxMessage;
                // The message is the element's full text content, not an attribute.
                String dialogBoxMessage = actionElement.InnerText;
                ruleAction.DialogBoxMessage = dialogBoxMessage;
                return ruleAction;

            }
            else if (actionElement.Name.Equals(Util.NamespaceUtil.toFullName(xsfPrefix, "dialogBoxExpressionAction")))
            {
                Entity.RuleAction ruleAction = new Entity.RuleAction();
                ruleAction.RuleActionType = Entity.RuleAction.iDialogBoxExpression;
                ruleAction.DialogBoxExpression = actionElement.InnerText;
                return ruleAction;
            }
            else if (actionElement.Name.Equals(Util.NamespaceUtil.toFullName(xsfPrefix, "assignmentAction")))
            {
                Entity.RuleAction ruleAction = new Entity.RuleAction();
                ruleAction.RuleActionType = Entity.RuleAction.iAssignment;
                String targetField = actionElement.GetAttribute("targetField");
                if (targetField.Length <= 0) throw new ObtaLioException("No assignmentAction - targetField attribute.", "XMRSPW04");
                ruleAction.AssignmentTargetField = targetField;
                String expression = actionElement.GetAttribute("expression");
                if (expression.Length <= 0) throw new ObtaLioException("No assignmentAction - expression attribute.", "XMRSPW05");
                ruleAction.AssignmentExpression = expression;
                return ruleAction;
            }
            else if (actionElement.Name.Equals(Util.NamespaceUtil.toFullName(xsfPrefix, "exitRuleSet")))
            {
                Entity.RuleAction ruleAction = new Entity.RuleAction();
                ruleAction.RuleActionType = Entity.RuleAction.iExitRuleSet;
                return ruleAction;
            }
            else if (actionElement.Name.Equals(Util.NamespaceUtil.toFullName(xsfPrefix, "switchViewAction")))
            {
                Entity.RuleAction ruleAction = new Entity.RuleAction();
                ruleAction.RuleActionType = Entity.RuleAction.iSwitchView;
                String viewName = actionElement.GetAttribute("view");
                if (viewName.Length <= 0) throw new ObtaLioException("No switchViewAction - view attribute.", "XMRSPW06"); 

                // View names are compared case-insensitively, and every view is checked. If two
                // views match, the later one's Id is kept.
                foreach (Entity.View view in manifest.ViewList)
                {
                    if (view.Name.ToLower().Equals(viewName.ToLower()))
                    {
                        ruleAction.SwitchViewId = view.Id;
                    }
                }
                // Throws when the scan left SwitchViewId null, so a rule cannot point at a view
                // the manifest does not define.
                if (ruleAction.SwitchViewId == null) throw new ObtaLioException("Cannot find switchView: " + viewName , "XMSRSPW07");
                return ruleAction;

            }
            else if (actionElement.Name.Equals(Util.NamespaceUtil.toFullName(xsfPrefix, "submitAction")))
            {
                Entity.RuleAction ruleAction = new Entity.RuleAction();
                ruleAction.RuleActionType = Entity.RuleAction.iSubmitAction;
                String dataAdapterName = actionElement.GetAttribute("adapter");
                if (dataAdapterName.Length <= 0) throw new ObtaLioException("Cannot find submitAction adapter.", "XMSRSPW08"); 
                ruleAction.SubmitDataAdapterName = dataAdapterName;

                // When the adapter name is not found, this branch does not return, so the action
                // is dropped through the final null.
                object dataAdapter = XSNManifestDataAdapterParseWorker.findDataAdapterByName(manifest, ruleAction.SubmitDataAdapterName);
                if (dataAdapter != null)
                {
                    ruleAction.SubmitDataAdapter = dataAdapter;
                    return ruleAction;
                }
            }
            else if (actionElement.Name.Equals(Util.NamespaceUtil.toFullName(xsfPrefix, "closeDocumentAction")))
            {
                Entity.RuleAction ruleAction = new Entity.RuleAction();
                ruleAction.RuleActionType = Entity.RuleAction.iCloseDocAction;
                String promptToSaveChanges = actionElement.GetAttribute("promptToSaveChanges");
                
                // Only the exact, case-sensitive value "yes" turns on the prompt; a missing
                // attribute means no prompt.
                if (promptToSaveChanges.Equals("yes"))
                    ruleAction.PromptToSaveChanges = true;
                else
                    ruleAction.PromptToSaveChanges = false;
                return ruleAction;
            }
            else if (actionElement.Name.Equals(Util.NamespaceUtil.toFullName(xsfPrefix, "queryAction")))
            {
                Entity.RuleAction ruleAction = new Entity.RuleAction();
                ruleAction.RuleActionType = Entity.RuleAction.iQueryAction;
                // Unlike the submit branch, the adapter name is stored without checking that it is
                // present.
                ruleAction.QueryDataObjectName = actionElement.GetAttribute("adapter");
                return ruleAction;
            }
            else if (actionElement.Name.Equals(Util.NamespaceUtil.toFullName(xsfPrefix, "openNewDocumentAction")))
            {
                Entity.RuleAction ruleAction = new Entity.RuleAction();
                ruleAction.RuleActionType = Entity.RuleAction.iOpenNewDocumentAction;
                ruleAction.SolutionURI = actionElement.GetAttribute("solutionURI");
                return ruleAction;
            }
            else if (actionElement.Name.Equals(Util.NamespaceUtil.toFullName(xsfPrefix, "changeAdapterProperty")))
            {
                Entity.RuleAction ruleAction = new Entity.RuleAction();
                ruleAction.RuleActionType = Entity.RuleAction.iChangeAdapterProperty;
                // All three attributes are copied as found; a missing one is stored as an empty
                // string.
                ruleAction.Adapter = actionElement.GetAttribute("adapter");
                ruleAction.AdapterProperty = actionElement.GetAttribute("adapterProperty");
                ruleAction.Expression = actionElement.GetAttribute("expression");
                return ruleAction;
            }
            return null;
        }
    }
}
