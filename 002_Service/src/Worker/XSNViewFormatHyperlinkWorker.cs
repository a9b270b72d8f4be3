/*
 * Post-processes the anchors of a view's XSL document. formatHyperlink makes every anchor open in
 * a new window and gives an id to those whose href is built by an attribute/value-of pair. It also
 * records the select expressions found inside data-bound anchors in the view's ExprBindingList.
 * postFormatHyperlink passes every anchor of every view in a manifest to Hyperlink.Execute, but
 * only when the manifest has a HyperlinkList.
 */
namespace BravoRo.Service.Worker {
    using System;
	using System.Xml;
	using System.Collections;
	using BravoRo.Service.Entity;
	using BravoRo.Service.Util;
	using BravoRo.Service.EscapeRule;
	
	internal class XSNViewFormatHyperlinkWorker {
		public static void formatHyperlink(View view) {
			XmlElement root = view.Doc.DocumentElement;
			String aXPath = "//a";
			String valueXPath = NamespaceUtil.toFullName(view.XslPrefix, "attribute")+"[@name='href']/"+NamespaceUtil.toFullName(view.XslPrefix, "value-of");
			XmlNodeList aNodeList = DOMUtil.selectNodes(root, aXPath, 0, view.NsResolver);
			// i counts every anchor, not only those given an id, so ids can skip numbers. A static
			// first anchor followed by a computed second one gives the second the suffix _1.
			int i = 0;
			foreach(XmlElement aElement in aNodeList) {
                // Overwrites any existing target.
                aElement.SetAttribute("target", "_blank");

				XmlElement valueElement = (XmlElement)DOMUtil.selectANode(aElement, valueXPath, view.NsResolver);
				if(valueElement != null) {
                    aElement.SetAttribute(JetConstant.HTML_id, JetConstant.ObtaLioHyperLink+"_"+view.Id+"_"+i);
				}

				i++;

				//handle two-way expression in the part of formatting.
				String className = aElement.GetAttribute("class");
				if(className != null && className.Equals("xdDataBindingUI")) {
					String uiPrefix = view.XslPrefix;
					String expressionXPath = ".//"+NamespaceUtil.toFullName(uiPrefix, "value-of");
					XmlNodeList expressionNodeList = DOMUtil.selectNodes(aElement, expressionXPath, 0, view.NsResolver);
					foreach(XmlElement expressionElement in expressionNodeList) {
						String selectValue = expressionElement.GetAttribute("select");
						if(selectValue != null && selectValue.Length > 0) {
							//handle two-way expression
							if(view.ExprBindingList == null) {
								view.ExprBindingList = new ArrayList();
							}
							view.ExprBindingList.Add(selectValue);
						}
					}
				}
			}
		}

		public static void postFormatHyperlink(Manifest manifest) {
			if(manifest.HyperlinkList != null) {
				foreach(View view in manifest.ViewList) {
					XmlElement root = view.Doc.DocumentElement;
					String aXPath = "//a";
					XmlNodeList aNodeList = DOMUtil.selectNodes(root, aXPath, 0, view.NsResolver);
					foreach(XmlElement aElement in aNodeList) {
						Hyperlink.Execute(view, aElement);
					}
				}
			}
		}

	}
}
