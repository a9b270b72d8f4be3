/*
 * When the manifest enables resource files, rewrites image references in a view's HTML to resource
 * file URLs. A background attribute on a body element becomes a background-image style rule, and
 * on any other element its value is replaced. An img src is rewritten unless it calls
 * xdImage:getImageUrl or already begins with the manifest's image URI start.
 */
using System.Xml;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
	class XSNViewFormatImageWorker
	{
		static public void formatImage( View view )
		{
			if( !PathUtil.isResourceFileEnabled( view.Manifest ) )
			{
				return;
			}
					
			XmlElement root = view.Doc.DocumentElement;	
			
			XmlNodeList backgroundNodes = root.SelectNodes("//@background");
			foreach( XmlAttribute attribute in backgroundNodes )
			{
				XmlElement ownerElement = attribute.OwnerElement;
				string resourceFileUrl = PathUtil.getResourceFileUrl( view.Manifest, attribute.Value );
				
				if( ownerElement.Name.ToLower().Equals("body") )
				{
					XmlAttribute styleNode = ownerElement.GetAttributeNode("style");
					if( styleNode != null )
					{
						// The new rule is appended after a semicolon so earlier declarations stay
						// intact. For example, color:red becomes color:red;background-image:
						// url(...);.
						styleNode.Value = styleNode.Value + ";background-image: url(" + resourceFileUrl + ");";
					}
					else
					{
						ownerElement.SetAttribute("style", "background-image: url(" + resourceFileUrl + ");");
					}
				}
				else
				{
					attribute.Value = resourceFileUrl;
				}
			}
			
			XmlNodeList srcNodes = root.SelectNodes("//@src");
			foreach( XmlAttribute attribute in srcNodes )
			{
				if( attribute.OwnerElement.Name.ToLower().Equals("img")
					&& attribute.Value.IndexOf("xdImage:getImageUrl") < 0
					&& attribute.Value.IndexOf(view.Manifest.ImageUri.Start) != 0 )
				{
					attribute.Value = PathUtil.getResourceFileUrl( view.Manifest, attribute.Value );
				}
			}
		}
	}
}
