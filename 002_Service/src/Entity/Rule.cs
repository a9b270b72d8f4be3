/*
 * Data holder for one rule: a caption, a condition string, an enabled flag, a flag to leave the
 * rule set, an optional query transform and a list of actions. Each property reads and writes its
 * field directly, with no checks.
 */
using System.Collections;
using BravoRo.Service.Util;

namespace BravoRo.Service.Entity
{
	public class Rule
	{
		private string caption;
		private string condition;
		/// <summary>
		/// New rules start enabled until something sets this to false.
		/// </summary>
		private bool enabled=true;
		private bool exitRuleSet;
		private QueryXslt queryXslt;
		/// <summary>
		/// The list is untyped and stays null until assigned. Whoever fills it decides what its
		/// elements are.
		/// </summary>
		private ArrayList ruleActionList;
		
		public string Caption
		{
			get
			{
				return caption;
			}
			set
			{
				caption = value;
			}
		}

		public string Condition
		{
			get
			{
				return condition;
			}
			set
			{
				condition = value;
			}
		}

		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}
		
		public bool ExitRuleSet
		{
			get
			{
				return exitRuleSet;
			}
			set
			{
				exitRuleSet = value;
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
				queryXslt = value;
			}
		}

		public ArrayList RuleActionList
		{
			get
			{
				return ruleActionList;
			}
			set
			{
				ruleActionList = value;
			}
		}

	}
}
