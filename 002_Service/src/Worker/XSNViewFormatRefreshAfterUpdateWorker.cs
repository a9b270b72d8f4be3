/*
 * Marks each bound element in a view's XSL with the kinds of logic that depend on its target node,
 * by writing concatenated JetConstant tags into the HTML_LOGIC_TAGS attribute. First it collects
 * select expressions from for-each and apply-templates elements, and from variables followed by a
 * for-each over a $ variable, and feeds them to the view's SDSInView checks along the way. Each
 * xd:binding is then matched against those expressions and against manifest lookups for config,
 * code and rule nodes.
 */
using System.Collections;
using System.Xml;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{

	class XSNViewFormatRefreshAfterUpdateWorker
	{
		public static void  formatRefreshAfterUpdate(View view)
		{
			string xslPrefix = view.XslPrefix;
			string xdPrefix = view.XdPrefix;
			ArrayList expressions = new ArrayList();
			
			XmlElement root = view.Doc.DocumentElement;
			string xp = "//" + NamespaceUtil.toFullName(xslPrefix, "for-each");
			XmlNodeList forEachNodes = DOMUtil.selectNodes(root, xp, 0, view.NsResolver);
			System.Collections.IEnumerator en = forEachNodes.GetEnumerator();
			while (en.MoveNext())
			{
				XmlElement forEachNode = (XmlElement) en.Current;
				System.String exprString = forEachNode.GetAttribute("select");
				expressions.Add(exprString);
				view.SDSInView.checkForeach(forEachNode, exprString);
			}
			xp = "//" + NamespaceUtil.toFullName(xslPrefix, "apply-templates");
			XmlNodeList applyTemplateNodes = DOMUtil.selectNodes(root, xp, 0, view.NsResolver);
			System.Collections.IEnumerator en2 = applyTemplateNodes.GetEnumerator();
			while (en2.MoveNext())
			{
				XmlElement applyTemplateNode = (XmlElement) en2.Current;
				System.String exprString = applyTemplateNode.GetAttribute("select");
				expressions.Add(exprString);
				view.SDSInView.checkBinding(exprString);
			}
			xp = "//" + NamespaceUtil.toFullName(xslPrefix, "variable");
			System.String forEachIndentify = NamespaceUtil.toFullName(xslPrefix, "for-each");
			XmlNodeList variabelNodes = DOMUtil.selectNodes(root, xp, 0, view.NsResolver);
			System.Collections.IEnumerator en3 = variabelNodes.GetEnumerator();
			while (en3.MoveNext())
			{
				XmlElement variableNode = (XmlElement) en3.Current;
				bool isContainsSubForEach = false;
				// All following siblings are scanned, not only the next one, and any for-each
				// there whose select starts with $ qualifies the variable.
				for (XmlNode sibling = variableNode.NextSibling; sibling != null; sibling = sibling.NextSibling)
				{
					if (sibling is XmlElement)
					{
						XmlElement siblingElement = (XmlElement) sibling;
						if (siblingElement.Name.Equals(forEachIndentify))
						{
							System.String exprString = siblingElement.GetAttribute("select");
							if (exprString.StartsWith("$"))
							{
								isContainsSubForEach = true;
							}
						}
					}
				}
				
				if (isContainsSubForEach)
				{
					System.String exprString = variableNode.GetAttribute("select");
					expressions.Add(exprString);
				}
			}
			// This runs after every expression has been gathered, so each binding is tested
			// against all of them regardless of document order.
			xp = "//@" + NamespaceUtil.toFullName(xdPrefix, "binding");
			XmlNodeList bindingNodes = DOMUtil.selectNodes(root, xp, 0, view.NsResolver);
			System.Collections.IEnumerator en4 = bindingNodes.GetEnumerator();
			while (en4.MoveNext())
			{
				XmlAttribute bindingNode = (XmlAttribute) en4.Current;
				System.String exprString = bindingNode.Value;
				view.SDSInView.checkBinding(exprString);
				System.String targetNodeName = ExpressionUtil.parseTargetNodeName(exprString);
				System.String logicTag = "";
				
				System.Collections.IEnumerator expr = expressions.GetEnumerator();
				while (expr.MoveNext())
				{
					if (ExpressionUtil.exprContainingNode((System.String) expr.Current, targetNodeName))
					{
						// Because of the break, the filter tag is added at most once, however many
						// expressions contain the node.
						logicTag += JetConstant.LOGIC_TAG_FILTER;
						break;
					}
				}
				
				if (XSNManifestServerNodeWorker.isConfigRefreshAfterUpdateNode(view.Manifest, targetNodeName))
				{
					logicTag += JetConstant.LOGIC_TAG_CONFIG;
				}
				
				// A node that satisfies both config checks gets the config tag twice, because each
				// check appends independently.
				if (XSNManifestServerNodeWorker.isCFVFileAdapterSourcePathNoe(view.Manifest, targetNodeName))
				{
					logicTag += JetConstant.LOGIC_TAG_CONFIG;
				}
				
				if (XSNManifestServerNodeWorker.isCodeNode(view.Manifest, targetNodeName))
				{
					logicTag += JetConstant.LOGIC_TAG_PROGRAM;
				}

				if( XSNManifestServerNodeWorker.isRuleMatchNode( view.Manifest, targetNodeName ) )
				{
					logicTag += JetConstant.LOGIC_TAG_RULE;
				}
				
				XmlElement formatNode = bindingNode.OwnerElement;
				// A binding with no dependent logic gets no attribute at all rather than an empty
				// one.
				if (logicTag.Length > 0)
				{
					formatNode.SetAttribute(JetConstant.HTML_LOGIC_TAGS, logicTag);
				}
			}
		}
	}
}
