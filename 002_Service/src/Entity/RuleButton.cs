/*
 * Ties a named button to a rule set, holding both the set's name and a RuleSet object, together
 * with a QueryXslt and a list of HTML buttons. All members only store and return values, so
 * nothing here keeps RuleSetName and RuleSet consistent with each other.
 */
using BravoRo.Service.Util;
namespace BravoRo.Service.Entity
{
    public class RuleButton
    {
        private string buttonName;
        private string ruleSetName;
        private RuleSet ruleSet;
        private QueryXslt queryXslt;
        /// <summary>
        /// Untyped ArrayList, null until assigned; the element type is not enforced.
        /// </summary>
        private System.Collections.ArrayList htmlButtonList;

        public string ButtonName
        {
            get
            {
                return buttonName;
            }
            set
            {
                buttonName = value;
            }
        }

        public string RuleSetName
        {
            get
            {
                return ruleSetName;
            }
            set
            {
                ruleSetName = value;
            }
        }

        public RuleSet RuleSet
        {
            get
            {
                return ruleSet;
            }
            set
            {
                ruleSet = value;
            }
        }

        public QueryXslt QueryXslt
        {
            get
            {
                return queryXslt;
            }
            set
            {
                queryXslt=value;
            }
        }

        public System.Collections.ArrayList HtmlButtonList
        {
            get
            {
                return htmlButtonList;
            }
            set
            {
                htmlButtonList = value;
            }
        }

    }
}
