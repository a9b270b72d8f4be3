using System.Xml;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;
using System;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Combo box: InfoPath writes a span xd:xctname="combobox" whose XSL computes the options.
	/// It becomes a span holding a select with the options and a text field for a typed value,
	/// both bound to the node; the text field stays collapsed until the browser opens it
	/// (FormExportHtmlViewWorker prints the text field instead of the select).
	/// </summary>
	class XSNViewFormatComboBoxWorker
	{
		public static void formatComboBox(View view)
		{
			XmlDocument doc = view.Doc;
			XmlElement root = doc.DocumentElement;
			string xctname = NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_xctname);
			string xdBinding = NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_binding);
			string xpath = "//" + JetConstant.HTML_span + "[@" + xctname + "='" + JetConstant.XCT_combobox + "']";

			// Spans without an xd:binding are skipped and keep their original markup.
			XmlNodeList comboBoxList = DOMUtil.selectNodes(root, xpath, 0, view.NsResolver);
			foreach(XmlElement comboBox in comboBoxList)
			{
				XmlAttribute bindingAttr = comboBox.GetAttributeNode(xdBinding);
				if(bindingAttr == null)
				{
					continue;
				}
				// This is never null, because the XPath matched the span on this attribute.
				XmlAttribute xctnameAttr = comboBox.GetAttributeNode(xctname);

				XmlElement select = doc.CreateElement(JetConstant.HTML_select);
				select.SetAttribute("class", "xdComboBox xdBehavior_Select");
				select.SetAttribute("size", "1");
				string style = comboBox.GetAttribute("style");
				if(style.Length > 0)
				{
					select.SetAttribute("style", style);
				}
				select.SetAttributeNode((XmlAttribute)bindingAttr.Clone());
				select.SetAttributeNode((XmlAttribute)xctnameAttr.Clone());

				// the options; the attributes the XSL computes stay on the span
				XmlNode[] children = new XmlNode[comboBox.ChildNodes.Count];
				// The children are copied first because ChildNodes is live. Moving nodes out while
				// iterating it directly would skip every other child.
				for(int i = 0; i < children.Length; i++)
				{
					children[i] = comboBox.ChildNodes[i];
				}
				foreach(XmlNode child in children)
				{
					// xsl:attribute sets attributes on its parent, so it must stay on the span to
					// keep applying to the span.
					if(!(child.NamespaceURI.Equals(JetConstant.URI_XSL) && child.LocalName.Equals("attribute")))
					{
						comboBox.RemoveChild(child);
						select.AppendChild(child);
					}
				}

				XmlElement textField = doc.CreateElement(JetConstant.HTML_input);
				textField.SetAttribute("type", "text");
				textField.SetAttribute("class", "xdTextBox xdBehavior_ComboBoxTextField");
				textField.SetAttribute("style", "WIDTH:0px;POSITION:absolute;");
				textField.SetAttributeNode((XmlAttribute)bindingAttr.Clone());
				textField.SetAttributeNode((XmlAttribute)xctnameAttr.Clone());
				XmlElement valueOf = doc.CreateElement(view.XslPrefix, "value-of", JetConstant.URI_XSL);
				// The text field shows the bound node's current value, using the same path as the
				// binding.
				valueOf.SetAttribute("select", bindingAttr.Value);
				textField.AppendChild(valueOf);

				// the span only holds the two controls
				comboBox.RemoveAttributeNode(bindingAttr);
				// This is a substring test, so any class already containing "xdComboBox" is left
				// alone. Otherwise "foo" becomes "xdComboBox foo", and an empty class becomes
				// "xdComboBox".
				if(comboBox.GetAttribute("class").IndexOf("xdComboBox") < 0)
				{
					comboBox.SetAttribute("class", ("xdComboBox " + comboBox.GetAttribute("class")).Trim());
				}
				// The text field is placed before the select inside the span.
				comboBox.AppendChild(textField);
				comboBox.AppendChild(select);
			}
		}
	}
}
