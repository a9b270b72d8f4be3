/*
 * Resolves the named rule set of each rule button in every view and keeps only the buttons left
 * with rules. Each rule set is parsed by name from the manifest, and a missing one throws.
 * RuleSetFilter then narrows the set to the view and button. A button whose filtered set is null
 * is dropped, and the view's list is replaced with the remaining buttons in their original order.
 */
using System;
using System.Collections;

using BravoRo.Service.Entity;
using BravoRo.Service.EscapeRule;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// Parses the rule set of every button of every view (xsf:unboundControls/xsf:button/xsf:ruleSetAction).
    /// </summary>
    class XSNManifestRuleButtonRuleSetParseWorker
    {
        public static void parseRuleButtonRuleSet(Manifest manifest)
        {
            foreach (View view in manifest.ViewList)
            {
                ArrayList ruleButtonList = new ArrayList();
                foreach (RuleButton ruleButton in view.RuleButtonList)
                {
                    RuleSet ruleSet = XSNManifestRuleSetParseWorker.parseRuleSetByName(manifest, ruleButton.RuleSetName);
                    if (ruleSet == null)
                    {
                        throw new ObtaLioException("No ruleSet " + ruleButton.RuleSetName, "XMRBRSPW01");
                    }
                    // the button name is the match: BravoRo.Rules.HtmlOnClick rules become view#button click scripts
                    ruleSet = RuleSetFilter.Filter(manifest, view, ruleButton.ButtonName, ruleSet);
                    if (ruleSet != null)
                    {
                        ruleButton.RuleSet = ruleSet;
                        ruleButtonList.Add(ruleButton);
                    }
                }
                view.RuleButtonList = ruleButtonList;
            }
        }
    }
}
