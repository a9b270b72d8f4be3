using System;
using System.Xml;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Config element Alert of a ValidFormButton: shows its text in a message box.
	/// </summary>
	public class FormConfigAlert : FormConfigElement
	{
		private String message;
		private String scriptMessage;

		public void parse(XmlElement element)
		{
			message = element.InnerText.Trim();
		}

		public void run(Manifest manifest)
		{
			// run must precede getClientCode, else scriptMessage is null and the alert shows empty
			// text.
			scriptMessage = ScriptHtmlUtil.formatMessage(message);
		}

		public string getClientCode()
		{
			return "alert( '" + scriptMessage + "' );";
		}
	}
}
