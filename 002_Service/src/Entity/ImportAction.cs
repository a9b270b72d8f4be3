/*
 * Holds one import step as public fields: its action type, source, insert and concatenate parts,
 * two flags, and a list of nested sub-actions.
 */
namespace BravoRo.Service.Entity {
	using System.Collections;
	using System.Reflection.Emit;
	
	using System.Xml.XPath;
	
	public class ImportAction {
		public string actionType;
		public ImportActionSource source;
		public ImportActionInsert insert;
		public ImportActionConcatenate concatenate;
		public bool skip;
		public bool keepAttribute;
		public ArrayList subActions;
		
		public ImportAction() {
		}
	}
}
