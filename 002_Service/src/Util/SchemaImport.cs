/*
 * Holds a location and a namespace as two plain read-write strings, with no checks and no defaults
 * other than null.
 */
using Microsoft.Office.Interop.InfoPath.SemiTrust;

namespace BravoRo.Service.Util
{
	class SchemaImport
	{
    	private string location;
    	private string ns;
	   
		public string Location {
			get {
				return this.location;
			}
			set {
				this.location = value;
			}
		}
		public string Namespace {
			get {
				return this.ns;
			}
			set {
				this.ns = value;
			}
		}
	}
}
