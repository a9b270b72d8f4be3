namespace BravoRo.Service.Worker {
    using System;
	using System.Xml;
	using BravoRo.Service.Entity;
	using BravoRo.Service.Util;

	/// <summary>
	/// Hyperlink box: a span xd:xctname="HyperlinkBox" holding the link (an a with a computed href,
	/// left to XSNViewFormatHyperlinkWorker). Unless it is read-only, the address it is bound to
	/// gets a text box under the link, which takes over the binding.
	/// </summary>
	internal class XSNViewFormatHyperlinkBoxWorker {
		public static void formatHyperlinkBox(View view) {
			XmlDocument doc = view.Doc;
			XmlElement root = doc.DocumentElement;
			String xctname = NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_xctname);
			String xdBinding = NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_binding);
			String disableEditing = NamespaceUtil.toFullName(view.XdPrefix, "disableEditing");
			String xpath = "//*[@" + xctname + "='" + JetConstant.XCT_HyperlinkBox + "']";

			XmlNodeList boxList = DOMUtil.selectNodes(root, xpath, 0, view.NsResolver);
			foreach(XmlElement box in boxList) {
				XmlAttribute bindingAttr = box.GetAttributeNode(xdBinding);
				// A box without a binding, or with disableEditing equal to JetConstant.YES, keeps
				// only its link.
				if(bindingAttr == null || box.GetAttribute(disableEditing).Equals(JetConstant.YES)) {
					continue;
				}

				XmlElement textBox = doc.CreateElement(JetConstant.HTML_input);
				textBox.SetAttribute("type", "text");
				textBox.SetAttribute("class", "xdTextBox");
				textBox.SetAttribute("style", "WIDTH: 100%");
				textBox.SetAttributeNode((XmlAttribute)bindingAttr.Clone());
				// The copied xctname keeps its prefix and namespace; only its value changes, to
				// XCT_PlainText.
				XmlAttribute xctnameAttr = (XmlAttribute)box.GetAttributeNode(xctname).Clone();
				xctnameAttr.Value = JetConstant.XCT_PlainText;
				textBox.SetAttributeNode(xctnameAttr);
				XmlElement valueOf = doc.CreateElement(view.XslPrefix, "value-of", JetConstant.URI_XSL);
				valueOf.SetAttribute("select", bindingAttr.Value);
				textBox.AppendChild(valueOf);

				// Once the binding is moved off the box, the new text box is the only element in
				// it that carries the binding.
				box.RemoveAttributeNode(bindingAttr);
				box.AppendChild(textBox);
			}
		}
	}
}
