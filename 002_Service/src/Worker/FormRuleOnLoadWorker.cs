/*
 * Runs the manifest's on-load rules against a form, rule set by rule set and rule by rule. For
 * each enabled rule, a query XSLT is run on the form, and the rule's actions execute only if the
 * result contains a true value. Actions can switch the view, queue dialog messages, assign field
 * values, run a query or load a data object, submit through an adapter, or change a file adapter's
 * URL. An assignment also triggers that field's follow-on rules, calculated fields and change
 * handler, so one on-load rule can cascade into further form updates. A matching rule with
 * ExitRuleSet ends its own rule set, but the next rule set still runs.
 */
using System;
using System.Collections;
using System.Xml;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker 
{
	internal class FormRuleOnLoadWorker
	{
		/// <summary>
		/// A manifest with no OnLoad section leaves the form untouched.
		/// </summary>
		public static void onLoad(Form form) 
		{
	       OnLoad onLoad = form.Manifest.OnLoad;
	       if (onLoad == null) 
	       {
	           return;
	       }

	       foreach (RuleSet ruleSet in onLoad.RuleSetList) 
	       {
	            foreach (Rule rule in ruleSet.RuleList) 
	            {
	                if (!rule.Enabled) {
	                    continue;
	                }
	                
	                XmlDocument resultDoc = QueryXsltRunner.runXslt(form, rule.QueryXslt);
	                bool exist = QueryXsltResultUtil.existTrueResult(resultDoc);
	                if (exist) 
	                {
	                     foreach (RuleAction action in rule.RuleActionList) 
	                     {
	                          // When the context flag DisableFormOpenRuleExceptQuery is set, only
	                          // query actions run. The rule's condition is still evaluated and all
	                          // other action types are skipped.
	                          if (form.JetContext.DisableFormOpenRuleExceptQuery && !(action.RuleActionType == RuleAction.iQueryAction)) 
	                          {
	                              continue;
		                   }

	                          if (action.RuleActionType == RuleAction.iSwitchView) 
	                          {
	                              form.ViewId = action.SwitchViewId;
	                              form.IsViewSwitched = true;
	                          }
	                          else if (action.RuleActionType == RuleAction.iDialogBoxMessage) 
	                          {
	                              // Messages are appended in action order and shown as they are,
	                              // without evaluation.
	                              form.ModalMessageList.Add(action.DialogBoxMessage);
	                          }
	                          else if (action.RuleActionType == RuleAction.iDialogBoxExpression) 
	                          {
	                              // The expression's XSLT result supplies the message text; a null
	                              // or empty result adds nothing.
	                              XmlDocument expResult = QueryXsltRunner.runXslt(form, action.QueryXslt);
	                              String message = QueryXsltResultUtil.findFieldValue(expResult);
	                              if (message != null && message.Length > 0) 
	                              {
	                                  form.ModalMessageList.Add(message);
	                              }
	                          }
	                          else if (action.RuleActionType == RuleAction.iAssignment) 
	                          {
	                              // The target field is selected in the form's XML document. If
	                              // nothing matches, the whole assignment is skipped and its
	                              // expression is never evaluated.
	                              XmlNodeList nodeList = ExtGetDOMSelector.selectNodes(form, form.XmlDoc.DocumentElement, action.AssignmentTargetField, 0, form.XmlNsResolver );
	                              if (nodeList != null && nodeList.Count > 0) 
	                              {
					   String value = null;
					   
					   String expression = action.AssignmentExpression.Trim();
					   // A double-quoted literal is used without its quotes, e.g. "abc" in quotes
					   // gives abc. A lone quote character both starts and ends with a quote but
					   // has length 1, so it is kept as it is rather than passed to Substring(1,
					   // -1).
					   if (expression.StartsWith("\"") && expression.EndsWith("\"")) 
					   {
					        if (expression.Length > 1) 
					        {
	  				            value = expression.Substring(1, expression.Length - 2);
					        }
					        else 
					        {
					            value = expression;
					        }
					   }
				           else 
				           {
					        XmlDocument expResult = QueryXsltRunner.runXslt(form, action.QueryXslt);
						value = QueryXsltResultUtil.findFieldValue(expResult);
				           }

		                    // A null result from the XSLT leaves every target node unchanged.
		                    if (value != null) {
		                              foreach (XmlNode node in nodeList) 
		                              {
                			           // Follow-up work runs only for nodes where setNodeValue
                			           // returns true. In order, it checks the xsi:nil state,
                			           // records the updated node, refreshes the field value, runs
                			           // field rules, recalculates dependent fields and fires the
                			           // change handler.
                			           if (DOMUtil.setNodeValue(node, value)) 
			                   {
							SchemaPSVI.checkXsiNil(form, node);
							FormUtil.addUpdatedNodeId(form, node);
							FormUtil.updateFieldValue(form, node);
							DOMUtil.getNodePath(node);
							String nextFromFieldId = DOMUtil.getNodeJetId(node);
							if (nextFromFieldId != null) {
			                                    // Each node's field-rule run starts with its own
			                                    // new, empty list.
			                                    FormRuleFieldWorker.runRule(form, node, nextFromFieldId, new ArrayList());
							}

							FormCalculatedFieldWorker.calculateValueNode(form, node);
							FormCodeDispatchWorker.OnValueNodeAfterChange(form, node);
			                          }
					      }
	      				  }
	   				}
				  }
	                          else if (action.RuleActionType == RuleAction.iQueryAction) 
	                          {
	                              // If the action names the manifest's main query object, the
	                              // form's query runs; any other name is loaded as a secondary
	                              // data object.
	                              String queryName = ManifestUtil.getQueryName(form.Manifest);
	                              if (queryName != null && queryName.Equals(action.QueryDataObjectName)) 
	                              {
		                          FormDataQueryWorker.query(form);
					  }
					  else 
					  {
	                                      FormDataLoadWorker.loadDataObjectByName(form, action.QueryDataObjectName);
					  }
	                          }
	                          else if (action.RuleActionType == RuleAction.iSubmitAction) 
	                          {
					  // name starts empty so the error text still has a value if the submit fails
					  // before an adapter name is read. Exceptions are reported on the form rather
					  // than stopping the remaining actions and rules. An adapter of any other
					  // type is ignored.
					  String name = "";
				          try 
					  {
					      if (action.SubmitDataAdapter is DataWSAdapter) 
					      {
						  DataWSAdapter dataAdapter = (DataWSAdapter)action.SubmitDataAdapter;
						  name = dataAdapter.ServiceUrl;
						  DataObjectWSSubmitWorker.submitDoc(form, dataAdapter);
					      }
					      else if (action.SubmitDataAdapter is DataDavAdapter) 
					      {
						  DataDavAdapter dataAdapter = (DataDavAdapter)action.SubmitDataAdapter;
						  name = dataAdapter.Name;
						  DataObjectDavSubmitWorker.submitDoc(form, dataAdapter);
					      }
					      else if (action.SubmitDataAdapter is DataEmailAdapter) 
					      {
						  DataEmailAdapter dataAdapter = (DataEmailAdapter)action.SubmitDataAdapter;
						  name = dataAdapter.Name;
						  DataObjectEmailSubmitWorker.submitDoc(form, dataAdapter);
					      }
					  }
				      	  catch (Exception ex) 
					  {
					      // The final flag tells addModalMessage whether the failing adapter was a
					      // web service adapter.
					      FormUtil.addModalMessage(form, MessageUtil.Error2Submit() + name, ex, (action.SubmitDataAdapter is DataWSAdapter));
					  }
	                          }
	                          else if (action.RuleActionType == RuleAction.iChangeAdapterProperty)
	                          {
	                              // Only the "FileURL" property is handled. The file adapter whose
	                              // Name matches action.Adapter is looked up among the manifest's
	                              // adapters, and the object returned by getCurrentAdapter for it
	                              // receives the evaluated URL.
	                              if (action.AdapterProperty != null && action.AdapterProperty.Equals("FileURL")) 
	                              {
			                  XmlDocument expResult = QueryXsltRunner.runXslt(form, action.QueryXslt);
					  String urlString = QueryXsltResultUtil.findFieldValue(expResult);
					  if (urlString != null && urlString.Length >= 0) 
					  {
			                      DataFileAdapter dataAdapter = null;
			                      foreach (object obj in form.Manifest.DataAdapterList)
			                      {
				                   if (obj is DataFileAdapter) 
				                   {
				                       DataFileAdapter cadaptor = (DataFileAdapter)obj;
				                       if (cadaptor.Name.Equals(action.Adapter)) 
				                       {
				                           dataAdapter = cadaptor;
				                           break;
				                       }
				                   }
			                      }

			              DataFileAdapter dataFileAdapter = (DataFileAdapter)DataAdapterTableUtil.getCurrentAdapter(form, dataAdapter);
				                   dataFileAdapter.FileUrl = urlString;
					  }
				      }
				  }

				}

	                }
	            
	                // This check comes after the actions have run, so a matching rule with
	                // ExitRuleSet still applies its actions before leaving the rule set.
	                if (exist && rule.ExitRuleSet) 
	                {
			  break;
                        }
	            }
	        }
		}
	}
}
