/*
 * Reads every calculatedField element under calculations in the manifest document into
 * CalculatedField objects. It then links each field to the other fields whose expressions mention
 * its target node, and stores the list on the manifest. A field missing target, expression or
 * refresh stops the whole parse with an exception, so CalculatedFieldList is not assigned.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Summary description for XSNManifestCalculatedFieldParseWorker.
	/// </summary>
	internal class XSNManifestCalculatedFieldParseWorker
	{
		public static void parseCalculatedField(Manifest manifest)
		{	
			XmlElement root = manifest.Doc.DocumentElement;
            String xsfPrefix = manifest.XsfPrefix;
			ArrayList calculatedFieldList = new ArrayList();
			// The path is //calculations/calculatedField, with each name prefixed by the
			// manifest's xsf prefix through NamespaceUtil.toFullName.
			StringBuilder expressionPath = new StringBuilder();
				expressionPath.Append("//");
                    expressionPath.Append(NamespaceUtil.toFullName(xsfPrefix, "calculations"));
                expressionPath.Append("/");
                    expressionPath.Append(NamespaceUtil.toFullName(xsfPrefix, "calculatedField"));
			XmlNodeList calculatedFieldNodeList = DOMUtil.selectNodes(root,
				   expressionPath.ToString(), 0, manifest.NsResolver);
			foreach(XmlElement calculatedFieldEle in calculatedFieldNodeList)
			{
				CalculatedField calculatedField = new CalculatedField();
				
				String target = calculatedFieldEle.GetAttribute("target");
				// GetAttribute returns an empty string for a missing attribute, so the length test
				// rejects it. Codes XMCFP01 to XMCFP03 tell which attribute was absent.
				if(target == null || target.Length <= 0)
				{
					throw new ObtaLioException("No calculatedField target", "XMCFP01");
				}
				calculatedField.Target = target;
				calculatedField.TargetNodeName = ExpressionUtil.parseTargetNodeName(
								calculatedField.Target);
				
				String expression = calculatedFieldEle.GetAttribute("expression");
				if(expression == null || expression.Length <= 0)
				{
					throw new ObtaLioException("No calculatedField expression", "XMCFP02");
				}
				calculatedField.Expression = expression;

				String refresh = calculatedFieldEle.GetAttribute("refresh");
				if(refresh == null || refresh.Length <= 0)
				{
					throw new ObtaLioException("No calculatedField refresh", "XMCFP03");
				}
				calculatedField.Refresh = refresh;

				// Must come after Expression is set, because checkTargetSelf reads it.
				calculatedField.checkTargetSelf();
				calculatedFieldList.Add(calculatedField);
			}
			// This second pass runs once every field exists. For example, if A targets my:total
			// and B's expression uses my:total, then B lands in A's LinkList. Equals is reference
			// equality here, so a field never links to itself.
			foreach(CalculatedField calculatedField in calculatedFieldList)
			{
				ArrayList calculatedFieldLinkList = new ArrayList();
				foreach(CalculatedField otherCalculatedField in calculatedFieldList)
				{
					if(!otherCalculatedField.Equals(calculatedField)
						&& ExpressionUtil.exprContainingNode(otherCalculatedField.Expression, 
								calculatedField.TargetNodeName))
					{
						calculatedFieldLinkList.Add(otherCalculatedField);
					}
				}
				calculatedField.LinkList = calculatedFieldLinkList;
			}
			manifest.CalculatedFieldList = calculatedFieldList;
		}
	}
}
