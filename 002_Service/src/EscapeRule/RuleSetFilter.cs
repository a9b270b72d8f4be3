/*
 * Strips special rules out of a rule set and records their message text on the manifest. Filter
 * takes rules whose caption starts with "BravoRo.Rules.", removes each recognized caption from
 * ruleSet.RuleList and stores its dialog-box messages as scripts, a form-fields-cache setting,
 * custom data source names, click or change handlers, node names or import parameters. It then
 * hands over to Filter2, which does the same for rules captioned "ObtaLio Rule". Both change
 * manifest and ruleSet in place, and the result is null once no rules remain.
 */
using System;
using System.Text;
using System.Collections;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.EscapeRule
{
    /// <summary>
    /// Intended to separate  ObtaLio Viewer Rule.
    /// </summary>
    class RuleSetFilter
    {
        /// <summary>
        /// Separator for the names listed in a CustomDataSources message.
        /// </summary>
        static char[] Separators = new char[] { ';' };
        /// <summary>
        /// The HtmlScript, FormFieldsCache and CustomDataSources captions are handled only when
        /// match is null; with a non-null match they fall through every later test and stay in the
        /// rule set. Each rule's Caption must be non-null, because StartsWith and Equals are called
        /// on it.
        /// </summary>
        public static BravoRo.Service.Entity.RuleSet Filter(BravoRo.Service.Entity.Manifest manifest, BravoRo.Service.Entity.View view, String match, BravoRo.Service.Entity.RuleSet ruleSet)
        {
            // Matching rules are copied to a separate list first, so removals from RuleList happen
            // while the loop walks the copy rather than RuleList itself.
            ArrayList list = new ArrayList();
            foreach (Rule rule in ruleSet.RuleList)
            {
                if (rule.Caption.StartsWith("BravoRo.Rules."))
                {
                    list.Add(rule);
                }
            }
            foreach (Rule rule in list)
            {
                // Each dialog-box message becomes one entry in HtmlScriptList, which is created on
                // first use; other action types are ignored.
                if (rule.Caption.Equals("BravoRo.Rules.HtmlScript") && match == null)
                {
                    ruleSet.RuleList.Remove(rule);
                    foreach (RuleAction ruleAction in rule.RuleActionList)
                    {
                        if (ruleAction.RuleActionType == RuleAction.iDialogBoxMessage)
                        {
                            if (manifest.HtmlScriptList == null)
                            {
                                manifest.HtmlScriptList = new ArrayList();
                            }
                            manifest.HtmlScriptList.Add(ruleAction.DialogBoxMessage);
                        }
                    }
                    continue;
                }

                if (rule.Caption.Equals("BravoRo.Rules.FormFieldsCache") && match == null)
                {
                    ruleSet.RuleList.Remove(rule);
                    foreach (RuleAction ruleAction in rule.RuleActionList)
                    {
                        if (ruleAction.RuleActionType == RuleAction.iDialogBoxMessage)
                        {
                            // The cache is enabled only if nothing but the words enabled and true,
                            // colons, semicolons and whitespace remain. For example "Enabled:
                            // true;" is lowered, loses ':' and ';' to "enabled true", then loses
                            // both words and trims to empty, setting 1, while "enabled: false"
                            // leaves "false" and sets -1. An empty message also sets 1.
                            String value = ruleAction.DialogBoxMessage.ToLower();
                            value = value.Replace(":", "");
                            value = value.Replace(";", "");
                            value = value.Replace("enabled", "");
                            value = value.Replace("true", "");
                            value = value.Trim();
                            if (value.Length <= 0)
                            {
                                manifest.SetFormFieldsCacheValue(1);
                            }
                            else
                            {
                                manifest.SetFormFieldsCacheValue(-1);                                
                            }

                        }
                    }
                    continue;
                }

                if (rule.Caption.Equals("BravoRo.Rules.CustomDataSources") && match == null)
                {
                    ruleSet.RuleList.Remove(rule);
                    foreach (RuleAction ruleAction in rule.RuleActionList)
                    {
                        if (ruleAction.RuleActionType == RuleAction.iDialogBoxMessage)
                        {
                            // For example "Orders; Customers;;" splits into four pieces, of which
                            // the trimmed non-empty Orders and Customers are added; repeated names
                            // are not filtered out.
                            String[] dsNameArray = ruleAction.DialogBoxMessage.Split(Separators);
                            foreach (String dsName in dsNameArray)
                            {
                                String value = dsName.Trim();
                                if (value.Length > 0)
                                {
                                    if (manifest.CustomDSNames == null)
                                    {
                                        manifest.CustomDSNames = new System.Collections.ArrayList();
                                    }
                                    manifest.CustomDSNames.Add(value);
                                }
                            }
                        }
                    }
                    continue;                                       
                }

                // Handled whatever match is, but only with a view: when view is null the rule is
                // skipped before removal and so stays in the rule set.
                if (rule.Caption.Equals("BravoRo.Rules.HtmlOnClick"))
                {
                    if (view == null)
                    {
                        continue;
                    }
                    ruleSet.RuleList.Remove(rule);

                    StringBuilder buffer = new StringBuilder();
                    foreach (RuleAction ruleAction in rule.RuleActionList)
                    {
                        if (ruleAction.RuleActionType == RuleAction.iDialogBoxMessage)
                        {
                            // Each message is prefixed with a line break, so the handler text
                            // starts with a CR LF pair and holds one message per line.
                            buffer.Append("\r\n");
                            buffer.Append(ruleAction.DialogBoxMessage);
                        }
                    }
                    // By this point the rule is already removed, so an empty handler or an empty
                    // parsed node name drops it without recording anything.
                    if (buffer.Length <= 0)
                    {
                        continue;
                    }
                    String targetNodeName = ExpressionUtil.parseTargetNodeName(match);
                    if (targetNodeName == null || targetNodeName.Length <= 0)
                    {
                        continue;
                    }
                    HtmlOnClick htmlOnClick = new HtmlOnClick();
                    // The id is match itself; the parsed node name only serves the check above.
                    htmlOnClick.Id = match;
                    htmlOnClick.ViewId = view.Id;
                    htmlOnClick.OnClick = buffer.ToString();
                    if (manifest.HtmlOnClickList == null)
                    {
                        manifest.HtmlOnClickList = new ArrayList();
                    }
                    manifest.HtmlOnClickList.Add(htmlOnClick);
                    continue;
                }

                // Same collection steps as HtmlOnClick, but with no view check, and the entry
                // records the parsed node name rather than match.
                if (rule.Caption.Equals("BravoRo.Rules.HtmlOnChange"))
                {
                    ruleSet.RuleList.Remove(rule);

                    StringBuilder buffer = new StringBuilder();
                    foreach (RuleAction ruleAction in rule.RuleActionList)
                    {
                        if (ruleAction.RuleActionType == RuleAction.iDialogBoxMessage)
                        {
                            buffer.Append("\r\n");
                            buffer.Append(ruleAction.DialogBoxMessage);
                        }
                    }
                    if (buffer.Length <= 0)
                    {
                        continue;
                    }
                    String targetNodeName = ExpressionUtil.parseTargetNodeName(match);
                    if (targetNodeName == null || targetNodeName.Length <= 0)
                    {
                        continue;
                    }
                    HtmlOnChange htmlOnChange = new HtmlOnChange();
                    htmlOnChange.NodeName = targetNodeName;
                    htmlOnChange.OnChange = buffer.ToString();
                    if (manifest.HtmlOnChangeList == null)
                    {
                        manifest.HtmlOnChangeList = new ArrayList();
                    }
                    manifest.HtmlOnChangeList.Add(htmlOnChange);
                    continue;
                }

                // The parsed node name is added without the null or empty check used by the click
                // and change handlers, and the rule's actions are not read; only match matters.
                if (rule.Caption.Equals("BravoRo.Rules.RefreshDefaultValueOnOpenXml"))
                {
                    ruleSet.RuleList.Remove(rule);
                    
                    if (manifest.RefreshDefalutValueNodeNameList == null)
                    {
                        manifest.RefreshDefalutValueNodeNameList = new ArrayList();
                    }
                    string targetNodeName = ExpressionUtil.parseTargetNodeName(match);
                    manifest.RefreshDefalutValueNodeNameList.Add(targetNodeName);

                }
                else if (rule.Caption.StartsWith("BravoRo.Rules.ImportParameter"))
                {
                    ruleSet.RuleList.Remove(rule);

                    foreach (RuleAction ruleAction in rule.RuleActionList)
                    {
                        if (ruleAction.RuleActionType == RuleAction.iDialogBoxMessage)
                        {
                            // Each message is trimmed and parsed together with match; a null
                            // result is dropped, and the list is created only when an entry is
                            // added.
                            string parameterExpression = ruleAction.DialogBoxMessage.Trim();
                            ImportParameter importParameter = ImportParameter.parseContent(match, parameterExpression);
                            if (importParameter != null)
                            {
                                if (manifest.ImportParameterList == null)
                                {
                                    manifest.ImportParameterList = new System.Collections.ArrayList();
                                }
                                manifest.ImportParameterList.Add(importParameter);
                            }
                        }
                    }
                }
            }


            // Runs on every call, so the null-on-empty result of Filter2 also applies to Filter.
            return RuleSetFilter.Filter2(manifest, match, ruleSet);
        }

        /// <summary>
        /// Every rule captioned exactly "ObtaLio Rule" is removed, whatever its messages hold. Each
        /// trimmed dialog-box message is tested against four prefixes independently. None of these
        /// prefixes begins another, so a message triggers at most one action, and messages matching
        /// none are dropped with the rule.
        /// </summary>
        public static BravoRo.Service.Entity.RuleSet Filter2(BravoRo.Service.Entity.Manifest manifest, String match, BravoRo.Service.Entity.RuleSet ruleSet)
        {
            ArrayList list = new ArrayList();
            foreach (Rule rule in ruleSet.RuleList)
            {
                if (rule.Caption.Equals("ObtaLio Rule"))
                {
                    list.Add(rule);
                }
            }
            foreach (Rule rule in list)
            {
                ruleSet.RuleList.Remove(rule);

                foreach (RuleAction ruleAction in rule.RuleActionList)
                {
                    if (ruleAction.RuleActionType == RuleAction.iDialogBoxMessage)
                    {
                        string content = ruleAction.DialogBoxMessage.Trim();
                        if (content.StartsWith("ImportParameter"))
                        {
                            // Unlike Filter, this passes the whole message, including its
                            // "ImportParameter" prefix, to ImportParameter.parse.
                            ImportParameter importParameter = ImportParameter.parse(match, content);
                            if (importParameter != null)
                            {
                                if (manifest.ImportParameterList == null)
                                {
                                    manifest.ImportParameterList = new System.Collections.ArrayList();
                                }
                                manifest.ImportParameterList.Add(importParameter);
                            }
                        }
                        if (content.StartsWith("Hyperlink"))
                        {
                            Hyperlink hyperlink = Hyperlink.parse(content);
                            if (hyperlink != null)
                            {
                                if (manifest.HyperlinkList == null)
                                {
                                    manifest.HyperlinkList = new System.Collections.ArrayList();
                                }
                                manifest.HyperlinkList.Add(hyperlink);
                            }
                        }

                        if(content.StartsWith("ViewValidation"))
                        {
                            // Only match is passed to ViewValidation.parse, so any text after the
                            // prefix is not read, and the result is used directly on
                            // manifest.FormConfiguration.
                            ViewValidation  viewValidation = ViewValidation.parse(match);
                            viewValidation.Execute(manifest.FormConfiguration);
                        }
                        if (content.StartsWith("ViewSwitchValidation"))
                        {
                            // Only ever set to true here; nothing in this class clears it.
                            manifest.FormConfiguration.ViewSwitchValiation = true;
                        }
                        
                    }
                }
            }

            // Null signals that every rule was consumed, so callers get null rather than an empty
            // rule set.
            if (ruleSet.RuleList.Count <= 0)
            {
                return null;
            }
            return ruleSet;
        }
    }
}
