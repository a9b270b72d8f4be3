/*
 * Reads domEventHandler entries from a manifest's XML into two lists and stores both back on the
 * manifest. One list holds handler objects, each pairing an object value with a match. The other
 * holds event handlers, each tied to a parsed and filtered rule set. Both parsers build their
 * XPath from the manifest's xsf prefix and search the whole document. parseDOMEventHandler then
 * flags each handler whose rules include a query action.
 */
using System.Text;
using System.Xml;
using System.Collections;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;
using BravoRo.Service.EscapeRule;

namespace BravoRo.Service.Worker
{

	class XSNManifestDOMEventHandlerParseWorker
	{
		static public void parseHandlerObject( Manifest manifest )
		{	
			XmlElement root = manifest.Doc.DocumentElement;
			string xsfPrefix = manifest.XsfPrefix;
			ArrayList handlerObjectList = new ArrayList();
			
			StringBuilder xp = new StringBuilder();
			xp.Append("//");
			xp.Append( NamespaceUtil.toFullName(xsfPrefix, "domEventHandler"));
			xp.Append("/@handlerObject");
			XmlNodeList nodeSets = DOMUtil.selectNodes(root, xp.ToString(), 0, manifest.NsResolver);

			foreach(XmlAttribute xAttr in nodeSets)
			{
				HandlerObject handlerObject = new HandlerObject();
				handlerObject.Object = xAttr.Value;
				XmlElement ownerElement = xAttr.OwnerElement;
				handlerObject.Match = ownerElement.GetAttribute("match");
				// GetAttribute returns an empty string when match is absent, so a pair with an
				// empty object or a missing match is dropped silently.
				if( handlerObject.Object.Length > 0 && handlerObject.Match.Length > 0 )
				{
					handlerObjectList.Add( handlerObject );
				}
			}
			
			// This replaces any earlier list, so a second call rebuilds the list rather than
			// appending to it.
			manifest.HandlerObjectList = handlerObjectList;
		}
		
		static public void parseDOMEventHandler( Manifest manifest )
		{	
			XmlElement root = manifest.Doc.DocumentElement;
			string xsfPrefix = manifest.XsfPrefix;
			ArrayList domEventHandlerList = new ArrayList();
			
			StringBuilder xp = new StringBuilder();
			xp.Append("//");
			xp.Append( NamespaceUtil.toFullName(xsfPrefix, "domEventHandler"));
			xp.Append("/");
			xp.Append( NamespaceUtil.toFullName(xsfPrefix, "ruleSetAction"));
			XmlNodeList nodeSets = DOMUtil.selectNodes(root, xp.ToString(), 0, manifest.NsResolver);
			
			foreach(XmlNode node in nodeSets)
			{
				DOMEventHandler info = new DOMEventHandler();
				XmlElement rulSetActionNode = (XmlElement) node;
				string ruleSet = rulSetActionNode.GetAttribute("ruleSet");
				// Unlike handler objects, a missing ruleSet or match aborts the whole parse with
				// an exception and leaves DomEventHandlerList unchanged.
				if( ruleSet.Length <= 0 )
				{
					throw new ObtaLioException("No ruleSetAction - ruleSet attribute.", "XMDHPW01");
				}
				XmlElement parentNode = (XmlElement) rulSetActionNode.ParentNode;
				string match = parentNode.GetAttribute("match");
				if( match.Length <= 0 )
				{
					throw new ObtaLioException("No domEventHandler - match attribute.", "XMDHPW02");
				}
				info.Match = match;
				RuleSet r = XSNManifestRuleSetParseWorker.parseRuleSetByName( manifest, ruleSet );
				// The rule set is narrowed for this match. A null result skips the handler rather
				// than storing it without rules.
				r = RuleSetFilter.Filter(manifest, null, match, r); 
				if( r != null )
				{
					info.RuleSet = r;
					domEventHandlerList.Add( info );
				}	
			}

            manifest.DomEventHandlerList = domEventHandlerList;
			// This runs only after the new list is stored, because the check reads the list from
			// the manifest.
			checkContainsQueryAction( manifest );
		}
		
		private static void checkContainsQueryAction( Manifest manifest )
		{
			if( manifest.DomEventHandlerList != null )
			{
				foreach( DOMEventHandler domEventhandler in manifest.DomEventHandlerList )
				{
					if( domEventhandler.RuleSet != null )
					{
						foreach( Rule rule in domEventhandler.RuleSet.RuleList )
						{
							if( rule.RuleActionList != null )
							{
								foreach( RuleAction ruleAction in rule.RuleActionList )
								{
									if( ruleAction.RuleActionType == RuleAction.iQueryAction )
									{
										domEventhandler.ContainsQueryAction = true;
										// The break exits only the loop over actions, but the
										// outer loops only ever set the flag to true, so scanning
										// the remaining rules changes nothing.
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
}
