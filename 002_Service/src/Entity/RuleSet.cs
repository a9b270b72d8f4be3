/*
 * Plain holder pairing a rule set name with an untyped ArrayList of rules. Both are get/set
 * properties, and the list stays null until set.
 */
using System;
using System.Collections;

namespace BravoRo.Service.Entity
{
	/// <summary>
	/// Summary description for RuleSet.
	/// </summary>
	public class RuleSet
	{
		private String ruleSetName;

		public String RuleSetName
		{
			get {return ruleSetName;}
			set {ruleSetName = value;}
		}

		private ArrayList ruleList;

		public ArrayList RuleList
		{
			get {return ruleList;}
			set {ruleList = value;}
		}
	}
}
