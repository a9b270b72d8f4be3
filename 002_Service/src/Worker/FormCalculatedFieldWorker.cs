/*
 * Recomputes the calculated fields declared in the form manifest and writes the results into the
 * form's XML. calculateField is the general pass run for each command. calculateValueNode,
 * calculateDataSource and calculateStructureNode rerun only the OnChange fields whose expression
 * mentions a changed node or data source. All of them go through runCalculate, which follows each
 * field's LinkList recursively, and through calculate, which runs the field's query XSLT, applies
 * each result to the node carrying the matching jet id, and then triggers rules, code handlers and
 * field-value updates for that node.
 */
namespace BravoRo.Service.Worker
{
    using System;
    using System.Xml;
    using BravoRo.Service.Entity;
    using BravoRo.Service.Util;
    using System.Collections;

    internal class FormCalculatedFieldWorker
    {
        public static void calculateField(Form form)
        {
            if (!needCalculate(form))
            {
                return;
            }

            ArrayList calculatedFields = form.Manifest.CalculatedFieldList;
            foreach (CalculatedField calcField in calculatedFields)
            {
                // OnInit fields are recomputed on every command that passes needCalculate;
                // runCalculate lets them through only for the build-by-template command because
                // isInit is false here.
                if (calcField.Refresh.Equals(CalculatedField.OnInit))
                {
                    runCalculate(form, calcField, null, new ArrayList(), false);
                }
                else if (calcField.Refresh.Equals(CalculatedField.OnChange))
                {
                    // The three OnChange tests are independent, so a field matching more than one
                    // of them is computed once per match in the same call.
                    if (form.Command.Equals(JetConstant.CMD_BUILD_BY_TEMPLATE))
                    {
                        runCalculate(form, calcField, null, new ArrayList(), false);
                    }

                    if (form.Command.Equals(JetConstant.CMD_BUILD_BY_XML)
                        && calcField.exprContainsNameTest(form))
                    {
                        runCalculate(form, calcField, null, new ArrayList(), false);
                    }

                    // The update id parameter names the node just edited; its node name selects
                    // which OnChange fields depend on it.
                    string updateId = form.ParamTable[JetConstant.XDOC_PARAM_UPDATE_ID] as string;
                    if (updateId != null && updateId.Length > 0)
                    {
                        string nodeName = FieldUtil.getJetIdNodeName(updateId);
                        if (calcField.isRelatedNode(nodeName))
                        {
                            runCalculate(form, calcField, null, new ArrayList(), false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 当执行CMD_BUILD_BY_PARAMETERS命令时，不需要进行计算Rule
        /// 因为CMD_BUILD_BY_PARAMETERS之前，已经执行过，这个命令执行时，
        /// 没有重新塞入XML数据
        /// CMD_UPDATE_View也不需要进行计算
        /// </summary>
        private static bool needCalculate(Form form)
        {
            if (form.Command.Equals(JetConstant.CMD_BUILD_BY_PARAMETERS))
            {
                return false;
            }
            if (form.Command.Equals(JetConstant.CMD_UPDATE_View))
            {
                return false;
            }
            return true;
        }

        public static void runCalculate(Form form, CalculatedField calcField,string targetId,
            ArrayList runnedList, bool isInit)
        {
            // OnInit fields are skipped unless the caller marks the run as initial or the form is
            // being built from its template.
            if (calcField.Refresh.Equals(CalculatedField.OnInit) && !isInit
                && !form.Command.Equals(JetConstant.CMD_BUILD_BY_TEMPLATE))
            {
                return;
            }
            // runnedList is shared by the whole link chain started by one top-level call, and
            // FormUtil.isOutOfLimits consults it before each further field runs.
            if (FormUtil.isOutOfLimits(runnedList, calcField))
            {
                return;
            }

            calculate(form, calcField, targetId);
            // The field is recorded only after it has been calculated, then its linked fields run
            // with the same list, targetId and isInit.
            runnedList.Add(calcField);
            foreach (CalculatedField linkField in calcField.LinkList)
            {
                runCalculate(form, linkField,targetId,runnedList,isInit);
            }
        }
        private static void calculate(Form form, CalculatedField calcField, string targetId)
        {
            // A null XSLT result means nothing is written for this field.
            XmlDocument resultDoc = QueryXsltRunner.runXslt(form, calcField.QueryXslt);
            if (resultDoc != null)
            {
                form.Logger.LogUpdate(null);
                XmlElement root = resultDoc.DocumentElement;
                // Each /result/field element names a target by jet id and, optionally, an
                // attribute name, and its text is the new value.
                XmlNodeList fields = root.SelectNodes("/result/field");

                string jetId;
                string attributeName;
                string value;
                foreach (XmlElement field in fields)
                {
                    jetId = field.GetAttribute(JetConstant.JetId);
                    attributeName = field.GetAttribute(JetConstant.AttributeName);
                    value = field.InnerText;
                    try
                    {
                        XmlElement node = DOMUtil.selectANode(form.XmlDoc.DocumentElement,
                            "//*[@"+JetConstant.JetId+"='"+jetId+"']",form.XmlNsResolver) as XmlElement;
                        if (node != null)
                        {
                            //结果Doc中的"/result/field/@"+JetConstant.JetId+"的串值可能的形式：
                            //1: abc  2: abc@pattern
                            string targetIdValue = null;
                            if (attributeName != null && attributeName.Length > 0)
                            {
                                // For jet id f12 and attribute title the combined id is f12@title;
                                // without an attribute it is just f12.
                                targetIdValue = jetId + "@" + attributeName;
                            }
                            else
                            {
                                targetIdValue = jetId;
                            }
                            // When a targetId is given, only the result for that exact node (or
                            // node@attribute) is applied and the others are skipped.
                            if (targetId != null && !targetId.Equals(targetIdValue))
                            {
                                continue;
                            }

                            XmlNode updatedNode = null;
                            if (attributeName != null && attributeName.Length > 0)
                            {
                                node.SetAttribute(attributeName, value);
                                updatedNode = node.GetAttributeNode(attributeName);
                            }
                            else
                            {
                                // Element targets have their text replaced and their xsi:nil state
                                // checked through SchemaPSVI afterwards.
                                DOMUtil.resetText(node,value);
                                updatedNode = node;

                                SchemaPSVI.checkXsiNil(form, node);
                            }

                            // After the write, the id is recorded as updated, rules and
                            // after-change code handlers run on the updated node, and the form's
                            // field value is updated.
                            FormUtil.addUpdatedNodeId(form, targetIdValue);

                            string xpath = DOMUtil.getNodePath(updatedNode);

                            FormRuleFieldWorker.runRule(form, updatedNode);
                            FormCodeDispatchWorker.OnValueNodeAfterChange(form, updatedNode);
                            FormUtil.updateFieldValue(form, targetIdValue, value);
                        }
                    }catch(Exception)
                    {
                    }
                }
            }
        }

        public static void calculateValueNode(Form form, XmlNode valueNode)
        {
            // A null node or a manifest without calculated fields is a no-op.
            if (valueNode == null || form.Manifest.CalculatedFieldList == null)
            {
                return;
            }

            ArrayList calculatedFields = form.Manifest.CalculatedFieldList;
            // Dependent fields are found by matching this XPath name inside each OnChange field's
            // expression.
            string nodeName = DOMUtil.getNodeXPathName(valueNode);
            foreach (CalculatedField calcField in calculatedFields)
            {
                if (calcField.Refresh.Equals(CalculatedField.OnChange)
                    && ExpressionUtil.exprContainingNode(calcField.Expression,nodeName))
                {
                    runCalculate(form,calcField,null,new ArrayList(),false);
                }
            }
        }

        public static void calculateDataSource(Form form, string dsName)
        {
            // Same as calculateValueNode but keyed by a data source name referenced in the
            // expression.
            ArrayList calculatedFields = form.Manifest.CalculatedFieldList;
            foreach (CalculatedField calcField in calculatedFields)
            {
                if (calcField.Refresh.Equals(CalculatedField.OnChange)
                    && ExpressionUtil.exprContainingDataSource(calcField.Expression, dsName))
                {
                    runCalculate(form, calcField, null, new ArrayList(), false);
                }
            }
        }
        public static void calculateStructureNode(Form form, XmlNode structureNode)
        {
            if (structureNode == null || form.Manifest.CalculatedFieldList == null)
            {
                return;
            }

            ArrayList calculatedFields = form.Manifest.CalculatedFieldList;

            string nodeName = DOMUtil.getNodeXPathName(structureNode);
            foreach (CalculatedField calcField in calculatedFields)
            {
                if (calcField.Refresh.Equals(CalculatedField.OnChange)
                    && ExpressionUtil.exprContainingNode(calcField.Expression,nodeName))
                {
                    runCalculate(form, calcField, null, new ArrayList(), false);
                }
            }

            //if the structure's child elements has target, run it
            if (structureNode.ParentNode != null)
            {
                // Collects every descendant node plus the attributes of the structure node and its
                // descendants, so calculated targets inside a newly added structure are found.
                XmlNodeList childElements = structureNode.SelectNodes(".//node() | .//@*");
                if (childElements.Count > 0)
                {
                    // The field list is rebuilt from the XML before matching, so nodes inside the
                    // new structure are taken into account.
                    FormBuildFieldListByXMLDocWorker.buildFieldListByXMLDoc(form, true);
                    foreach (XmlNode node in childElements)
                    {
                        // Only elements and attributes still in the document are considered; text
                        // and other nodes are skipped.
                        if ((node is XmlElement || node is XmlAttribute) && DOMUtil.isInDocument(node))
                        {
                            string xpath = DOMUtil.getNodePath(node);
                            foreach (CalculatedField calcField in form.Manifest.CalculatedFieldList)
                            {
                                // A field targets this node when its Target equals the node's
                                // path; the node's jet id then limits calculate to writing just
                                // this node.
                                if (calcField.Target.Equals(xpath))
                                {
                                    string targetId = DOMUtil.getNodeJetId(node);
                                    if (calcField.Refresh.Equals(CalculatedField.OnChange))
                                    {
                                        runCalculate(form, calcField, targetId, new ArrayList(), false);
                                    }
                                    else
                                    {
                                        // Non-OnChange fields run with isInit true, so OnInit
                                        // fields are also computed for the newly added nodes.
                                        runCalculate(form, calcField, targetId, new ArrayList(), true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
