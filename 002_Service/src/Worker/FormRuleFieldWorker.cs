/*
 * Runs the rules attached to a changed XML node of a form and carries out their actions. For each
 * DOM event handler whose match expression mentions the changed node's name, every enabled rule's
 * condition query runs, and the rule's actions run only if that query is true for the changed
 * node's jet id. The actions can queue modal messages, assign values to target nodes, run a query
 * or data load, submit through an adapter, set the URL of a new form, or change a file adapter's
 * URL. An assignment that changes a node calls runRule again for that node, passing the same
 * runnedList, so a whole cascade shares one counter that JetConstant.MAX_LOOP_COUNT caps.
 */
using System;
using System.Collections;
using System.Xml;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// To run rule for fields.
	/// </summary>
	class FormRuleFieldWorker
	{
		public static void runRule(Form form)
		{
			// Uses the node recorded as the form's last value change as the starting point of the
			// cascade.
			runRule(form, form.ValueChangeNode);
		}
				
		public static void runRule(Form form, XmlNode changedNode)
		{
			string changedNodeId = DOMUtil.getNodeJetId(changedNode);
			// A node without a jet id cannot be matched against the per-field query results, so no
			// rule runs for it.
			if (changedNodeId == null) return;
			// A fresh list starts the assignment count for this whole cascade; nested calls add to
			// it.
			runRule(form, changedNode, changedNodeId, new ArrayList());
		}

		public static void runRule(Form form, XmlNode changedNode, string changedNodeId, ArrayList runnedList)
		{
			XmlDocument xmlDoc = form.XmlDoc;
			XmlElement xmlRoot = xmlDoc.DocumentElement;
			ArrayList domEventHandlerList = form.Manifest.DomEventHandlerList;
			foreach (DOMEventHandler domEventHandler in domEventHandlerList) 
			{
				// Only the changed node's name is tested against the handler's match expression,
				// not its full path.
				if (ExpressionUtil.exprContainingNode(domEventHandler.Match, changedNode.Name))
				{
					foreach (Rule rule in domEventHandler.RuleSet.RuleList) 
					{			
						if (rule.Enabled) 
						{											
							// The condition query was built as not(not(condition)), so the result
							// holds a true or false text per field element; the next line picks
							// the element carrying the changed node's id.
							XmlDocument ruleResult = QueryXsltRunner.runXslt(form, rule.QueryXslt);
							if (QueryXsltResultUtil.isFieldElementTextIsTrue(ruleResult, changedNodeId))
							{
								form.Logger.LogUpdate(null);							
								foreach(RuleAction ruleAction  in rule.RuleActionList)
								{
									if (ruleAction.RuleActionType == RuleAction.iDialogBoxMessage)
									{						
										form.ModalMessageList.Add(ruleAction.DialogBoxMessage);
									} 
									else if (ruleAction.RuleActionType == RuleAction.iDialogBoxExpression)
									{										
										XmlDocument dialogBoxResult = QueryXsltRunner.runXslt(form, ruleAction.QueryXslt);
										XmlElement dialogBoxElement = QueryXsltResultUtil.findFieldElementByJetId(dialogBoxResult, changedNodeId);
										if (dialogBoxElement != null) 
										{
											string dialogBox = dialogBoxElement.InnerText;
											form.ModalMessageList.Add(dialogBox);
										}
									}
									else if (ruleAction.RuleActionType == RuleAction.iAssignment)
									{
										// Target nodes are selected relative to the changed node;
										// if none are found, the assignment does nothing and is
										// not counted.
										XmlNodeList nodes = ExtGetDOMSelector.selectNodes(form, changedNode, ruleAction.AssignmentTargetField, 0, form.XmlNsResolver);

										if (nodes != null && nodes.Count > 0) 
										{
											string result = null;
											string asgnExpr = ruleAction.AssignmentExpression.Trim();
											// A quoted literal is used as is without running a
											// query. For example, "abc" (length 5) becomes
											// Substring(1, 3) = abc, and "" becomes an empty
											// string. A lone quote character has length 1 and is
											// kept whole.
											if (asgnExpr.StartsWith("\"") && asgnExpr.EndsWith("\"")) 
											{
												if (asgnExpr.Length > 1)
												{
													result = asgnExpr.Substring(1, asgnExpr.Length - 2);
												}
												else 
												{
													result = asgnExpr;
												}
											}
											else 
											{
												// Otherwise the assignment's query result is used;
												// if it has no element for the changed node's id,
												// result stays null and nothing is assigned.
												XmlDocument asgnResult = QueryXsltRunner.runXslt(form, ruleAction.QueryXslt);
												XmlElement asgnElement = QueryXsltResultUtil.findFieldElementByJetId(asgnResult, changedNodeId);
												if (asgnElement != null) 
												{
													result = asgnElement.InnerText;
												}
											}																	
											
											if (result != null) 
											{
												// The action is recorded once, however many target
												// nodes it writes, and this count is what limits
												// recursion.
												runnedList.Add(ruleAction);

												foreach (XmlNode node in nodes) 
												{
													// The follow-up work runs only when setNodeValue
													// returns true.
													if (DOMUtil.setNodeValue(node, result)) 
													{
														SchemaPSVI.checkXsiNil(form, node);															
														FormUtil.addUpdatedNodeId(form, node);
														FormUtil.updateFieldValue(form, node);																												

														string nodePath = DOMUtil.getNodePath(node);														
														string nodeId = DOMUtil.getNodeJetId(node);
														// Rules triggered by this node run before its
														// calculated fields and after-change code. Once
														// runnedList reaches MAX_LOOP_COUNT entries, values
														// are still set, but no further rules are triggered.
														if (nodeId != null && runnedList.Count < JetConstant.MAX_LOOP_COUNT)
														{															
															runRule(form, node, nodeId, runnedList);
														}

														FormCalculatedFieldWorker.calculateValueNode(form, node);

														FormCodeDispatchWorker.OnValueNodeAfterChange(form, node);														
													}
												}
											}
										}
									}
									else if (ruleAction.RuleActionType == RuleAction.iQueryAction)
									{
										// If the named data object is the manifest's main query,
										// the main query runs; any other name is loaded as a
										// secondary data object.
										string queryName = ManifestUtil.getQueryName(form.Manifest);
										if (queryName != null && queryName.Equals(ruleAction.QueryDataObjectName)) 
										{
											FormDataQueryWorker.query(form);
										} 
										else 
										{										
											FormDataLoadWorker.loadDataObjectByName(form, ruleAction.QueryDataObjectName);
										}
									} 
									else if (ruleAction.RuleActionType == RuleAction.iSubmitAction)
									{									
										// Stays empty when the adapter is of none of the three
										// kinds, or when the failure occurs before a name is read;
										// it is then appended to the error message as an empty
										// string.
										string dataAdapterNname = "";											
										try
										{
											if (ruleAction.SubmitDataAdapter is DataWSAdapter)
											{
												DataWSAdapter dataWSAdapter = (DataWSAdapter)ruleAction.SubmitDataAdapter;
												dataAdapterNname = dataWSAdapter.ServiceUrl;
												DataObjectWSSubmitWorker.submitDoc(form, dataWSAdapter);											
											} 
											else if (ruleAction.SubmitDataAdapter is DataDavAdapter)
											{
												DataDavAdapter davAdapter = (DataDavAdapter)ruleAction.SubmitDataAdapter;
												dataAdapterNname = davAdapter.Name;
												DataObjectDavSubmitWorker.submitDoc(form, davAdapter);
											} 
											else if (ruleAction.SubmitDataAdapter is DataEmailAdapter)
											{
												DataEmailAdapter emailAdapter = (DataEmailAdapter)ruleAction.SubmitDataAdapter;
												dataAdapterNname = emailAdapter.Name;
												DataObjectEmailSubmitWorker.submitDoc(form, emailAdapter);
											}
										}
										catch (Exception exception)
										{
											// A submit failure becomes a modal message rather than
											// an exception. The last argument tells whether the
											// adapter was a web-service adapter.
											FormUtil.addModalMessage(form, MessageUtil.Error2Submit() + dataAdapterNname, exception, ruleAction.SubmitDataAdapter is DataWSAdapter);
											continue;
										}
									} 
									else if (ruleAction.RuleActionType == RuleAction.iOpenNewDocumentAction)
									{				
										// The "#PublishUrl#" placeholder stands for the manifest's
										// own publish URL. Either URL is URL-encoded with the
										// server utility before being stored.
										if (ruleAction.SolutionURI.Equals("#PublishUrl#"))
										{
											form.NewFormPublishUrl = form.HttpContext.Server.UrlEncode(form.Manifest.PublishUrl);
										}
										else 
										{
											form.NewFormPublishUrl = form.HttpContext.Server.UrlEncode(ruleAction.SolutionURI);
										}
									}
									else if (ruleAction.RuleActionType == RuleAction.iChangeAdapterProperty)
									{					
										// Only the FileURL property is handled; other adapter
										// properties are ignored.
										if (ruleAction.AdapterProperty != null && 
											ruleAction.AdapterProperty.Equals("FileURL"))
										{
											XmlDocument tempResult = QueryXsltRunner.runXslt(form, ruleAction.QueryXslt);
											XmlElement tempElement = QueryXsltResultUtil.findFieldElementByJetId(tempResult, changedNodeId);
											if (tempElement != null)
											{
												string fileURL = tempElement.InnerText;									
												DataFileAdapter dataFileAdapter = null;
												// Takes the first file adapter in the manifest whose
												// name equals the action's adapter name.
												foreach (object o in form.Manifest.DataAdapterList) 
												{
													if (o is DataFileAdapter) 
													{
														DataFileAdapter temp = (DataFileAdapter) o;
														if (temp.Name.Equals(ruleAction.Adapter)) 
														{
															dataFileAdapter = temp;
															break;
														}
													}
												}
												// The new URL is written to the adapter that
												// DataAdapterTableUtil.getCurrentAdapter returns for
												// this form, not to the manifest's entry.
												DataFileAdapter dataFileAdapter2 = (DataFileAdapter) DataAdapterTableUtil.getCurrentAdapter(form, dataFileAdapter);
												dataFileAdapter2.FileUrl = fileURL;
											}
										}
									}									
								}
								// Once a rule's condition is true, ExitRuleSet skips the remaining
								// rules of this handler only; later handlers are still checked.
								if (rule.ExitRuleSet)
								{ 
									break;
								}
							}
						}
					}
				}
			}
		}
	}
}
