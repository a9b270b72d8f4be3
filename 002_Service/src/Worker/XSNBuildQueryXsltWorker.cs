/*
 * Turns each expression in a manifest into a query XSLT through QueryXsltBuilder and stores it on
 * the object that owns the expression, ready for QueryXsltRunner to run it later, as
 * FormRuleFieldWorker does. buildQueryXslt is the entry point and runs six builders in a fixed
 * order. Each expression is first passed through ExpressionUtil.formatExpression and paired with a
 * context path: a calculated field's target, an error condition's combined match, a handler's
 * match, or "." for on-load, submit, button and adapter expressions. Rule conditions are wrapped
 * in not(not(...)). buildQueryXslt must run before any worker reads these QueryXslt fields.
 */
using System;
using System.Text;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// To create query XSLT.
	/// </summary>
	class XSNBuildQueryXsltWorker
	{
		public static void buildQueryXslt(Manifest manifest)
		{
			buildCalculatedFieldXsl(manifest);
			buildErrorCondtionXsl(manifest);
			buildDOMEventHandlerXsl(manifest);		
			buildOnLoadXsl(manifest);
			buildSubmitXsl(manifest);
			buildButtonRuleXsl(manifest);
		}
		
		private static void buildButtonRuleXsl(Manifest manifest)
		{
			foreach (View view in manifest.ViewList) 
			{
				if (view.RuleButtonList != null)
				{										
					foreach (RuleButton ruleButton in view.RuleButtonList)
					{
						// Button rules have no match of their own, so "." is their context.
						buildRuleSetXsl(manifest, ruleButton.RuleSet, ".");
					}						
				}
				
			}
		}		
		
		private static void buildSubmitXsl(Manifest manifest)
		{
			// If a DAV adapter is set, the email adapter is not processed, whether or not it is
			// also set.
			if (manifest.Submit != null) 
			{
				if (manifest.Submit.DavAdapter != null) 
				{
					builDavAdapterXslt(manifest, manifest.Submit.DavAdapter);					
				} 
				else if (manifest.Submit.EmailAdapter != null) 
				{
					buildEmailAdapterXslt(manifest, manifest.Submit.EmailAdapter);
				}
				
				if (manifest.Submit.RuleSet != null)
				{
					buildRuleSetXsl(manifest, manifest.Submit.RuleSet, ".");
				}
			}			
		}
		
		private static void buildCalculatedFieldXsl(Manifest manifest)
		{
			// The field's target path is the context in which its expression is evaluated.
			foreach (CalculatedField calculatedField in manifest.CalculatedFieldList) 
			{
				// 1.store query xslt
				calculatedField.QueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, calculatedField.Target, ExpressionUtil.formatExpression(calculatedField.Expression));
			}
		}

		private static void buildErrorCondtionXsl(Manifest manifest)
		{
			View defaultView = manifest.DefaultView;

			foreach (ErrorCondition errorCondition in manifest.ErrorConditionList) 
			{
				// The context starts from the match. For example, match "/a/b" with context "c"
				// gives "/a/b/c", context "/x" replaces it with "/x", and context "." keeps
				// "/a/b".
				StringBuilder buf = new StringBuilder();
				buf.Append(errorCondition.Match); 
				if (errorCondition.ExpressionContext.StartsWith("/"))
				{
					buf = new StringBuilder();
					buf.Append(errorCondition.ExpressionContext);
				}
				else if (!errorCondition.ExpressionContext.Equals(".")) 
				{
					buf.Append("/");
					buf.Append(errorCondition.ExpressionContext);
				}

				errorCondition.QueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, buf.ToString(), ExpressionUtil.formatExpression(errorCondition.Expression));
			}
		}
		
		
		private static void buildDOMEventHandlerXsl(Manifest manifest)
		{			
			foreach (DOMEventHandler domEventHandler in manifest.DomEventHandlerList) 
			{
				// The handler's match is used as the context; FormRuleFieldWorker later tests that
				// same match against the changed node's name.
				buildRuleSetXsl(manifest, domEventHandler.RuleSet, domEventHandler.Match);
			}
		}

		private static void buildRuleSetXsl(Manifest manifest, RuleSet ruleSet, string match)
		{			
			// In XPath, not(not(x)) turns any result into a boolean; for example, a non-empty
			// node-set becomes true, so the condition result is always true or false.
			foreach(Rule rule in ruleSet.RuleList)
			{
				// to build query xslt for rule condition
				rule.QueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, match, "not(not(" + ExpressionUtil.formatExpression(rule.Condition)+ "))");				
				
				foreach (RuleAction ruleAction in rule.RuleActionList)
				{
					// Dialog-box, assignment and generic expressions all write the same QueryXslt
					// field, so when more than one is set, the one assigned last is kept.
					if (ruleAction.DialogBoxExpression != null)
					{
						ruleAction.QueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, match, ExpressionUtil.formatExpression(ruleAction.DialogBoxExpression));
					}
					
					if (ruleAction.AssignmentExpression != null)
					{
						ruleAction.QueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, match, ExpressionUtil.formatExpression(ruleAction.AssignmentExpression));
					}

					// Submit adapters used by rule actions get their own XSLT here; web-service
					// adapters need none and are skipped.
					if (ruleAction.SubmitDataAdapter != null) 
					{
						if (ruleAction.SubmitDataAdapter is DataDavAdapter) 
						{
							builDavAdapterXslt(manifest, (DataDavAdapter)ruleAction.SubmitDataAdapter);
						}
						else if (ruleAction.SubmitDataAdapter is DataEmailAdapter) 
						{
							buildEmailAdapterXslt(manifest, (DataEmailAdapter)ruleAction.SubmitDataAdapter);						
						}
					}

					if (ruleAction.Expression != null)
					{
						ruleAction.QueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, match, ExpressionUtil.formatExpression(ruleAction.Expression));
					}
				}
			}
		}
		
		private static void buildOnLoadXsl(Manifest manifest)
		{
			if (manifest.OnLoad != null)
			{
				// On-load rules are built the same way as rules in buildRuleSetXsl, always in the
				// "." context; adapters used in their actions are not processed here.
				foreach (RuleSet ruleSet in manifest.OnLoad.RuleSetList)
				{		
					foreach(Rule rule in ruleSet.RuleList)
					{
						// to build query xslt for rule condition
						rule.QueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, ".", "not(not(" + ExpressionUtil.formatExpression(rule.Condition)+ "))");				
				
						foreach (RuleAction ruleAction in rule.RuleActionList)
						{
							if (ruleAction.DialogBoxExpression != null)
							{
								ruleAction.QueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, ".", ExpressionUtil.formatExpression(ruleAction.DialogBoxExpression));
							}
					
							if (ruleAction.AssignmentExpression != null)
							{								
								ruleAction.QueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, ".", ExpressionUtil.formatExpression(ruleAction.AssignmentExpression));
							}

							if (ruleAction.Expression != null)
							{
								ruleAction.QueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, ".", ExpressionUtil.formatExpression(ruleAction.Expression));
							}
						}
					}
				}
			}
		}
		
		private static void builDavAdapterXslt(Manifest manifest, DataDavAdapter davAdapter)
		{
			// Only an expression-type file name gets an XSLT; for any other type, QueryXslt is
			// left unset.
			if (davAdapter.FileNameValueType.Equals(DataDavAdapter.Expression))
			{						
				davAdapter.QueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, ".", ExpressionUtil.formatExpression(davAdapter.FileNameValue));
			}		
		}

		private static void buildEmailAdapterXslt(Manifest manifest, DataEmailAdapter emailAdapter)
		{		
			// Each of the To, Cc, Bcc, subject and attachment file name values gets its own XSLT,
			// and only when both the value and its type are non-null and the type is Expression.
			if (emailAdapter.ToValue != null &&
				emailAdapter.ToValueType != null && 
				emailAdapter.ToValueType.Equals(DataEmailAdapter.Expression))
			{
				emailAdapter.ToQueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, ".", ExpressionUtil.formatExpression(emailAdapter.ToValue));
			}
							
			if (emailAdapter.CcValue != null &&
				emailAdapter.CcValueType != null && 
				emailAdapter.CcValueType.Equals(DataEmailAdapter.Expression))
			{
				emailAdapter.CcQueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, ".", ExpressionUtil.formatExpression(emailAdapter.CcValue));
			}
					
			if (emailAdapter.BccValue != null &&
				emailAdapter.BccValueType != null && 
				emailAdapter.BccValueType.Equals(DataEmailAdapter.Expression))
			{
				emailAdapter.BccQueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, ".", ExpressionUtil.formatExpression(emailAdapter.BccValue));
			}

			if (emailAdapter.SubjectValue != null &&
				emailAdapter.SubjectValueType != null && 
				emailAdapter.SubjectValueType.Equals(DataEmailAdapter.Expression))
			{
				emailAdapter.SubjectQueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, ".", ExpressionUtil.formatExpression(emailAdapter.SubjectValue));
			}

			if (emailAdapter.SubjectValue != null &&
				emailAdapter.SubjectValueType != null && 
				emailAdapter.SubjectValueType.Equals(DataEmailAdapter.Expression))
			{
				emailAdapter.SubjectQueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, ".", ExpressionUtil.formatExpression(emailAdapter.SubjectValue));
			}

			if (emailAdapter.AttachmentFileNameValue != null &&
				emailAdapter.AttachmentFileNameValueType != null && 
				emailAdapter.AttachmentFileNameValueType.Equals(DataEmailAdapter.Expression))
			{
				emailAdapter.AttachmentFileNameQueryXslt = QueryXsltBuilder.buildQueryXslt(manifest, ".", ExpressionUtil.formatExpression(emailAdapter.AttachmentFileNameValue));
			}
		}
	}
}
