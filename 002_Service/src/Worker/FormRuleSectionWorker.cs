/*
 * Runs a handler's rule set after an element is inserted. The new element is marked with a fixed
 * JetId, and each enabled rule's query XSLT is run. When the result's field for that mark is true,
 * the rule's actions run: show a fixed or computed message, assign a value with cascading updates,
 * run a main or named data query, or submit through a web service, WebDAV or email adapter.
 * findRuleSet looks up a rule button's rule set in the current view.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.EscapeRule;

namespace BravoRo.Service.Worker
{
	class FormRuleSectionWorker
	{
	    //______________________________________________________________________
	    
		public static void runRule(Form form, DOMEventHandler handler, XmlElement insertedElement) {

			string markName;

			markName = "InsertedElementId";
			// The mark overwrites the element's JetId and is not restored in this method. The
			// query results find their fields by this mark.
			insertedElement.SetAttribute(JetConstant.JetId, markName);

			foreach(Rule rule in handler.RuleSet.RuleList) {
			    if(rule.Enabled) {
                    XmlDocument queryDoc = QueryXsltRunner.runXslt(form, rule.QueryXslt);
                    if(QueryXsltResultUtil.isFieldElementTextIsTrue(queryDoc, markName)) {
                        foreach(RuleAction action in rule.RuleActionList) {
                            if(action.RuleActionType.Equals(RuleAction.iDialogBoxMessage)) {
                                form.ModalMessageList.Add(action.DialogBoxMessage);
                            } else if(action.RuleActionType.Equals(RuleAction.iDialogBoxExpression)) {
                                XmlDocument queryDoc2 = QueryXsltRunner.runXslt(form, action.QueryXslt);
                                XmlElement element = QueryXsltResultUtil.findFieldElementByJetId(queryDoc2, markName);
                                if(element != null) {
									string message2 = element.InnerText;
									form.ModalMessageList.Add(message2);
                                }
                            } else if(action.RuleActionType.Equals(RuleAction.iAssignment)) {
								// Target nodes are selected relative to the inserted element.
								XmlNodeList assignmentNodeList = ExtGetDOMSelector.selectNodes(form, insertedElement, action.AssignmentTargetField, 0, form.XmlNsResolver);
								if(assignmentNodeList != null && assignmentNodeList.Count > 0) {
									
								    string valueNeedToAssign = null;
	                                string assignmentExp = action.AssignmentExpression.Trim();
	                                // A value wrapped in double quotes is taken literally: "Yes"
	                                // assigns Yes. A lone quote character has length 1 and is kept
	                                // as it is. Anything else is evaluated through the action's
	                                // query XSLT.
	                                if(assignmentExp.StartsWith("\"") && assignmentExp.EndsWith("\"")) {
	                                    if(assignmentExp.Length > 1) {
	                                        valueNeedToAssign = assignmentExp.Substring(1, assignmentExp.Length - 2);
	                                    } else {
	                                        valueNeedToAssign = assignmentExp;
	                                    }
	                                } else {
	                                    XmlDocument queryDoc2 = QueryXsltRunner.runXslt(form, action.QueryXslt);
	                                    XmlElement element = QueryXsltResultUtil.findFieldElementByJetId(queryDoc2, markName);
	                                    if(element != null) {
	                                        valueNeedToAssign = element.InnerText;
	                                    } 
	                                }
	                                if(valueNeedToAssign != null) {
										foreach(XmlNode needToAssignNode in assignmentNodeList) {
											// The cascade runs only when setNodeValue returns
											// true. It covers the xsi:nil check, the updated-id
											// record, the field value, field rules, calculated
											// fields and the after-change code.
											if(DOMUtil.setNodeValue(needToAssignNode, valueNeedToAssign)) {
												SchemaPSVI.checkXsiNil(form, needToAssignNode);
												
												FormUtil.addUpdatedNodeId(form, needToAssignNode);
												FormUtil.updateFieldValue(form, needToAssignNode);
										
												DOMUtil.getNodePath(needToAssignNode);
												string needToAssignNodeId = DOMUtil.getNodeJetId(needToAssignNode);
												if(needToAssignNodeId != null) {
													// Field rules need a JetId, so nodes without one
													// skip them.
													FormRuleFieldWorker.runRule(form, needToAssignNode, needToAssignNodeId, new ArrayList());
												}
												
												FormCalculatedFieldWorker.calculateValueNode(form, needToAssignNode);
												FormCodeDispatchWorker.OnValueNodeAfterChange(form, needToAssignNode);
											}
										}
                                	}
								}

                            } else if(action.RuleActionType.Equals(RuleAction.iQueryAction)) {
                                string mainSectionViewName = ManifestUtil.getQueryName(form.Manifest);
                                // Naming the main query's data object runs the full form query.
                                // Any other name loads that data object alone.
                                if(mainSectionViewName != null && mainSectionViewName.Equals(action.QueryDataObjectName)) {
                                    FormDataQueryWorker.query(form);
                                } else {
                                    FormDataLoadWorker.loadDataObjectByName(form, action.QueryDataObjectName);
                                    
                                }
                            } else if(action.RuleActionType.Equals(RuleAction.iSubmitAction)) {
								string invokedObjec="";
								// Submit failures are caught and become a modal message holding
								// the error text plus the service URL or adapter name. Adapters of
								// other types do nothing.
								try {
									if(action.SubmitDataAdapter is DataWSAdapter) {
										DataWSAdapter dataAdapter = (DataWSAdapter)action.SubmitDataAdapter;
										invokedObjec = dataAdapter.ServiceUrl;
										DataObjectWSSubmitWorker.submitDoc(form, dataAdapter);
									} else if(action.SubmitDataAdapter is DataDavAdapter) {
										DataDavAdapter dataAdapter = (DataDavAdapter)action.SubmitDataAdapter;
										invokedObjec = dataAdapter.Name;
										DataObjectDavSubmitWorker.submitDoc(form, dataAdapter);
									} else  if(action.SubmitDataAdapter is DataEmailAdapter) {
										DataEmailAdapter dataAdapter = (DataEmailAdapter)action.SubmitDataAdapter;
										invokedObjec = dataAdapter.Name;
										DataObjectEmailSubmitWorker.submitDoc(form, dataAdapter);
									}
								} catch(Exception e) {
									FormUtil.addModalMessage(form, MessageUtil.Error2Submit() + invokedObjec, e, action.SubmitDataAdapter is DataWSAdapter);
								}
                            }

                        }
                        // ExitRuleSet is checked only for a rule whose condition was true.
                        if(rule.ExitRuleSet)
                            break;
                    }
			    }

			}

		}

		//______________________________________________________________________
		
		private static RuleSet findRuleSet(Form form, string ruleButtonName) {
            View currentView = form.Manifest.getView(form.ViewId);
            // A missing view throws. A missing button returns null, and the first button with a
            // matching name wins.
            if(currentView == null) {
                throw new ObtaLioException("no view " + form.ViewId + "", "FRBW01");
            }
            foreach(RuleButton ruleButton in currentView.RuleButtonList) {
                if(ruleButton.ButtonName.Equals(ruleButtonName)) {
                    return ruleButton.RuleSet;
                }
            }
            return null;
		}
	    
		//______________________________________________________________________

	}
}
