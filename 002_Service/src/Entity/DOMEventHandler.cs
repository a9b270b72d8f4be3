using System;

namespace BravoRo.Service.Entity {
	/// <summary>
	/// Match may name predefined views, meaning the handler applies to the report view.
	/// </summary>
	public class DOMEventHandler {
		private String match; //may includes predefined views, means its applicable reportView
		private RuleSet ruleSet = null;
		private bool containsQueryAction = false; //True for optimization
		
		public String Match {
			get { return match; }
			set { match = value;}
		}

		/// <summary>
		/// Stays null until assigned, so callers must check it before reading rules.
		/// </summary>
		public RuleSet RuleSet {
			get { return ruleSet; }
			set { ruleSet = value; }
		}

		public bool ContainsQueryAction {
			get { return containsQueryAction; }
			set { containsQueryAction = value; }
		}
	}
}
