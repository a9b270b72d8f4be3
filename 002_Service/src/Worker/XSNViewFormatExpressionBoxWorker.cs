/*
 * Collects the expression of every expression-box control in a view and tags each box with a
 * numbered HTML id. Boxes are found by their xd xctname attribute. The expression comes from the
 * select attribute of the first descendant xsl value-of, or from the xd binding attribute when
 * there is none.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Summary description for XSNViewFormatExpressionBoxWorker.
	/// </summary>
	class XSNViewFormatExpressionBoxWorker
	{
		public static void formatExpressionBox(View view)
		{
			XmlElement root = view.Doc.DocumentElement;
			string prefix = view.XdPrefix;
			StringBuilder sb = new StringBuilder();
			sb.Append("//*[@");
			sb.Append(NamespaceUtil.toFullName(prefix, JetConstant.XD_xctname));
			sb.Append("='" + JetConstant.XCT_ExpressionBox + "']");  
			string xslPrefix = view.XslPrefix;
			string elementToEval = ".//" + NamespaceUtil.toFullName(xslPrefix, "value-of");			
			string bindingAttrName = NamespaceUtil.toFullName(prefix, JetConstant.XD_binding);
			XmlNodeList expressionBoxNodeList = DOMUtil.selectNodes(
				root, sb.ToString(), 0, view.NsResolver);
			string valueSelectValue;
			foreach(XmlElement elem in expressionBoxNodeList)
			{                
				valueSelectValue = null;
				XmlElement valueOfElement = (XmlElement)DOMUtil.selectANode(elem, elementToEval, view.NsResolver);
				if(valueOfElement != null)
				{
					valueSelectValue = valueOfElement.GetAttribute("select");
				}
				else
				{
					valueSelectValue = elem.GetAttribute(bindingAttrName);
				}
				// A box with no expression gets no id and takes no number. GetAttribute returns an
				// empty string when the attribute is missing.
				if(valueSelectValue != null && valueSelectValue.Length > 0)
				{
					if(view.ExprBindingList == null)
					{
						view.ExprBindingList = new ArrayList();
					}
					view.ExprBindingList.Add(valueSelectValue);
					// The number is the list count after adding, so id suffix n points at
					// ExprBindingList[n-1]. If the list already held entries, numbering continues
					// after them.
					elem.SetAttribute(JetConstant.HTML_id, 
						JetConstant.ObtaLioExprBox + view.ExprBindingList.Count);
				}
			}
		}
	}
}
