/*
 * Derives post-schema-validation information for a form's XML document and keeps xsi:nil
 * attributes in line with it. Nodes get schema info by validating the whole document or a single
 * node against the manifest's schema set, using a callback that ignores errors. fillPSVI then
 * walks an element or attribute type down to a built-in XML Schema type name and copies
 * restriction facets into a ParsedPSVI. Nillability comes from the schema declaration, or else
 * from the manifest's table of nillable types keyed by element name. clearXsiNil and checkXsiNil
 * add nil="true" to blank nillable leaf elements and remove it once they hold text.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for SchemaPSVI.
	/// </summary>
	internal class SchemaPSVI
	{
		/// <summary>
		/// The System.Xml assembly, used to reach the internal SchemaElementDecl type by name.
		/// </summary>
		static public Assembly XmlAssembly = new XmlDocument().GetType().Assembly;

	 	/// <summary>
	 	/// Non-public property of XmlSchemaElement, read by reflection in isNillabe.
	 	/// </summary>
	 	private static PropertyInfo ElementDeclProperty = 
			typeof(XmlSchemaElement).GetProperty( "ElementDecl", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty );

		private static PropertyInfo IsNillableProperty;

		/// <summary>
		/// IsNillable on SchemaElementDecl is looked up as public before runtime major version 4
		/// and as non-public from version 4 on.
		/// </summary>
		static SchemaPSVI()
		{
			Type SchemaElementDecl = XmlAssembly.GetType("System.Xml.Schema.SchemaElementDecl");
			if ( Environment.Version.Major < 4 ) {
				IsNillableProperty = SchemaElementDecl.GetProperty( "IsNillable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty );
			} else {
				IsNillableProperty = SchemaElementDecl.GetProperty( "IsNillable", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty );
			}
		}

		/// <summary>
		/// Rebuilds from scratch: clears the cached ParsedPSVI entries, revalidates the whole
		/// document when a schema set exists, then resets xsi:nil on every leaf element outside the
		/// XHTML namespace.
		/// </summary>
		public static void clearXsiNil(Form form)
		{
			form.PSVITable.Clear();

			JetIdCache cache = null;
			if (form.Manifest.SchemaSet != null)
			{
                // Created before validation and reset at the end, but only when a schema set
                // exists.
                cache = new JetIdCache(form.XmlDoc.DocumentElement);
				generatePSVI(form);
			}

            System.Xml.XmlElement docElement = form.XmlDoc.DocumentElement;
            System.Xml.XmlNodeList elementNodes =
                DOMUtil.selectNodes(docElement, "//*", 0, form.XmlNsResolver);
			foreach (XmlElement element in elementNodes)
			{
				// Only elements without element children get xsi:nil handling, and XHTML content
				// is left alone.
				if (!DOMUtil.hasElementChildren(element))
				{
                    if (element.NamespaceURI == null || !element.NamespaceURI.Equals("http://www.w3.org/1999/xhtml"))
                    {
                        resetXsiNil(form, element);
                    }
				}
			}
            if (cache != null)
            {
                cache.reset();
            }
		}

		/// <summary>
		/// Updates xsi:nil for one node after a change. Nodes with no owner document or from
		/// another document are ignored, as are non-elements and elements that have element
		/// children.
		/// </summary>
		public static void checkXsiNil(Form form, XmlNode node)
		{
			if (node.OwnerDocument == null)
			{
				return;
			}
			if (node.OwnerDocument!=form.XmlDoc)
			{
				return;
			}
			if (node is XmlElement)
			{
				XmlElement element = node as XmlElement;

				if (!DOMUtil.hasElementChildren(element))
				{
					// The JetId attribute, if present, is taken off while xsi:nil is reset and put
					// back afterwards, so the element carries it again when this returns.
					XmlAttribute jetId = element.GetAttributeNode(JetConstant.JetId);
					if (jetId!=null)
					{
						element.RemoveAttributeNode(jetId);
					}
					resetXsiNil(form,element);
					if (jetId!=null)
					{
						element.SetAttributeNode(jetId);
					}
				}
			}
		}

		/// <summary>
		/// For a nillable element, non-blank text removes xsi:nil and the xmlns:xsi declaration,
		/// while blank text adds both with nil="true". For a non-nillable element, only the nil
		/// attribute is removed, and only when text is present. Whitespace-only text counts as
		/// blank.
		/// </summary>
		private static void resetXsiNil(Form form, XmlElement element)
		{
			if (isNillable(form,element))
			{
				if (element.InnerText.Trim().Length>0)
				{
					element.RemoveAttribute("nil",JetConstant.URI_XSI);
					element.RemoveAttribute("xsi",JetConstant.URI_XMLNS);
				}
				else
				{
					XmlAttribute xsiAttr = form.XmlDoc.CreateAttribute("xmlns","xsi", JetConstant.URI_XMLNS);
					xsiAttr.Value = "http://www.w3.org/2001/XMLSchema-instance";
					element.SetAttributeNode(xsiAttr);

					XmlAttribute nilAttr = form.XmlDoc.CreateAttribute("xsi","nil", JetConstant.URI_XSI);
					nilAttr.Value = "true";
					element.SetAttributeNode(nilAttr);
				}
			}
			else
			{
				if (element.InnerText.Trim().Length>0)
				{
					element.RemoveAttribute("nil",JetConstant.URI_XSI);
				}
			}
		}

		/// <summary>
		/// Returns "true" or "false", or null when there is no schema info or element declaration,
		/// or when a referenced global element is missing. An element declared by ref is looked up
		/// among the schema set's global elements.
		/// </summary>
		internal static string isNillabe(Form form, XmlNode node)
		{
			string nillable = null;
			if (ensurePSVI(form,node))
			{
				if (node.SchemaInfo != null)
				{
					XmlSchemaElement schemaElement = node.SchemaInfo.SchemaElement;
					if (schemaElement !=null)
					{
						XmlSchemaElement updatedElement = schemaElement;
						while (!updatedElement.RefName.IsEmpty)
						{
							updatedElement = form.Manifest.SchemaSet.GlobalElements[schemaElement.RefName] as XmlSchemaElement;
							if (updatedElement==null)
							{
								return null;
							}
						}
						if (updatedElement != null)
						{
							if (updatedElement.IsNillable)
							{
								nillable = "true";
							}
							else
							{
								nillable = "false";
							}

						}
						else
						{
							object elementDecleration = ElementDeclProperty.GetValue(schemaElement,null);
							if (elementDecleration != null) {
								bool isNillable = (bool)IsNillableProperty.GetValue(elementDecleration, null); 
								if (isNillable)
								{
									nillable = "true";
								}
								else
								{
									nillable = "false";
								}
							}
						}
					}
				}
			}
			return nillable;
		}

		// a more simple adoption of isNillabe(form,node)
		private static bool isNillable(Form form, XmlElement element)
		{
			// Uses the cached nillability and computes it on first use. If the schema gives no
			// answer, an element whose name is a key in NillableSchemaTypeTable counts as
			// nillable; otherwise the result is false.
			ParsedPSVI psvi = ParsedPSVI.GetParsedPSVI(form, element);
			
			if (psvi!=null)
			{
				if (!psvi.NillableProcessed)
				{
					psvi.Nillabe = isNillabe(form,element);
					psvi.NillableProcessed = true;
					if (psvi.Nillabe!=null)
					{
						return psvi.NillableBooleanValue;
					}
				}
				else if (psvi.Nillabe != null)
				{
					return psvi.NillableBooleanValue;
				}
			}
			if (form.Manifest.NillableSchemaTypeTable!=null)
			{
				SchemaType nillableSchType = (SchemaType) form.Manifest.NillableSchemaTypeTable[element.Name];
				if (nillableSchType != null)
				{
					return true;
				}
			}
			return false;

		}

		/// <summary>
		/// Returns true when the schema info already names a declaration, or after validating the
		/// node against the schema set. A missing schema set gives false, and so does any
		/// exception, which is logged with the node path and publish URL.
		/// </summary>
		public static bool ensurePSVI(Form form, XmlNode node)
		{
			try
			{
				XmlSchemaSet schemaSet = form.Manifest.SchemaSet;
				if (schemaSet != null)
				{
					IXmlSchemaInfo schemaInfo = node.SchemaInfo;
					if (schemaInfo!=null)
					{
						if (schemaInfo.SchemaElement!=null || schemaInfo.SchemaAttribute!=null)
						{
							return true;
						}
					}

					ValidationEventHandler handler = new ValidationEventHandler(validateCallBack);
					// Validation uses XmlDoc.Schemas, which generatePSVI assigns from the
					// manifest, and it populates the node's SchemaInfo as a result.
					form.XmlDoc.Validate(handler,node);
					return true;
				}
			}
			catch (Exception ex)
			{
				FileLog.log("Exception in ensurePSVI: "+DOMUtil.getNodePath(node));
				FileLog.log("PublishUrl: "+form.Manifest.PublishUrl);
				FileLog.log(ex);
			}
			return false;
		}

		private static void generatePSVI(Form form)
		{
			ValidationEventHandler handler = new ValidationEventHandler(validateCallBack);

			// Schemas is assigned before Validate so the whole document receives schema info for
			// later SchemaInfo reads.
			form.XmlDoc.Schemas = form.Manifest.SchemaSet;
			form.XmlDoc.Validate(handler);
		}

		/// <summary>
		/// Because a handler is supplied, Validate reports errors to it instead of throwing
		/// XmlSchemaValidationException.
		/// </summary>
		private static void validateCallBack(object sender, ValidationEventArgs args)
		{
			// just a dummy, do nothing, especial not throw any exceptions
		}


		// result is null if there is no schema
		public static IXmlSchemaInfo getSchemaInfo(Form form, XmlNode node)
		{
			// Unlike ensurePSVI, this never validates; it returns the node's current SchemaInfo as
			// it stands.
			if (! (node is XmlAttribute) && ! (node is XmlElement))
			{
				// some node, whose SchemaInfo property is meaningless -> get out
				return null;
			}
			if (form.Manifest.SchemaSet != null)
			{
				IXmlSchemaInfo info = node.SchemaInfo;

				return info;
			}
			return null;
		}

		/// <summary>
		/// Fills type and facets from the type of the element declaration or the attribute
		/// declaration. Attributes are marked non-nillable, since xsi:nil applies only to elements.
		/// </summary>
		public static void fillPSVI(Form form, System.Xml.XmlNode node, ParsedPSVI psvi)
		{
			if (ensurePSVI(form, node))
			{
				if (node.SchemaInfo.SchemaElement!=null)
				{
					fillPSVI(form, node.SchemaInfo.SchemaElement.ElementSchemaType, psvi);
				}
				if (node.SchemaInfo.SchemaAttribute != null)
				{
					fillPSVI(form, (node.SchemaInfo.SchemaAttribute as XmlSchemaAttribute).AttributeSchemaType, psvi);
					psvi.Nillabe = "false";
					psvi.NillableProcessed = true;
				}
			}
		}

		/// <summary>
		/// Dispatches on simple or complex type; any other schema type leaves psvi unchanged.
		/// </summary>
		private static string fillPSVI(Form form, XmlSchemaType schemaType, ParsedPSVI psvi)
		{
			if (schemaType is XmlSchemaSimpleType)
			{
				fillPSVI(form, schemaType as XmlSchemaSimpleType, psvi);
			}
			else if (schemaType is XmlSchemaComplexType)
			{
				fillPSVI(form, schemaType as XmlSchemaComplexType, psvi);
			}

			return null;
		}

		private static void fillPSVI(Form form, XmlSchemaSimpleType simpleType, ParsedPSVI psvi)
		{
			// A built-in XML Schema type ends the walk and sets Type to its local name, such as
			// "decimal". A type derived by restriction recurses into its base first, so the
			// built-in ancestor's name is set, then adds its own facets. Other derivations leave
			// psvi unchanged.
			if (simpleType.QualifiedName.Namespace != null && simpleType.QualifiedName.Namespace.Equals("http://www.w3.org/2001/XMLSchema"))
			{
				psvi.Type = simpleType.QualifiedName.Name;
			}
			else if (simpleType.DerivedBy==XmlSchemaDerivationMethod.Restriction)
			{
				// The base is filled first so the derived type's facets overwrite the base's: a
				// maxLength of 10 on the base and 5 here leaves "5".
				fillPSVI(form, simpleType.BaseXmlSchemaType, psvi);

				XmlSchemaSimpleTypeRestriction restriction = (simpleType.Content as XmlSchemaSimpleTypeRestriction);
				fillFacets(form,restriction.Facets,psvi);
			}
		}

		private static void fillPSVI(Form form, XmlSchemaComplexType complexType, ParsedPSVI psvi)
		{
			// Only complex types with simple content yield a type; other content models leave psvi
			// unchanged. An extension finds its base by name, while a restriction tries an inline
			// BaseType, then a built-in name, then a global type, and then adds its own facets.
			if (complexType.ContentModel is XmlSchemaSimpleContent)
			{
				XmlSchemaSimpleContent simpleContent = complexType.ContentModel as XmlSchemaSimpleContent;
				if (simpleContent.Content is XmlSchemaSimpleContentExtension)
				{
					XmlSchemaSimpleContentExtension ssce = simpleContent.Content as XmlSchemaSimpleContentExtension;
					XmlQualifiedName baseTypeName = ssce.BaseTypeName;
					if (!baseTypeName.IsEmpty)
					{
						if (baseTypeName.Namespace != null && baseTypeName.Namespace.Equals("http://www.w3.org/2001/XMLSchema"))
						{
							psvi.Type = baseTypeName.Name;
						}
						else
						{
							// A base type name not found among the schema set's global types is
							// skipped without error.
							XmlSchemaType baseSchemaType = form.Manifest.SchemaSet.GlobalTypes[baseTypeName] as XmlSchemaType;
							if (baseSchemaType != null)
							{
								fillPSVI(form,baseSchemaType,psvi);
							}
						}
					}
				}
				else if (simpleContent.Content is XmlSchemaSimpleContentRestriction)
				{
					XmlSchemaSimpleContentRestriction ssce = simpleContent.Content as XmlSchemaSimpleContentRestriction;
					if (ssce.BaseType!=null)
					{
						fillPSVI(form, ssce.BaseType, psvi);
					}
					else if (ssce.BaseTypeName.Namespace != null && ssce.BaseTypeName.Namespace.Equals("http://www.w3.org/2001/XMLSchema"))
					{
						psvi.Type = ssce.BaseTypeName.Name;
					}
					else
					{
						XmlSchemaType baseSchemaType = form.Manifest.SchemaSet.GlobalTypes[ssce.BaseTypeName] as XmlSchemaType;
						if (baseSchemaType != null)
						{
							fillPSVI(form,baseSchemaType,psvi);
						}
					}

					fillFacets(form,ssce.Facets,psvi);
				}				
			}
		}

		private static void fillFacets(Form form, XmlSchemaObjectCollection facets, ParsedPSVI psvi)
		{
			// Each facet kind overwrites its matching property, so with several enumeration or
			// pattern facets only the last remains: enumerations "a" then "b" leave Enumeration as
			// "b".
			foreach(XmlSchemaObject schemaObj in facets)
			{
				XmlSchemaFacet facetObj = (XmlSchemaFacet)schemaObj;

				if (facetObj is XmlSchemaPatternFacet)
				{
					XmlSchemaPatternFacet patternFacet = facetObj as XmlSchemaPatternFacet;
					psvi.Pattern = patternFacet.Value;
				}
				else if (facetObj is XmlSchemaEnumerationFacet)
				{
					XmlSchemaEnumerationFacet patternFacet = facetObj as XmlSchemaEnumerationFacet;
					psvi.Enumeration = patternFacet.Value;
				}
				else if (facetObj is XmlSchemaLengthFacet)
				{
					XmlSchemaLengthFacet patternFacet = facetObj as XmlSchemaLengthFacet;
					psvi.Length = patternFacet.Value;
				}
				else if (facetObj is XmlSchemaMinLengthFacet)
				{
					XmlSchemaMinLengthFacet patternFacet = facetObj as XmlSchemaMinLengthFacet;
					psvi.MinLength = patternFacet.Value;
				}
				else if (facetObj is XmlSchemaMaxLengthFacet)
				{
					XmlSchemaMaxLengthFacet patternFacet = facetObj as XmlSchemaMaxLengthFacet;
					psvi.MaxLength = patternFacet.Value;
				}
				else if (facetObj is XmlSchemaMinInclusiveFacet)
				{
					XmlSchemaMinInclusiveFacet patternFacet = facetObj as XmlSchemaMinInclusiveFacet;
					psvi.MinInclusive = patternFacet.Value;
				}
				else if (facetObj is XmlSchemaMaxInclusiveFacet)
				{
					XmlSchemaMaxInclusiveFacet patternFacet = facetObj as XmlSchemaMaxInclusiveFacet;
					psvi.MaxInclusive = patternFacet.Value;
				}
				else if (facetObj is XmlSchemaMinExclusiveFacet)
				{
					XmlSchemaMinExclusiveFacet patternFacet = facetObj as XmlSchemaMinExclusiveFacet;
					psvi.MinExclusive = patternFacet.Value;
				}
				else if (facetObj is XmlSchemaMaxExclusiveFacet)
				{
					XmlSchemaMaxExclusiveFacet patternFacet = facetObj as XmlSchemaMaxExclusiveFacet;
					psvi.MaxExclusive = patternFacet.Value;
				}
				else if (facetObj is XmlSchemaFractionDigitsFacet)
				{
					XmlSchemaFractionDigitsFacet patternFacet = facetObj as XmlSchemaFractionDigitsFacet;
					psvi.FractionDigits = patternFacet.Value;
				}
				else if (facetObj is XmlSchemaTotalDigitsFacet)
				{
					XmlSchemaTotalDigitsFacet patternFacet = facetObj as XmlSchemaTotalDigitsFacet;
					psvi.TotalDigits = patternFacet.Value;
				}
				else if (facetObj is XmlSchemaWhiteSpaceFacet)
				{
					XmlSchemaWhiteSpaceFacet patternFacet = facetObj as XmlSchemaWhiteSpaceFacet;
					psvi.WhiteSpace = patternFacet.Value;
				}
			}
		}
	}
}
