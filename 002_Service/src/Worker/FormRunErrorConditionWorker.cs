/*
 * Evaluates each error condition in the manifest by running its query XSLT and reading the
 * /result/field elements. Every field whose text is "true" (ignoring case and surrounding spaces)
 * adds a FieldError for the node it names, with the short and long messages joined by a blank
 * line. In addition, the first "modal" condition that flags the field whose value just changed
 * sets form.ErrCondValiModalMessage.
 */
using System;
using System.Collections;
using System.Xml;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker {
    /// <summary>
    /// Summary description for FormRunErrorConditionWorker.
    /// </summary>
    internal class FormRunErrorConditionWorker {
        public static void runErrorCondition(Form form) {
            bool firstErrorCondModalMessage = true;
            // Without a ValueChangeId there is no changed field to match, so the modal message is
            // disabled from the start.
            if (form.ValueChangeId == null) {
                firstErrorCondModalMessage = false;
            }
            XmlElement rootElement = form.XmlDoc.DocumentElement;
            ArrayList errorConditionList = form.Manifest.ErrorConditionList;
            foreach (ErrorCondition errorCondition in errorConditionList) {
                XmlDocument queryDoc = QueryXsltRunner.runXslt(form, errorCondition.QueryXslt);
                XmlNodeList result = queryDoc.SelectNodes("/result/field");
                if (result.Count > 0) {
                    foreach (XmlElement field in result) {
                        if (field.InnerText.Trim().ToLower().Equals("true")) {
                            string jetId = field.GetAttribute(JetConstant.JetId);
                            string attributeName = field.GetAttribute(JetConstant.AttributeName);
                            string returnId = null;
                            // Attribute targets are addressed as jet id, "@", attribute name, e.g.
                            // "_0_1_item@type". GetAttribute returns "" when the attribute is
                            // absent, so the plain element id is used then.
                            if (attributeName != null && attributeName.Length > 0) {
                                returnId = jetId + "@" + attributeName;
                            } else {
                                returnId = jetId;
                            }
                            
                            XmlNode node = DOMUtil.findNodeByJetId(form, returnId);

                            form.FieldErrorList.Add(new FieldError(FieldError.ConditionError, node, returnId, errorCondition.ShortMessage + "\n\n" + errorCondition.ErrorMessage));
                            if (firstErrorCondModalMessage && errorCondition.Type.Equals("modal") && returnId.Equals(form.ValueChangeId)) {
                                form.ErrCondValiModalMessage = errorCondition.ShortMessage + "\n\n" + errorCondition.ErrorMessage;
                                // Clearing the flag keeps later matches from replacing the first
                                // modal message.
                                firstErrorCondModalMessage = false;
                            }
                        }
                    }
                }
            }
        }
    }
}
