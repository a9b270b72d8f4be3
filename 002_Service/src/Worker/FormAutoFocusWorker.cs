/*
 * Chooses the control to focus when a form view is built, updated or switched. The first select or
 * input element in document order that carries the view's control-id attribute is recorded as the
 * form's SelectTextNode, with its HTML id and control id.
 */
using System;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Summary description for FormAutoFocusWorker.
	/// </summary>
	internal class FormAutoFocusWorker
	{
		public FormAutoFocusWorker()
		{
		}
		
		public static void autoFocus(Form form)
		{
			if (!ConfigUtil.AutoFocus())
				return;

			// A control that has already been chosen is kept.
			if (form.SelectTextNode != null)
				return;

			if (form.Command.Equals(JetConstant.CMD_BUILD_BY_TEMPLATE) ||
				form.Command.Equals(JetConstant.CMD_BUILD_BY_XML) ||
				form.Command.Equals(JetConstant.CMD_BUILD_BY_PARAMETERS) ||
				form.Command.Equals(JetConstant.CMD_UPDATE_View) ||
				form.IsViewSwitched)
			{
				XmlAttribute ctrlAttr = selectControlAttr(form, form.HtmlDoc.DocumentElement);
				if (ctrlAttr != null)
				{
					XmlElement ctrlElement = ctrlAttr.OwnerElement;
					SelectTextNode textNode = new SelectTextNode();
					textNode.JetId = ctrlElement.GetAttribute(JetConstant.HTML_id);
					textNode.ControlId = ctrlAttr.Value;

					form.SelectTextNode = textNode;
				}
			}
		}

		/// <summary>
		/// Depth-first search that checks an element before its children. Tag names are
		/// lower-cased, so SELECT and INPUT also match. Returns null when no element in the subtree
		/// qualifies.
		/// </summary>
		private static XmlAttribute selectControlAttr(Form form, XmlElement element)
		{
			string tagName = element.Name.ToLower();
			if (tagName.Equals("select") ||
				tagName.Equals("input"))
			{
                XmlAttribute ctrlAttr = element.GetAttributeNode(NamespaceUtil.toFullName(form.View.XdPrefix, JetConstant.XD_CtrlId));
				if (ctrlAttr != null)
				{
					return ctrlAttr;
				}
			}

            foreach (XmlNode node in element.ChildNodes)
			{
                if (node is XmlElement)
				{
                    XmlAttribute ctrlAttr1 = selectControlAttr(form, (XmlElement) node);
					if (ctrlAttr1 != null)
					{
						return ctrlAttr1;
					}
				}
			}

			return null;
		}
	}
}
