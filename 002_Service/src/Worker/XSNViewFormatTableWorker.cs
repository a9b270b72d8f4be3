/*
 * Prepares repeating tables in a view's document. For each element whose attribute named by
 * XD_xctname is RepeatingTable or repeatingtable, every descendant xsl:for-each has its select
 * turned into a binding that becomes the id of each tr beneath it, and the test of an xsl:if found
 * under that for-each is appended to the manifest's ConditionFormatTestList.
 */
using System;
using System.Collections;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker {
	class XSNViewFormatTableWorker {

		public static void formatTable(View view) {
			XmlElement docElem = view.Doc.DocumentElement;
			String xdTable = NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_xctname);
			String xslIf = NamespaceUtil.toFullName(view.XslPrefix, "if");
			String xpathRepeatingTable = "//*[@" + xdTable + "='RepeatingTable' or @" + xdTable + "='repeatingtable']";
			String xpathForeach = ".//" + NamespaceUtil.toFullName(view.XslPrefix, "for-each");
			XmlNodeList nodeList = DOMUtil.selectNodes(docElem, xpathRepeatingTable, 0, view.NsResolver);
			foreach (XmlNode node in nodeList) {
				XmlNodeList foreachList = DOMUtil.selectNodes(node, xpathForeach, 0, view.NsResolver);
				foreach (XmlElement foreachElem in foreachList) {
					String select = getForeachSelectBinding(view, foreachElem);
					//set the all the tr to one prperties: Id => for-each select
					XmlNodeList trList = foreachElem.SelectNodes(".//tr");
					foreach (XmlElement tr in trList) {
						tr.SetAttribute(JetConstant.HTML_id, select);
					}
					//xsl:if
					XmlElement xsltIfElem = (XmlElement)DOMUtil.selectANode(foreachElem, xslIf, view.NsResolver);
					if (xsltIfElem != null) {
						String attrValue = xsltIfElem.GetAttribute("test");
						// The list is created on first use, so a view with no such test leaves it
						// as it was.
						if (view.Manifest.ConditionFormatTestList == null) {
							view.Manifest.ConditionFormatTestList = new ArrayList();
						}
						view.Manifest.ConditionFormatTestList.Add(attrValue);
					}
				}
			}
		}

		/// <summary>
		/// A missing or empty select attribute reads as an empty string and throws ObtaLioException
		/// with code XVFT01, stopping formatTable after earlier tr elements were already changed.
		/// </summary>
		private static String getForeachSelectBinding(View view, XmlElement foreachElement) {
			String select = foreachElement.GetAttribute("select");
			if (select.Length <= 0) {
				throw new ObtaLioException("for-each no attribute select", "XVFT01");
			}
			String binding = DOMUtil.getSectionBindingExpr(view, select);
			return binding;
		}

	}
}
