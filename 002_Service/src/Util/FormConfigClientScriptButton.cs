/*
 * Holds a button id and a script body and wraps the body in a client function named after the
 * button.
 */
namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for FormConfigClientScriptButton.
	/// </summary>
	public class FormConfigClientScriptButton
	{
		private string id;
		private string code;

		public string Id{
			get{
				return this.id;
			}
			set{
				this.id = value;
			}
		}

		public string Code{
			get{
				return this.code;
			}
			set{
				this.code = value;
			}
		}

		/// <summary>
		/// With Id "b1" and Code "x();" this returns "function OnClientScriptButton_b1(){x();}".
		/// The id is inserted as is, so it has to be valid inside a function name.
		/// </summary>
		public string getClientCode(){
			string clientCode = "function OnClientScriptButton_" + this.id + "(){";
			clientCode += this.code;
			clientCode += "}";
			return clientCode;
		}
	}
}
