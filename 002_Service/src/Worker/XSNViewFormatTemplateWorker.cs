/*
 * Walks every XSL template in a view's stylesheet and tags its child elements with an id attribute
 * holding the section binding derived from the template's match attribute. When a direct child is
 * an if, the if's own child elements are tagged instead and its test expression is appended to the
 * manifest's condition format list.
 */
using System;
using BravoRo.Service.Entity;
using System.Xml;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Summary description for XSNViewFormatTemplateWorker.
	/// </summary>
	internal class XSNViewFormatTemplateWorker
	{
		public static void formatTemplate(View view){
			XmlElement root = view.Doc.DocumentElement;
			string prefix = view.XslPrefix;
			// The leading "//" selects template elements at any depth, with the prefix resolved
			// through the view's namespace manager.
			string xpath = "//" + NamespaceUtil.toFullName(prefix, "template");
			XmlNodeList templateElements = DOMUtil.selectNodes(root, xpath, 0, view.NsResolver);
			foreach(XmlElement templateElement in templateElements){
				string matchBinding = getTemplateMatchBinding(view, templateElement);
				
				foreach(XmlNode childNode in templateElement.ChildNodes){
					if(childNode is XmlElement){
						XmlElement childTemplateElement = (XmlElement)childNode;
						// Only direct children, or direct children of an if, are tagged; the if
						// element itself gets no id, and deeper elements are left alone.
						if(!childTemplateElement.LocalName.Equals("if")){
							childTemplateElement.SetAttribute(JetConstant.HTML_id, matchBinding);
						}
						else{
							foreach(XmlNode childNode2 in childTemplateElement.ChildNodes){
								if(childNode2 is XmlElement){
									XmlElement childTemplateElement2 = (XmlElement)childNode2;
									childTemplateElement2.SetAttribute(JetConstant.HTML_id, matchBinding);
								}
							}
							// Called once for each if child, so a template with two if children
							// adds two tests.
							formatTemplateIf(view, templateElement, childTemplateElement);
						}
					}
				}
			}
		}

		private static void formatTemplateIf(View view, XmlElement templateElement, XmlElement ifElement){
			string testString = ifElement.GetAttribute("test");
			// The list is created on first use. Empty or duplicate test strings are all kept, in
			// the order they are found.
			if(view.Manifest.ConditionFormatTestList == null)
				view.Manifest.ConditionFormatTestList = new System.Collections.ArrayList();
			view.Manifest.ConditionFormatTestList.Add(testString);
		}

		private static string getTemplateMatchBinding(View view, XmlElement templateElement){
			string matchBinding = templateElement.GetAttribute("match");
			if(matchBinding.Length <= 0){
				// Every template must have a match attribute; the first one without it stops
				// formatting with error code XVFT01, leaving earlier templates already tagged.
				throw new ObtaLioException("template no attribute match", "XVFT01");
			}
			string xpath = DOMUtil.getSectionBindingExpr(view, matchBinding);
			return xpath;
		}
	}
}
