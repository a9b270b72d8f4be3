/*
 * Reads a button's configuration element into an ordered list of Alert and Switch2View actions.
 * Those actions can then be run against a manifest or joined into one client function named after
 * the button.
 */
using System;
using System.Text;
using BravoRo.Service.Entity;
using System.Collections;
using System.Xml;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for FormConfigValidFormButton.
	/// </summary>
	public class FormConfigValidFormButton: FormConfigElement
	{
		private string buttonId;
		private ArrayList elements = new ArrayList();

		public string ButtonId{
			get{
				return this.buttonId;
			}
		}

		public void parse(XmlElement element){
			// A missing button attribute yields an empty string, which produces a function named
			// OnValidFormButton_.
			this.buttonId = element.GetAttribute("button");
			// Only Alert and Switch2View child elements are kept, in document order, and
			// everything else is ignored. A second parse call appends to the existing list.
			foreach(XmlNode node in element.ChildNodes){
				if(node is XmlElement){
					if(node.Name.Equals("Alert")){
						FormConfigAlert validAlert = new FormConfigAlert();
						validAlert.parse((XmlElement)node);
						this.elements.Add(validAlert);
					}
					if(node.Name.Equals("Switch2View")){
						FormConfigSwitch2View switch2View = new FormConfigSwitch2View();
						switch2View.parse((XmlElement)node);
						this.elements.Add(switch2View);
					}
				}
			}
		}

		public void run(Manifest manifest){
			// Actions run in the order they were parsed.
			foreach(FormConfigElement element in this.elements){
				element.run(manifest);
			}
		}

		public string getClientCode(){
			StringBuilder sb = new StringBuilder();
			// The client code of each action is placed inside one function body, in parse order,
			// e.g. OnValidFormButton_b1(){...alert...switch...}.
			sb.Append("function OnValidFormButton_" +this.buttonId+ "(){");
			foreach(FormConfigElement element in this.elements){
				sb.Append(element.getClientCode());
			}
			sb.Append("}");
			return sb.ToString();
		}
	}
}
