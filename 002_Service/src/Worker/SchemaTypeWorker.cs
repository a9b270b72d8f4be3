/*
 * Resolves schema type information for form fields from the manifest's linked XSD documents, and
 * records which schema elements hold XHTML content. A lookup strips the node prefix, tries each
 * schema link in order and stops at the first non-null result, falling back to an unknown type.
 * Within a link, the element or attribute declaration is found by name. Its type is tried as a
 * built-in XSD type, an optional-style type, a named or inline simple type, a complex type with
 * simple content, and an any-content type, in that order, and the nillable flag is copied onto the
 * result. The XHTML name list must be built before either name check reads it.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web;
using System.Web.Caching;
using System.Collections;
using System.Security.Cryptography;
using BravoRo.Service;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// SchemaTypeWorker
	/// </summary>
	internal class SchemaTypeWorker {
		/// <summary>
		/// Links are searched in manifest order, so when two schemas declare the same name the
		/// first link wins. A link whose declaration is found but whose type isn't recognized
		/// returns an unknown type, and that also ends the search.
		/// </summary>
		public static SchemaType findSchemaType(Manifest manifest, string nodeName, string nsUri)	{
			nodeName = DOMUtil.getNodeNameWithoutPrefix(nodeName);
			foreach (SchemaLink schemaLink in manifest.SchemaLinkList) {
				SchemaType schemaType = findSchemaTypeInSchemaLink(manifest, schemaLink, nodeName, nsUri);
				if (schemaType != null) {
					return schemaType;
				}
			}
			return SchemaType.createUnknownType();
		}
		
		/// <summary>
		/// Returns null, so the caller tries the next link, in these cases: the link has no target
		/// namespace, the schema root doesn't declare the XSD namespace, the node's namespace
		/// differs from the target (an empty nsUri matches any link), or no declaration of that
		/// name exists.
		/// </summary>
		private static SchemaType findSchemaTypeInSchemaLink(Manifest manifest,
				SchemaLink schemaLink, string nodeName, string nsUri) {
			XmlDocument schemaDoc = schemaLink.SchemaDoc;
			string targetNsUri = schemaLink.TargetNamespace;

			string xsdPrefix = getNsPrefix(schemaDoc, JetConstant.URI_XSD);
			if (targetNsUri == null || xsdPrefix == null) {
				return null;
			}
			if (targetNsUri.Equals(nsUri) || nsUri.Length <= 0) {
				// find type directly
				string xsdXPath = null;
				// A leading @ marks an attribute. For example, @code selects the first attribute
				// declaration named code anywhere in the schema, while code selects the first
				// element declaration with that name.
				if (nodeName.StartsWith("@")) {
					nodeName = nodeName.Substring(1);
					xsdXPath = "//" + NamespaceUtil.toFullName(xsdPrefix, "attribute") + "[@name='" + nodeName + "']";
				}
				else {
					xsdXPath = "//" + NamespaceUtil.toFullName(xsdPrefix, "element") + "[@name='" + nodeName + "']";
				}

				XmlElement schemaElement =
					(XmlElement)DOMUtil.selectANode(schemaDoc.DocumentElement, xsdXPath, schemaLink.NsResolver);
				if (schemaElement != null) {
					// The checks run in a fixed order and the first non-null result wins, so a
					// type attribute naming a built-in XSD type is never looked up as a simple
					// type.
					SchemaType schemaType1 = parseXSDType(schemaElement, xsdPrefix);
					if (schemaType1 != null) {
						setNillable(schemaElement, schemaType1);
						return schemaType1;
					}

					SchemaType schemaType2 = parseADOType(schemaDoc, schemaElement);
					if (schemaType2 != null) {
						setNillable(schemaElement, schemaType2);
						return schemaType2;
					}

					SchemaType schemaType3 = checkSimpleType(manifest, schemaLink, schemaElement);
					if (schemaType3 != null) {
						setNillable(schemaElement, schemaType3);
						return schemaType3;
					}

					SchemaType schemaType4 = checkComplexType(schemaDoc, schemaElement);
					if (schemaType4 != null) {
						setNillable(schemaElement, schemaType4);
						return schemaType4;
					}

					if (isAny(schemaElement)) {
						SchemaType anyType = SchemaType.createAnyType();
						setNillable(schemaElement, anyType);
						return anyType;
					}

					return SchemaType.createUnknownType();
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Nillable is true only when the nillable attribute equals true in any letter case. A
		/// missing attribute reads as an empty string and gives false.
		/// </summary>
		private static void setNillable(XmlElement schemaElement, SchemaType schemaType) {
			string nillable = SchemaType.false_value;
			string nillableValue = schemaElement.GetAttribute("nillable");
			if (nillableValue != null && nillableValue.ToLower().Equals("true")) {
				nillable = SchemaType.true_value;
			}
			schemaType.Nillable = nillable;
		}
		
		/// <summary>
		/// Matches the type attribute against a fixed set of optional and no-timezone type names
		/// under the Q and D namespace prefixes the schema root declares, Q first. Short maps to
		/// the optional int type and decimal to the optional double type. A prefix the schema
		/// doesn't declare is skipped. When nothing matches, null sends the caller on to simple
		/// types.
		/// </summary>
		private static SchemaType parseADOType(XmlDocument schemaDoc,
			XmlElement schemaElement) {
			string qPrefix = getNsPrefix(schemaDoc, JetConstant.URI_Q);
			string dPrefix = getNsPrefix(schemaDoc, JetConstant.URI_D);
			string typeValue = schemaElement.GetAttribute("type");
			if (typeValue.Length > 0) {
				SchemaType schemaType = new SchemaType();
				
				string[] prefixes = { qPrefix, dPrefix };

				foreach (string prefix in prefixes) {
					if (prefix != null) {
						{
							string _type = NamespaceUtil.toFullName(prefix, SchemaType.optional_int);
							if (typeValue.Equals(_type)) {
								return SchemaType.createOptionalInt();
							}
						}
						{
							string _type = NamespaceUtil.toFullName(prefix, SchemaType.optional_short);
							if (typeValue.Equals(_type)) {
								return SchemaType.createOptionalInt();
							}
						}

						{
							string _type = NamespaceUtil.toFullName(prefix, SchemaType.optional_double);
							if (typeValue.Equals(_type)) {
								return SchemaType.createOptionalDouble();
							}
						}
						{
							string _type = NamespaceUtil.toFullName(prefix, SchemaType.optional_decimal);
							if (typeValue.Equals(_type)) {
								return SchemaType.createOptionalDouble();
							}
						}

						{
							string _type = NamespaceUtil.toFullName(prefix, SchemaType.optional_Boolean);
							if (typeValue.Equals(_type)) {
								return SchemaType.createOptionalBoolean();
							}
						}
						
						{
							string _type = NamespaceUtil.toFullName(prefix, SchemaType.optional_dateTime_notz);
							if (typeValue.Equals(_type)) {
								return SchemaType.createOptionalDateTimeNotz();
							}
						}

						{
							string _type = NamespaceUtil.toFullName(prefix, SchemaType.dateTime_notz);
							if (typeValue.Equals(_type)) {
								return SchemaType.createDateTimeNotz();
							}
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Maps a type attribute written with the schema's XSD prefix to a coarser type. Integer
		/// and int become integer; double, decimal and float become double; the other recognized
		/// names keep their own type. Any other value, including a type with a different prefix,
		/// returns null so the next check can run.
		/// </summary>
		private static SchemaType parseXSDType(XmlElement schemaElement, string xsdPrefix) {
			string typeValue = schemaElement.GetAttribute("type");
			if (typeValue.Length > 0) {
				SchemaType schemaType = new SchemaType();

				if (typeValue.Equals(NamespaceUtil.toFullName(xsdPrefix, SchemaType._integer))) {
					schemaType.Type = SchemaType._integer;
				}
				else if (typeValue.Equals(NamespaceUtil.toFullName(xsdPrefix, SchemaType._int))) {
					schemaType.Type = SchemaType._integer;
				}
				else if (typeValue.Equals(NamespaceUtil.toFullName(xsdPrefix, SchemaType._double))) {
					schemaType.Type = SchemaType._double;
				}
				else if (typeValue.Equals(NamespaceUtil.toFullName(xsdPrefix, SchemaType._decimal))) {
					schemaType.Type = SchemaType._double;
				}
				else if (typeValue.Equals(NamespaceUtil.toFullName(xsdPrefix, SchemaType._float))) {
					schemaType.Type = SchemaType._double;
				}
				else if (typeValue.Equals(NamespaceUtil.toFullName(xsdPrefix, SchemaType._boolean))) {
					schemaType.Type = SchemaType._boolean;
				}
				else if (typeValue.Equals(NamespaceUtil.toFullName(xsdPrefix, SchemaType._anyURI))) {
					schemaType.Type = SchemaType._anyURI;
				}
				else if (typeValue.Equals(NamespaceUtil.toFullName(xsdPrefix, SchemaType._date))) {
					schemaType.Type = SchemaType._date;
				}
				else if (typeValue.Equals(NamespaceUtil.toFullName(xsdPrefix, SchemaType._time))) {
					schemaType.Type = SchemaType._time;
				}
				else if (typeValue.Equals(NamespaceUtil.toFullName(xsdPrefix, SchemaType._dateTime))) {
					schemaType.Type = SchemaType._dateTime;
				}
				else if (typeValue.Equals(NamespaceUtil.toFullName(xsdPrefix, SchemaType._string))) {
					schemaType.Type = SchemaType._string;
				}
				else if (typeValue.Equals(NamespaceUtil.toFullName(xsdPrefix, SchemaType._base64Binary))) {
					schemaType.Type = SchemaType._base64Binary;
				}
				else {
					return null;
				}

				return schemaType;
			}
			return null;
		}
		
		/// <summary>
		/// Get SchemaType by complexType
		/// </summary>
		public static SchemaType checkComplexType(XmlDocument schemaDoc, XmlElement schemaElement) {
			XmlElement complexTypeElement = DOMUtil.findChildElementByLocalName(schemaElement, "complexType");
			if (complexTypeElement != null) {
				XmlElement simpleContent1 = DOMUtil.findChildElementByLocalName(complexTypeElement, "simpleContent");
				if (simpleContent1 != null) {
					XmlElement extension1 = DOMUtil.findChildElementByLocalName(simpleContent1, "extension");
					if (extension1 != null) {
						string baseType = extension1.GetAttribute("base");
						foreach (string type in SchemaType.SimpleTypes) {
							if (baseType.Equals(NamespaceUtil.toFullName(extension1.Prefix, type))) {
								SchemaType schemaType = new SchemaType();
								schemaType.Type = type;
								setNillable(schemaElement, schemaType);
								return schemaType;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Get simpleType define
		/// </summary>
		private static SchemaType checkSimpleType(Manifest manifest, SchemaLink schemaLink, XmlElement schemaElement) {
			// With no type attribute, an inline simpleType child is checked instead. Otherwise the
			// local part of the type is matched by name against simpleType declarations directly
			// under this link's schema root.
			string typeValue = schemaElement.GetAttribute("type");
			if (typeValue == null || typeValue.Length <= 0) {
				// check inner type
				SchemaType innerSchemaType = checkInnerSimpleType(manifest, schemaLink, schemaElement);
				return innerSchemaType;
			}
			string typeName = NamespaceUtil.getLocalName(typeValue);
			XmlElement schemaDocElement = schemaLink.SchemaDoc.DocumentElement;
			XmlElement simpleTypeElement = DOMUtil.findChildElementByLocalNameAndAttr(schemaDocElement, "simpleType", "name", typeName);
			if (simpleTypeElement == null) {
				return null;
			}

			return parseSimpleType(manifest, schemaLink, schemaElement, simpleTypeElement);
		}

		/// <summary>
		/// Get simpleType define
		/// </summary>
		private static SchemaType checkInnerSimpleType(Manifest manifest, SchemaLink schemaLink, XmlElement schemaElement) {
			XmlElement simpleTypeElement = DOMUtil.findChildElementByLocalName(schemaElement, "simpleType");
			if (simpleTypeElement == null) {
				return null;
			}

			return parseSimpleType(manifest, schemaLink, schemaElement, simpleTypeElement);
		}

		/// <summary>
		/// Reads the restriction base and keeps facets by family. String and anyURI keep the
		/// minLength and maxLength values; integer and decimal keep minInclusive and maxInclusive;
		/// base64Binary keeps none. Missing facets stay null. Any other base, such as date or int,
		/// returns null, so such a restriction falls through to the complex type and any checks.
		/// </summary>
		private static SchemaType parseSimpleType(Manifest manifest, SchemaLink schemaLink, XmlElement schemaElement, XmlElement simpleTypeElement) {
			XmlElement restrictionElement = DOMUtil.findChildElementByLocalName(simpleTypeElement, "restriction");
			if (restrictionElement == null) {
				return null;
			}
			string baseValue = restrictionElement.GetAttribute("base");
			if (baseValue == null || baseValue.Length <= 0) {
				return null;
			}
			
			// find base type
			string typeBase = parseTypeBaseName(manifest, schemaLink, baseValue);
			
			if (typeBase.Equals("string") || typeBase.Equals("anyURI")) {
				// String
				string minLength = null;
				XmlElement minLengthElement = DOMUtil.findChildElementByLocalName(restrictionElement, "minLength");
				if (minLengthElement != null) {
					minLength = minLengthElement.GetAttribute("value");
				}
				
				string maxLength = null;
				XmlElement maxLengthElement = DOMUtil.findChildElementByLocalName(restrictionElement, "maxLength");
				if (maxLengthElement != null) {
					maxLength = maxLengthElement.GetAttribute("value");
				}

				SchemaType schemaType = new SchemaType();
				schemaType.Type = typeBase;
				schemaType.MinLength = minLength;
				schemaType.MaxLength = maxLength;

				return schemaType;
			}
			else if (typeBase.Equals("integer") || typeBase.Equals("decimal")) {
				// Integer or Decimal
				string minInclusive = null;
				XmlElement minInclusiveElement = DOMUtil.findChildElementByLocalName(restrictionElement, "minInclusive");
				if (minInclusiveElement != null) {
					minInclusive = minInclusiveElement.GetAttribute("value");
				}
				
				string maxInclusive = null;
				XmlElement maxInclusiveElement = DOMUtil.findChildElementByLocalName(restrictionElement, "maxInclusive");
				if (maxInclusiveElement != null) {
					maxInclusive = maxInclusiveElement.GetAttribute("value");
				}

				SchemaType schemaType = new SchemaType();
				schemaType.Type = typeBase;
				schemaType.MinInclusive = minInclusive;
				schemaType.MaxInclusive = maxInclusive;

				return schemaType;
			}
			else if (typeBase.Equals("base64Binary")) {
				// Base64Binary
				SchemaType schemaType = new SchemaType();
				schemaType.Type = SchemaType._base64Binary;

				return schemaType;
			}
			
			return null;
		}

		/// <summary>
		/// A base in the XSD namespace returns its local part. A prefixed base from another
		/// namespace is looked up as a top-level simpleType in each link with that target
		/// namespace, and that type's own restriction base is used when it is built-in. For
		/// example, t:Code restricting an XSD string gives string. Only one level is followed. A
		/// chain of two user types, or an unprefixed base, comes back unchanged with its prefix,
		/// and that matches none of the families in parseSimpleType.
		/// </summary>
		private static string parseTypeBaseName(Manifest manifest, SchemaLink schemaLink, string typeBase) {
			if (isBuiltInType(schemaLink, typeBase)) {
				return NamespaceUtil.getLocalName(typeBase);
			}

			string typeNsUri = getTypeNsUri(schemaLink, typeBase);
			if (typeNsUri != null) {
				string typeName = NamespaceUtil.getLocalName(typeBase);
				foreach (SchemaLink schemaLink1 in manifest.SchemaLinkList) {
					if (schemaLink1.TargetNamespace != null && schemaLink1.TargetNamespace.Equals(typeNsUri)) {
						XmlElement schemaDocElement = schemaLink1.SchemaDoc.DocumentElement;
						XmlElement simpleTypeElement = DOMUtil.findChildElementByLocalNameAndAttr(schemaDocElement, "simpleType", "name", typeName);
						if (simpleTypeElement != null) {
							XmlElement restrictionElement = DOMUtil.findChildElementByLocalName(simpleTypeElement, "restriction");
							if (restrictionElement != null) {
								string baseValue = restrictionElement.GetAttribute("base");
								if (isBuiltInType(schemaLink1, baseValue)) {
									return NamespaceUtil.getLocalName(baseValue);
								}
							}
						}
					}
				}
			}
			
			return typeBase;
		}

		private static bool isBuiltInType(SchemaLink schemaLink, string typeBase) {
			string typeNsUri = getTypeNsUri(schemaLink, typeBase);
			if (typeNsUri != null && typeNsUri.Equals(JetConstant.URI_XSD)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only a prefixed name resolves a namespace, through the link's resolver. An unprefixed or
		/// null name gives null, so it counts as neither built-in nor user-defined.
		/// </summary>
		private static string getTypeNsUri(SchemaLink schemaLink, string typeBase) {
			if (typeBase != null) {
				string typePrefix = NamespaceUtil.getPrefix(typeBase);
				if (typePrefix != null) {
					string typeNsUri = schemaLink.NsResolver.GetURI(typePrefix);
					return typeNsUri;
				}
			}
			return null;
		}
		
		/// <summary>
		/// True only for the nesting complexType, then sequence, then any, directly beneath the
		/// declaration.
		/// </summary>
		private static bool isAny(XmlElement schemaElement) {
			XmlElement complexTypeElement = DOMUtil.findChildElementByLocalName(schemaElement, "complexType");
			if (complexTypeElement != null) {
				XmlElement sequenceElement = DOMUtil.findChildElementByLocalName(complexTypeElement, "sequence");
				if (sequenceElement != null) {
					XmlElement anyElement = DOMUtil.findChildElementByLocalName(sequenceElement, "any");
					if (anyElement != null) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Get name space prefix
		/// </summary>
		private static string getNsPrefix(XmlDocument schemaDoc, string uri) {
			foreach (XmlAttribute attr in schemaDoc.DocumentElement.Attributes) {
				if (attr.Value.Equals(uri)) {
					if (attr.Prefix != null && attr.Prefix.Equals("xmlns")) {
						return attr.LocalName;
					}
					else if (attr.Name.Equals("xmlns")) {
						return "";
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Build a field-name list which is in xhtml
		/// </summary>
		public static void buildXhtmlFieldNameList(Manifest manifest) {
			// The list is recreated on each call.
			manifest.XhtmlElementNameList = new ArrayList();

			XmlDocument schemaDoc = manifest.RootSchemaDef.SchemaLink.SchemaDoc;
			SimpleNamespaceResolver nsResolver = new SimpleNamespaceResolver(schemaDoc.NameTable);
			// The xsd prefix is bound here by the resolver, so the query matches whatever prefix
			// the schema itself uses. Only wildcards directly under a top-level element's
			// complexType sequence are selected.
			nsResolver.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");
			XmlNodeList nodes = DOMUtil.selectNodes(schemaDoc, "/xsd:schema/xsd:element/xsd:complexType/xsd:sequence/xsd:any", 0, nsResolver);

			foreach (XmlElement xhtmlElement in nodes) {
				string nsValue = xhtmlElement.GetAttribute("namespace");
				// Only a namespace attribute exactly equal to the XHTML namespace counts.
				if (nsValue.Equals("http://www.w3.org/1999/xhtml")) {
                    // Three steps up from the any element are sequence, complexType and the
                    // declaring element, whose name is recorded.
                    XmlElement parentElement = xhtmlElement.ParentNode.ParentNode.ParentNode as XmlElement;
                    string fieldName = parentElement.GetAttribute("name");
					if (fieldName != null && fieldName.Length > 0) {
						manifest.XhtmlElementNameList.Add(fieldName);
					}
				}
			}
		}

		/// <summary>
		/// Is the element name is xhtml element by local name
		/// </summary>
		public static bool isXhtmlElementByLocalName(Manifest manifest, string elementLocalName) {
			// Case-sensitive linear search. It needs buildXhtmlFieldNameList to have run first,
			// since the list is created there.
			foreach (string xhtmlElementName in manifest.XhtmlElementNameList) {
				if (xhtmlElementName.Equals(elementLocalName)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Is the element name is xhtml element by Full Name
		/// </summary>
		public static bool isXhtmlElementByFullName(Manifest manifest, string elementFullName) {
			// Text after the first colon is the local name, so my:notes checks notes. A name with
			// no colon, or one that starts with a colon, is checked as given.
			string elementLocalName = elementFullName;
			int pos = elementFullName.IndexOf(":");
			if (pos > 0) {
				elementLocalName = elementFullName.Substring(pos + 1);
			}
			return isXhtmlElementByLocalName(manifest, elementLocalName);
		}
	}
}
