using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using InfoPathEventHandlerAttribute = Microsoft.Office.Interop.InfoPath.SemiTrust.InfoPathEventHandlerAttribute;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// Decides whether a change of a bound node needs the server: a post-back runs
    /// rules, form code, calculations and validation, and renders the view again.
    /// </summary>
    class XSNManifestServerNodeWorker
    {
        /// <summary>
        /// Any server-side logic, or any expression of the view, depends on the node.
        /// </summary>
        public static bool isServerNode(View view, string nodeName)
        {
            Manifest manifest = view.Manifest;
            if (isConfigRefreshAfterUpdateNode(manifest, nodeName)
                || isCFVFileAdapterSourcePathNoe(manifest, nodeName)
                || isCodeNode(manifest, nodeName)
                || isRuleMatchNode(manifest, nodeName))
            {
                return true;
            }
            foreach (CalculatedField calculatedField in manifest.CalculatedFieldList)
            {
                if (calculatedField.isRelatedNode(nodeName))
                {
                    return true;
                }
            }
            foreach (ErrorCondition errorCondition in manifest.ErrorConditionList)
            {
                if (ExpressionUtil.exprContainingNode(errorCondition.Match, nodeName)
                    || ExpressionUtil.exprContainingNode(errorCondition.Expression, nodeName))
                {
                    return true;
                }
            }
            // the conditional formatting tests collected so far (the views are formatted in turn)
            // and the expression boxes and data-bound links of this view
            return exprListContainingNode(manifest.ConditionFormatTestList, nodeName)
                || exprListContainingNode(view.ExprBindingList, nodeName);
        }

        /// <summary>
        /// ObtaLioService.config lists the node under RefreshAfterUpdateNode.
        /// </summary>
        public static bool isConfigRefreshAfterUpdateNode(Manifest manifest, string nodeName)
        {
            return manifest.FormConfiguration.IsRefreshAfterUpdateNode(nodeName);
        }

        /// <summary>
        /// ObtaLioService.config names the node as the source path of a CFV file adapter.
        /// </summary>
        public static bool isCFVFileAdapterSourcePathNoe(Manifest manifest, string nodeName)
        {
            return manifest.FormConfiguration.IsCFVFileAdapterSourcePathNode(nodeName);
        }

        /// <summary>
        /// Script or managed form code handles events of the node.
        /// </summary>
        public static bool isCodeNode(Manifest manifest, string nodeName)
        {
            if (!ConfigUtil.EnableFormCodes)
            {
                return false;
            }
            ManagedAssembly managedAssembly = manifest.ManagedAssembly;
            if (manifest.ScriptSource == null && managedAssembly == null)
            {
                return false;
            }
            // xsf:domEventHandler@handlerObject: InfoPath 2003 script and managed code
            if (manifest.HandlerObjectList != null)
            {
                foreach (HandlerObject handlerObject in manifest.HandlerObjectList)
                {
                    if (ExpressionUtil.exprContainingNode(handlerObject.Match, nodeName))
                    {
                        return true;
                    }
                }
            }
            if (managedAssembly == null)
            {
                return false;
            }
            if (managedAssembly.ModelType != null)
            {
                foreach (MethodInfo method in managedAssembly.ModelType.GetMethods())
                {
                    foreach (object attribute in method.GetCustomAttributes(typeof(InfoPathEventHandlerAttribute), true))
                    {
                        string matchPath = ((InfoPathEventHandlerAttribute)attribute).MatchPath;
                        if (matchPath != null && ExpressionUtil.exprContainingNode(matchPath, nodeName))
                        {
                            return true;
                        }
                    }
                }
            }
            else if (managedAssembly.MainType != null)
            {
                // the proxy model: [Description("ObtaLio POM, EventType=Changed, MatchPath=/my:myFields/my:field1")]
                foreach (MethodInfo method in managedAssembly.MainType.GetMethods())
                {
                    if (!method.IsStatic)
                    {
                        continue;
                    }
                    foreach (object attribute in method.GetCustomAttributes(typeof(DescriptionAttribute), true))
                    {
                        string description = ((DescriptionAttribute)attribute).Description.Trim();
                        if (!description.StartsWith("ObtaLio POM"))
                        {
                            continue;
                        }
                        foreach (string entry in description.Split(','))
                        {
                            string[] pair = entry.Split('=');
                            if (pair.Length == 2 && pair[0].Trim().Equals("MatchPath")
                                && ExpressionUtil.exprContainingNode(pair[1].Trim(), nodeName))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A rule set of an xsf:domEventHandler matches the node (as FormRuleFieldWorker runs them).
        /// </summary>
        public static bool isRuleMatchNode(Manifest manifest, string nodeName)
        {
            foreach (DOMEventHandler domEventHandler in manifest.DomEventHandlerList)
            {
                if (ExpressionUtil.exprContainingNode(domEventHandler.Match, nodeName))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool exprListContainingNode(ArrayList exprList, string nodeName)
        {
            if (exprList != null)
            {
                foreach (string expr in exprList)
                {
                    if (ExpressionUtil.exprContainingNode(expr, nodeName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
