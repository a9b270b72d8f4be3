/*
 * Holds a single settable list, which stays null until a caller assigns one.
 */
using System.Collections;

namespace BravoRo.Service.Entity {
	public class OnLoad {
		private ArrayList ruleSetList = null; //RuleSet objects
		
		public ArrayList RuleSetList {
			get { return ruleSetList; }
			set { ruleSetList = value; }
		}
	}
}
