/*
 * Adjusts a view's HTML for printing. Every button input gets the hiddenButton class appended, in
 * every view. In print views, unless DisablePrintFormatting is set, single-line select lists
 * become static markup through formatSelect, and those inside a combo-box wrapper are removed.
 */
namespace BravoRo.Service.Worker {
	using System;
    using System.Xml;
	using System.Collections;
	using BravoRo.Service.Entity;
	using BravoRo.Service.Util;
	
	internal class XSNViewFormatPrintWorker {
		public static void formatPrint(View view) {
            XmlNodeList buttonElementNodeList = view.Doc.SelectNodes("//input[@type='button']");
            foreach (XmlElement buttonElement in buttonElementNodeList) {
                // The leading space is kept even when class was empty, and calling formatPrint
                // twice appends the class twice.
                buttonElement.SetAttribute("class", buttonElement.GetAttribute("class") + " hiddenButton");
            }
			if (view.IsPrintView && !ConfigUtil.DisablePrintFormatting()) {
				XmlNodeList list = view.Doc.SelectNodes("//select[@size='1']");
				ArrayList parentElementList = new ArrayList();
				foreach(XmlElement selectElement in list) {
					XmlElement parentElement = selectElement.ParentNode as XmlElement;
					String value = parentElement.GetAttribute("class");
					// IndexOf must be above 0, so a class value that begins with
					// xdBehavior_ComboBox yields 0 and the select is formatted rather than
					// removed.
					if(value != null && value.IndexOf("xdBehavior_ComboBox") > 0) {
						parentElementList.Add(selectElement);
					} else {
						formatSelect(selectElement);
					}
				}
				// Removal happens in a second pass, after every select in the list has been
				// examined.
				foreach(XmlElement selectElement in parentElementList) {
					selectElement.ParentNode.RemoveChild(selectElement);
				}
			}
		}

        private static void formatSelect(XmlElement selectElement) {
            XmlElement newSpanElement = DOMUtil.renameElementName(selectElement, "span");
            
            XmlNodeList optionElementList = newSpanElement.SelectNodes(".//option");
            foreach (XmlElement optionElement in optionElementList) {
                // Options with no if child stay option elements. For the rest, the node after the
                // if replaces the if's content (text by value, elements by markup) and is removed,
                // and then the option is renamed div.
                XmlElement ifElement = DOMUtil.findChildElementByLocalName(optionElement, "if");
                if(ifElement != null) {
                    if (ifElement.NextSibling != null) {
                        if (ifElement.NextSibling is XmlText) {
                            XmlText selectedOptionText = (XmlText)ifElement.NextSibling;
                            ifElement.InnerText = selectedOptionText.Value;
                            selectedOptionText.ParentNode.RemoveChild(selectedOptionText);
                        } else {
                            ifElement.InnerXml = ifElement.NextSibling.OuterXml;
                            ifElement.ParentNode.RemoveChild(ifElement.NextSibling);
                        }
                    }
                    DOMUtil.renameElementName(optionElement, "div");
                }
            }
        }
	}
}
