/*
 * Rewrites the control spans of a view into form inputs. Each span with an xd xctname attribute
 * loses hideFocus and gets formatting from an enclosing font tag folded into its style. It then
 * becomes a password input, a rich-text area or a text input according to its control type. Lists,
 * sections, boxes and links keep their span, and multi-select list boxes are tied to their
 * XmlToEdit entry in the manifest.
 */
using System.Xml;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;
using System;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Summary description for XSNViewFormatSpanWorker.
	/// </summary>
	class XSNViewFormatSpanWorker
	{
		public static void formatSpan(View view)
		{
			XmlElement root = view.Doc.DocumentElement;			
			string xpath = "//span";	

			XmlNodeList spanNodeList = DOMUtil.selectNodes(root, xpath, 0, view.NsResolver);
			for(int i=0;i<spanNodeList.Count;i++)
			{
				XmlElement element = (XmlElement)spanNodeList[i];
				string xctName = element.GetAttribute(
					NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_xctname));
				if( xctName.Length > 0)
				{
					element.RemoveAttribute("hideFocus");
					InlineFont(element);
					//set type=password
					if(formatPasswordField(view, element))
					{
						// A password field is fully handled by formatPasswordField, so the type
						// checks below are skipped.
						continue;
					}
					if(xctName.Equals(JetConstant.XCT_RichText))
					{
						// With rich text enabled the span stays and becomes editable in place;
						// otherwise it is renamed to a textarea element.
						if(ConfigUtil.EnableRichText())
						{
							element.SetAttribute("contentEditable", "true");
						}
						else
						{
							element = DOMUtil.renameElementName(element, JetConstant.HTML_textarea);						
						}
					}
					else
					{
						if(xctName.Equals(JetConstant.XCT_multiselectlistbox))
						{
							formatMultiSelectListBox(view, element);
						}
						if(!xctName.Equals(JetConstant.XCT_multiselectlistbox)
							&& !xctName.Equals(JetConstant.XCT_combobox)
							&& !xctName.Equals(JetConstant.XCT_RepeatingSection)
							&& !xctName.Equals(JetConstant.XCT_BulletedList)
							&& !xctName.Equals(JetConstant.XCT_NumberedList)
							&& !xctName.Equals(JetConstant.XCT_PlainList)
							&& !xctName.Equals(JetConstant.XCT_ExpressionBox)
							&& !xctName.Equals(JetConstant.XCT_FileAttachment)
							&& !xctName.Equals(JetConstant.XCT_LayoutRegion)
							&& !xctName.Equals(JetConstant.XCT_HyperlinkBox)							
							&& !(xctName.ToLower().Equals(JetConstant.XCT_hyperlink))
							)
						{
							// Every type not excluded above, for example a plain text box, becomes
							// an input of type text.
							element = DOMUtil.renameElementName(element, "input");
							element.SetAttribute("type", "text");
						}
					}
					
				}
			}
		}

		private static void formatMultiSelectListBox(View view, XmlElement spanElement)
		{
			string refAttrValue = spanElement.GetAttribute(
				NamespaceUtil.toFullName(view.XdPrefix, "ref"));
			string ctrlIdAttrValue = spanElement.GetAttribute(
				NamespaceUtil.toFullName(view.XdPrefix, "CtrlId"));
			// If either xd:ref or xd:CtrlId is empty, the span is left as it is and no error is
			// raised.
			if(refAttrValue.Length > 0 && ctrlIdAttrValue.Length > 0)
			{
				string refValue = refAttrValue;
				// Each pass removes one leading "../" while two remain, and then every remaining
				// ".." is removed. For example, "../../../my:items/my:item" becomes
				// "../my:items/my:item" and then "/my:items/my:item". That result is compared with
				// the end of each XmlToEdit Item.
				if(refValue.StartsWith(".."))
				{
					while(refValue.StartsWith("../.."))
					{
						refValue = refValue.Substring(3);
					}
					refValue = refValue.Replace("..", "");
				}
				bool isFound = false;
				// Uses the first entry for the same view whose context is empty or equals this
				// CtrlId and whose Item ends with the reduced ref. That entry keeps the original
				// ref, and its name is written onto the span.
				foreach(XmlToEdit x in view.Manifest.XmlToEditList)
				{
					if(x.ViewContext.Length == 0 || x.ViewContext.Equals(ctrlIdAttrValue))
					{
						if(x.Item.EndsWith(refValue) && x.ViewName.Equals(view.Name))
						{
							x.MultiSelectListBoxRef = refAttrValue;
							spanElement.SetAttribute("xmlToEdit", x.Name);
							isFound = true;
							break;
						}
					}
				}
				if(!isFound)
				{
					// A multi-select box with no matching entry aborts formatting of the view with
					// error code XVFW01.
					throw new ObtaLioException("Cannot find the MultipleSelectListBox's XmlToEdit.", "XVFW01");
				}
				spanElement.SetAttribute("contextId", "{./@" + JetConstant.JetId + "}");
			}
		}

		private static void InlineFont(XmlElement spanElement)
		{
			XmlElement parent = spanElement.ParentNode as XmlElement;
			
			// Only a span directly inside a font element is changed, and the font element itself
			// stays in place. Sizes 1 to 7 map to xx-small through xx-large, other sizes add
			// nothing, and a strong grandparent adds bold.
			if(parent.Name.ToLower().Equals("font"))
			{
				string style = "";
				XmlElement grandParent = parent.ParentNode as XmlElement;
				if(grandParent.Name.ToLower().Equals("strong"))
				{
					style += ";FONT-WEIGHT:BOLD";
				}

				string size = parent.GetAttribute("size");
				if(size != null && size.Length > 0)
				{
					if(size.Equals("1"))
					{
						style += ";FONT-SIZE:xx-small";
					}
					else if(size.Equals("2"))
					{
						style += ";FONT-SIZE:x-small";
					}
					else if(size.Equals("3"))
					{
						style += ";FONT-SIZE:small";
					}
					else if(size.Equals("4"))
					{
						style += ";FONT-SIZE:medium";
					}
					else if(size.Equals("5"))
					{
						style += ";FONT-SIZE:large";
					}
					else if(size.Equals("6"))
					{
						style += ";FONT-SIZE:x-large";
					}
					else if(size.Equals("7"))
					{
						style += ";FONT-SIZE:xx-large";
					}
				}

				string face = parent.GetAttribute("face");
				if(face != null && face.Length > 0)
				{
					style += ";FONT-FAMILY:"+face;
				}

				//inline
				if(style.Length > 0)
				{
					// The new declarations go in front of any existing style, so the span's own
					// declarations come later and win on conflict. For example, size 3, face Arial
					// and an existing "COLOR:red" give
					// ";FONT-SIZE:small;FONT-FAMILY:Arial;COLOR:red".
					style += ";";
					string styleAttr = spanElement.GetAttribute("style");
					if(styleAttr != null && styleAttr.Length > 0)
					{
						styleAttr = style + styleAttr;
					}
					else
					{
						styleAttr = style;
					}                    
					spanElement.SetAttribute("style", styleAttr);
				}
			}
		}

		/// <summary>
		/// Returns true only after renaming the span to a password input, which happens when its
		/// binding is non-empty and the form configuration lists that binding.
		/// </summary>
		private static bool formatPasswordField(View view, XmlElement spanElement)
		{
			string bindingAttrName = NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_binding);
			string bindingAttrValue = spanElement.GetAttribute(bindingAttrName);
			if(bindingAttrValue != null && bindingAttrValue.Length > 0
				&& 
				view.Manifest.FormConfiguration.IsPasswordField(bindingAttrValue))
			{
				spanElement = DOMUtil.renameElementName(spanElement, "input");
				spanElement.SetAttribute("type", "password");
				return true;
			}
			return false;
		}

	}
}
