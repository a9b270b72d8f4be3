/*
 * Runs the rule set tied to a button on the form's current view. Each enabled rule's condition
 * XSLT is evaluated with the button's node as context, and when it holds, the rule's actions run
 * in order: switching views, queuing dialog messages, assigning field values with follow-on field
 * rules, calculations and form code, querying or loading data, submitting through web service, DAV
 * or email adapters, opening a new document, changing a file adapter URL, or closing the document.
 * Processing stops after a close action or after a matching rule marked to exit the rule set.
 */
using System;
using System.Collections;
using System.Xml;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Summary description for FormRuleButtonWorker.
	/// </summary>
	internal class FormRuleButtonWorker
	{
		/// <summary>
		/// The logger marks the form as updated only when a rule set is found; a button without
		/// rules changes nothing.
		/// </summary>
		public static void runRule(Form form,
			string ruleButtonName,
			string buttonSource
			)
		{
			RuleSet ruleSet = findRuleSet(form, ruleButtonName);
			if (ruleSet == null)
				return;
			form.Logger.LogUpdate(null);
			runRule(form, ruleButtonName, buttonSource, ruleSet);
		}

		public static void runRule(Form form,
			string ruleButtonName,
			string buttonSource,
			RuleSet ruleSet
			)
		{
			// Without a button source the document root's Jet id becomes the context for every
			// XSLT run and assignment below.
			if (buttonSource == null || buttonSource.Length <= 0)
				buttonSource = DOMUtil.getNodeJetId(form.XmlDoc.DocumentElement);

			foreach ( Rule rule in ruleSet.RuleList)
			{
				if (! rule.Enabled)
					continue;
				XmlDocument queryXsltResult = QueryXsltRunner.runXslt(
					form, 
					rule.QueryXslt, 
					buttonSource
					);
				// Rules whose condition result has no true value are skipped, and their
				// ExitRuleSet flag is ignored.
				if (! QueryXsltResultUtil.existTrueResult(queryXsltResult) )
					continue;
				bool mustExitRuleSet = false;
				foreach(RuleAction ruleAction in rule.RuleActionList)
				{
					if (ruleAction.RuleActionType ==  RuleAction.iSwitchView)
					{
						// Only the target id and the IsViewSwitched flag are recorded here; the
						// view itself is resolved later by code that checks the flag, such as
						// FormPrepareViewWorker.
						form.ViewId = ruleAction.SwitchViewId;
						form.IsViewSwitched = true;
					}
					else if (ruleAction.RuleActionType == RuleAction.iDialogBoxMessage)
					{
						form.ModalMessageList.Add(ruleAction.DialogBoxMessage);
					}
					else if (ruleAction.RuleActionType == RuleAction.iDialogBoxExpression)
					{
						XmlDocument expressionResult = QueryXsltRunner.runXslt(
							form,
							ruleAction.QueryXslt,
							buttonSource);
						string expressionValue = QueryXsltResultUtil.findFieldValue(expressionResult);
						// Any non-null result, including an empty string, is queued as a message.
						if (expressionValue != null && expressionValue.Length >= 0)
							form.ModalMessageList.Add(expressionValue);
					}
					else if (ruleAction.RuleActionType == RuleAction.iAssignment)
					{
						// Target fields are selected relative to the button's node, falling back
						// to the document root when the id matches no node.
						XmlNode parentNode = DOMUtil.findNodeByJetId(form, buttonSource);
						if (parentNode == null)
							parentNode = form.XmlDoc.DocumentElement;
						XmlNodeList targetNodeList = ExtGetDOMSelector.selectNodes(
							form,
							parentNode,
							ruleAction.AssignmentTargetField,
							0,
							form.XmlNsResolver
							);
						if (targetNodeList != null && targetNodeList.Count > 0)
						{
							string valueString = null;
							string expression = ruleAction.AssignmentExpression.Trim();
							// An expression wrapped in double quotes is a string literal whose
							// quotes are removed, e.g. "Done" gives Done, while a lone quote
							// character is kept as is; any other expression is evaluated through
							// the action's query XSLT.
							if (expression.StartsWith("\"") && expression.EndsWith("\""))
							{
								if (expression.Length > 1)
									valueString = expression.Substring(1, expression.Length - 2);
								else
									valueString = expression;
							}
							else
							{
								XmlDocument expressionResult = QueryXsltRunner.runXslt(
									form,
									ruleAction.QueryXslt,
									buttonSource);
								valueString = QueryXsltResultUtil.findFieldValue(expressionResult);
							}
							if (valueString != null)
							{
								foreach(XmlNode targetNode in targetNodeList)
								{
									// The follow-up work runs only for nodes where setNodeValue
									// returns true: nil handling, update tracking, field rules for
									// the node with a fresh changed list, calculated fields, and
									// the after-change form code.
									if (DOMUtil.setNodeValue(targetNode, valueString))
									{
										SchemaPSVI.checkXsiNil(form, targetNode);
										FormUtil.addUpdatedNodeId(form, targetNode);
										FormUtil.updateFieldValue(form, targetNode);
										FormUtil.checkChangedBase64Node(form, targetNode);
										string targetNodePath = DOMUtil.getNodePath(targetNode);
										string targetNodeJetId = DOMUtil.getNodeJetId(targetNode);
										if (targetNodeJetId != null)
											FormRuleFieldWorker.runRule(
												form, 
												targetNode, 
												targetNodeJetId, 
												new System.Collections.ArrayList() // changedNodeList
												);
										FormCalculatedFieldWorker.calculateValueNode(form, targetNode);
										FormCodeDispatchWorker.OnValueNodeAfterChange(
											form,
											targetNode
											);
									}
								}
							}
						}
					}
					else if (ruleAction.RuleActionType == RuleAction.iQueryAction)
					{
						string managerdQueryName = ManifestUtil.getQueryName(form.Manifest);
						// A data object whose name matches the manifest's query name runs the form
						// query; any other name is loaded by name.
						if (managerdQueryName != null && managerdQueryName.Equals(ruleAction.QueryDataObjectName))
						{
							FormDataQueryWorker.query(form);
						}
						else
						{
							FormDataLoadWorker.loadDataObjectByName(
								form,
								ruleAction.QueryDataObjectName
								);
						}
					}
					else if (ruleAction.RuleActionType == RuleAction.iSubmitAction)
					{
						string submitAdapterDesc = "";
						// Submit errors become a modal message naming the adapter, by service URL
						// for web services and by name otherwise, so later actions and rules still
						// run; adapter types other than these three do nothing.
						try
						{
							if (ruleAction.SubmitDataAdapter is DataWSAdapter)
							{
								DataWSAdapter wsAdapter = (DataWSAdapter)ruleAction.SubmitDataAdapter;
								submitAdapterDesc = wsAdapter.ServiceUrl;
								DataObjectWSSubmitWorker.submitDoc(form, wsAdapter);
							}
							else if (ruleAction.SubmitDataAdapter is DataDavAdapter)
							{
								DataDavAdapter davAdapter = (DataDavAdapter)ruleAction.SubmitDataAdapter;
								submitAdapterDesc = davAdapter.Name;
								DataObjectDavSubmitWorker.submitDoc(form, davAdapter);
							}
							else if (ruleAction.SubmitDataAdapter is DataEmailAdapter)
							{
								DataEmailAdapter emailAdapter = (DataEmailAdapter)ruleAction.SubmitDataAdapter;
								submitAdapterDesc = emailAdapter.Name;
								DataObjectEmailSubmitWorker.submitDoc(form, emailAdapter);
							}
						}
						catch (Exception e)
						{
							FormUtil.addModalMessage(
								form, 
								MessageUtil.Error2Submit() + submitAdapterDesc,
								e,
								ruleAction.SubmitDataAdapter is DataWSAdapter
								);
						}
					}
					else if (ruleAction.RuleActionType == RuleAction.iOpenNewDocumentAction)
					{		 
						// The #PublishUrl# token opens a new document from the current form's
						// publish URL; either URL is URL-encoded before being stored.
						if (ruleAction.SolutionURI.Equals("#PublishUrl#"))
							form.NewFormPublishUrl = form.HttpContext.Server.UrlEncode(form.Manifest.PublishUrl);
						else
							form.NewFormPublishUrl = form.HttpContext.Server.UrlEncode(ruleAction.SolutionURI);
					}
					else if (ruleAction.RuleActionType == RuleAction.iChangeAdapterProperty)
					{
						if (ruleAction.AdapterProperty != null
							&& ruleAction.AdapterProperty.Equals("FileURL"))
						{
							XmlDocument queryXsltResult1 = QueryXsltRunner.runXslt(
								form, 
								ruleAction.QueryXslt, 
								buttonSource
								);
							string fileUrlValue = QueryXsltResultUtil.findFieldValue(queryXsltResult1);
							// Any non-null value is applied, including an empty string.
							if (fileUrlValue != null && fileUrlValue.Length >= 0)
							{
								DataFileAdapter fileAdapter = null;
								foreach (object adapter in form.Manifest.DataAdapterList)
								{
									if (adapter is DataFileAdapter)
									{
										DataFileAdapter fileAdapter1 = (DataFileAdapter)adapter;
										if (fileAdapter1.Name.Equals(ruleAction.Adapter))
										{
											fileAdapter = fileAdapter1;
											break;
										}
									}
								}
								// The file adapter is found by name among the manifest adapters,
								// and the URL is written to the adapter that
								// DataAdapterTableUtil.getCurrentAdapter returns for this form.
								DataFileAdapter currentFileAdapter = 
									(DataFileAdapter)DataAdapterTableUtil.getCurrentAdapter(form, fileAdapter);
								currentFileAdapter.FileUrl = fileUrlValue;
							}
						}
					}
					else if (ruleAction.RuleActionType == RuleAction.iCloseDocAction)
					{
						form.IsCloseDoc = true;
						form.IsPromptToSaveChanges = ruleAction.PromptToSaveChanges;
						// Closing ends both this action list and the whole rule set, so no later
						// action or rule runs.
						mustExitRuleSet = true;
						break;
					}
				}
				if (mustExitRuleSet)
					break;
				if (rule.ExitRuleSet)
					break;
			}
		}
		/// <summary>
		/// Finds the button by exact name on the form's current view; an unknown view id throws
		/// with code FRBW01, and an unknown button name returns null.
		/// </summary>
		private static RuleSet findRuleSet(Form form, string ruleButtonName)
		{
			View view = form.Manifest.getView(form.ViewId);
			if (view == null)
				throw new ObtaLioException("no view " + form.ViewId, "FRBW01");
			foreach (RuleButton ruleButton in view.RuleButtonList)
			{
				if (ruleButton.ButtonName.Equals(ruleButtonName))
				{
					return ruleButton.RuleSet;
				}
			}
			return null;
		}
	}
}
