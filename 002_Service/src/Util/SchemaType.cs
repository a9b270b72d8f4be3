/*
 * Holds the XSD type and facets of a bound node as strings. Every factory goes through create,
 * which sets only Type and Nillable and leaves the four facets null. An instance made without a
 * factory reports unknown and not nillable. The optional ADO factories map to plain XSD names with
 * Nillable "true", and the two dateTime factories differ only in that flag.
 */
using System;

namespace BravoRo.Service.Util
{
	/// <summary>The XSD type of a bound node, as written to the HTML control (JetConstant.HTML_SCHEMA_*)</summary>
	public class SchemaType
	{
		// XSD built-in types (local names)
		public const string _string = "string";
		public const string _boolean = "boolean";
		/// <summary>
		/// _integer and _int are separate names; the optional int factory uses _integer, never
		/// _int.
		/// </summary>
		public const string _integer = "integer";
		public const string _int = "int";
		public const string _double = "double";
		public const string _decimal = "decimal";
		public const string _float = "float";
		public const string _date = "date";
		public const string _time = "time";
		public const string _dateTime = "dateTime";
		public const string _anyURI = "anyURI";
		public const string _base64Binary = "base64Binary";

		// a node declared by xsd:any, and a node whose type is not found
		public const string _any = "any";
		public const string _unknown = "unknown";

		// ADO data source types (d: and q: prefixes)
		public const string optional_int = "optional_int";
		public const string optional_short = "optional_short";
		public const string optional_double = "optional_double";
		public const string optional_decimal = "optional_decimal";
		public const string optional_Boolean = "optional_Boolean";
		public const string optional_dateTime_notz = "optional_dateTime_notz";
		public const string dateTime_notz = "dateTime_notz";

		// Nillable values
		public const string true_value = "true";
		public const string false_value = "false";

		/// <summary>the types a complexType with simpleContent may extend</summary>
		public static readonly string[] SimpleTypes = {
			_string, _boolean, _integer, _double, _date, _time, _dateTime, _anyURI, _base64Binary
		};

		/// <summary>
		/// A bare instance starts as the unknown type, not nillable, with every facet null.
		/// </summary>
		private string type = _unknown;
		private string nillable = false_value;
		/// <summary>
		/// The facets are kept as strings rather than numbers, so a caller must parse them before
		/// comparing; null means the facet is not set.
		/// </summary>
		private string minLength;
		private string maxLength;
		private string minInclusive;
		private string maxInclusive;

		public string Type
		{
			get { return type; }
			set { type = value; }
		}

		public string Nillable
		{
			get { return nillable; }
			set { nillable = value; }
		}

		public string MinLength
		{
			get { return minLength; }
			set { minLength = value; }
		}

		public string MaxLength
		{
			get { return maxLength; }
			set { maxLength = value; }
		}

		public string MinInclusive
		{
			get { return minInclusive; }
			set { minInclusive = value; }
		}

		public string MaxInclusive
		{
			get { return maxInclusive; }
			set { maxInclusive = value; }
		}

		public static SchemaType createUnknownType()
		{
			return create(_unknown, false_value);
		}

		public static SchemaType createAnyType()
		{
			return create(_any, false_value);
		}

		// the optional_* ADO types allow an empty (nil) value
		public static SchemaType createOptionalInt()
		{
			// The result carries the same XSD name as a plain integer field, so the control sees
			// the integer type and differs only by the nillable flag.
			return create(_integer, true_value);
		}

		public static SchemaType createOptionalDouble()
		{
			return create(_double, true_value);
		}

		public static SchemaType createOptionalBoolean()
		{
			return create(_boolean, true_value);
		}

		public static SchemaType createOptionalDateTimeNotz()
		{
			return create(_dateTime, true_value);
		}

		public static SchemaType createDateTimeNotz()
		{
			// This is the same dateTime type as the optional variant with Nillable "false"; the
			// notz distinction is not kept in the result.
			return create(_dateTime, false_value);
		}

		/// <summary>
		/// Facets are left null here for the caller to fill.
		/// </summary>
		private static SchemaType create(string type, string nillable)
		{
			SchemaType schemaType = new SchemaType();
			schemaType.Type = type;
			schemaType.Nillable = nillable;
			return schemaType;
		}
	}
}
