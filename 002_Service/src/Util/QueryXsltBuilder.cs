/*
 * Builds an XSLT stylesheet that emits one field per node selected by a context path. Each field
 * carries the owning element's id attribute and the value of an expression. The result is packaged
 * with its compiled transform and XML text in a QueryXslt. On first use, the default view's
 * stylesheet is cloned, stripped of every template element and cached on the manifest. Each build
 * then clones that cache and adds a single root-matching template. Contexts whose last step is an
 * attribute get a variant that reads the id from the parent element and also records the
 * attribute's name.
 */
using System;
using System.Xml;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	internal class QueryXsltBuilder
	{
		public static QueryXslt buildQueryXslt( Manifest manifest, String context, String expression )
		{
			QueryXslt queryXslt = new QueryXslt();
			queryXslt.Context = context;
			queryXslt.Expression = expression;

			String prefix = manifest.DefaultView.XslPrefix;
			// The template-free copy is built only once per manifest and reused by every later
			// call.
			if( manifest.QueryXsltTempDoc == null )
			{
				View dv = manifest.DefaultView;

				// Cloning keeps the view's own stylesheet intact while its templates are removed
				// from the copy.
				XmlDocument tempDoc = ( XmlDocument ) dv.Doc.CloneNode( true );
				String templateName = "//" +
					NamespaceUtil.toFullName( prefix, "template" );
				XmlNodeList templates = DOMUtil.selectNodes(
					tempDoc, templateName, 0, dv.NsResolver );
				foreach( XmlNode template in templates )
				{
					template.ParentNode.RemoveChild( template );
				}
				manifest.QueryXsltTempDoc = tempDoc;
			}

			int attrSymbolIndex = context.LastIndexOf( "@" );
			int slashIndex = context.LastIndexOf( "/" );
			XmlDocument xslDoc = null;
			// The context counts as an attribute only when an "@" follows the last "/". For
			// example, "/r/item/@amt" is an attribute context, "/r/item[@k]/v" is an element
			// context, and "@amt" with no slash is also treated as an element context.
			if( attrSymbolIndex >= 0 && slashIndex >= 0 && attrSymbolIndex > slashIndex )
			{
				// ATTRIBUTE_CONTEXT
				queryXslt.IsAttribute = true;
				xslDoc = buildAttributeContextXslDoc(
					manifest, context, expression );
			}
			else
			{
				// ELEMENT_CONTEXT
				queryXslt.IsAttribute = false;
				xslDoc = buildElementContextXslDoc(
					manifest, context, expression );
			}

			if( xslDoc == null )
			{
				return null;
			}
			queryXslt.Transform = new XCTransform( manifest, xslDoc );
			queryXslt.Xml = xslDoc.OuterXml;
			return queryXslt;
		}

		private static XmlDocument buildElementContextXslDoc(
			Manifest manifest, String context, String expression )
		{
			String prefix = manifest.DefaultView.XslPrefix;
			String rootName = manifest.Template.Doc.DocumentElement.Name;

			// Cloning the cached document keeps it free of templates across calls, so stylesheets
			// never pile up each other's templates.
			XmlDocument queryTemplate =
				( XmlDocument ) manifest.QueryXsltTempDoc.CloneNode( true );


			XmlElement template = queryTemplate.CreateElement(
				prefix, "template", JetConstant.URI_XSL );
			// Matching the template document's root name makes the stylesheet run once from the
			// top and emit a single result element.
			template.SetAttribute( 
				"match", rootName );
			queryTemplate.DocumentElement.AppendChild( template );
			
			XmlElement result = queryTemplate.CreateElement(
				"result" );
			template.AppendChild( result );
			
			XmlElement foreach_each = queryTemplate.CreateElement(
				prefix, "for-each", JetConstant.URI_XSL );
			foreach_each.SetAttribute(
				"select", context );
			result.AppendChild( foreach_each );

			XmlElement field = queryTemplate.CreateElement(
				"field" );
			foreach_each.AppendChild( field );
			// The xsl:attribute is added before any text content of field, because XSLT cannot add
			// attributes to an element after it has child content.
			XmlElement fieldID = queryTemplate.CreateElement( 
				prefix, "attribute", JetConstant.URI_XSL );
			fieldID.SetAttribute(
				"name", JetConstant.JetId );
			field.AppendChild( fieldID );
			XmlElement fieldID_valueOf = queryTemplate.CreateElement(
				prefix, "value-of", JetConstant.URI_XSL );
			fieldID_valueOf.SetAttribute( 
				"select", "@" + JetConstant.JetId );
			fieldID.AppendChild( fieldID_valueOf );
			XmlElement valueOf = queryTemplate.CreateElement( 
				prefix, "value-of", JetConstant.URI_XSL );
			valueOf.SetAttribute( 
				"select", expression );
			// expression is evaluated relative to each context node and becomes the field's text.
			field.AppendChild( valueOf );

			return queryTemplate;
		}

		private static XmlDocument buildAttributeContextXslDoc(
			Manifest manifest, String context, String expression )
		{
			String prefix = manifest.DefaultView.XslPrefix;
			String rootName = manifest.Template.Doc.DocumentElement.Name;

			XmlDocument queryTemplate =
				( XmlDocument ) manifest.QueryXsltTempDoc.CloneNode( true );


			XmlElement template = queryTemplate.CreateElement(
				prefix, "template", JetConstant.URI_XSL );
			template.SetAttribute( 
				"match", rootName );
			queryTemplate.DocumentElement.AppendChild( template );
			
			XmlElement result = queryTemplate.CreateElement(
				"result" );
			template.AppendChild( result );
			
			XmlElement foreach_each = queryTemplate.CreateElement(
				prefix, "for-each", JetConstant.URI_XSL );
			foreach_each.SetAttribute( 
				"select", context );
			result.AppendChild( foreach_each );

			XmlElement field = queryTemplate.CreateElement(
				"field" );
			foreach_each.AppendChild( field );
			XmlElement fieldID = queryTemplate.CreateElement( 
				prefix, "attribute", JetConstant.URI_XSL );
			fieldID.SetAttribute(
				"name", JetConstant.JetId );
			field.AppendChild( fieldID );
			XmlElement fieldID_valueOf = queryTemplate.CreateElement(
				prefix, "value-of", JetConstant.URI_XSL );
			fieldID_valueOf.SetAttribute( 
				"select", "../@" + JetConstant.JetId );
			fieldID.AppendChild( fieldID_valueOf );
			XmlElement attrName = queryTemplate.CreateElement( 
				prefix, "attribute", JetConstant.URI_XSL );
			attrName.SetAttribute(
				"name", JetConstant.AttributeName );
			field.AppendChild( attrName );
			XmlElement attrName_valueOf = queryTemplate.CreateElement(
				prefix, "value-of", JetConstant.URI_XSL );
			// name() yields the attribute's qualified name, so each field records which attribute
			// it came from.
			attrName_valueOf.SetAttribute( 
				"select", "name()" );
			attrName.AppendChild( attrName_valueOf );
			// This follows both attribute instructions, keeping the attributes ahead of the text
			// content as XSLT requires.
			XmlElement valueOf = queryTemplate.CreateElement( 
				prefix, "value-of", JetConstant.URI_XSL );
			valueOf.SetAttribute( 
				"select", expression );
			field.AppendChild( valueOf );

			return queryTemplate;
		}
	}
}
