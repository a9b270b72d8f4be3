/*
 * Runs a selection filter against one of three roots: a peer document named inside an
 * xdXDocument:GetDOM(...) prefix, the form's own document when the prefix is xdXDocument:getDOM(),
 * or otherwise the given node. It returns null when a named peer document cannot be found.
 */
using System;
using System.Xml;

using BravoRo.Service.Entity;
using BravoRo.Service.Worker;

namespace BravoRo.Service.Util
{
	public class ExtGetDOMSelector
	{
		public static XmlNodeList selectNodes(
			Form form, XmlNode node, String filter, int minCount,
			XmlNamespaceManager nsManager )
		{
			if( filter.StartsWith( "xdXDocument:GetDOM(" ) )
			{
				int start = filter.IndexOf( "xdXDocument:GetDOM(" );
				int end = filter.IndexOf( ")" );
				// Index 20 skips the 19-character prefix plus one more character, and the length
				// drops the character before ")". For xdXDocument:GetDOM("abc")/x, end is 24, so
				// the ID is "abc" and xpath is "/x". The first ")" in the filter ends the ID.
				String peerID = filter.Substring( 20, end-19-2 );
				String xpath = filter.Substring( end+1 );
				XmlDocument peerDoc = FormDataLoadWorker.GetXmlDoc( form, peerID );
				if( peerDoc != null )
				{
					NamespaceResolver resolver = new NamespaceResolver(
						peerDoc );
					// The peer document gets its own resolver, aligned with the manifest's
					// namespaces, so prefixes in xpath resolve for it.
					resolver.unifyNamespaces( form.Manifest );
					return DOMUtil.selectNodes(
						peerDoc.DocumentElement, xpath, minCount, resolver );
				}
				else
				{
					return null;
				}
			}
			else if( filter.StartsWith( "xdXDocument:getDOM()" ) )
			{
				filter = filter.Replace( "xdXDocument:getDOM()", "" );
				return DOMUtil.selectNodes(
					form.XmlDoc, filter, minCount, nsManager );
			}
			else
			{
				return DOMUtil.selectNodes( node, filter, minCount, nsManager );
			}
		}
	}
}
