/*
 * Rewrites XPath text in a view document: every select and test attribute in view.Doc has its
 * value replaced in place by ExpressionUtil.formatExpression.
 */
using System;
using System.Xml;

using BravoRo.Service.Util;
using BravoRo.Service.Entity;
using BravoRo.Service.XPath;

namespace BravoRo.Service.Worker
{
	internal class XSNViewFormatExprWorker
	{
        public static void formatExpr(View view)
        {
            // Returns at once when the runtime's major version is 2 or higher, so the rewrite runs
            // only on 1.x runtimes.
            if (Environment.Version.Major >= 2) return;

            XmlElement root = view.Doc.DocumentElement;
            XmlNodeList nodeList = DOMUtil.selectNodes(root, "//@select", 0, view.NsResolver);
            foreach (XmlAttribute attribute in nodeList)
            {
                attribute.Value = ExpressionUtil.formatExpression(attribute.Value);
            }
            nodeList = DOMUtil.selectNodes(root, "//@test",
                0, view.NsResolver);
            foreach (XmlAttribute attribute in nodeList)
            {
                attribute.Value = ExpressionUtil.formatExpression(attribute.Value);
            }
        }
	}
}
