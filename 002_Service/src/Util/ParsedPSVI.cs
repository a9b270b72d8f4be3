/*
 * Caches schema-derived facts about an element or attribute (its built-in type name, facet values
 * and nillability) in the form's PSVITable, keyed by schema declaration, so nodes that share a
 * declaration share one instance. GetParsedPSVI finds or creates the entry, and SetFullParsedPSVI
 * fills it lazily through SchemaPSVI. The two processed flags ensure each part is computed at most
 * once per instance. GetSchemaType combines both steps for callers that need only the type.
 */
using System;
using System.Xml;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for ParsedPSVI.
	/// </summary>
	public class ParsedPSVI 
	{
		private string _id;
		private string _type;
		private string _pattern;
		private string _enumeration;
		private string _length;
		private string _minLength;
		private string _maxLength;
		private string _minInclusive;
		private string _maxInclusive;
		private string _minExclusive;
		private string _maxExclusive;
		private string _fractionDigits;
		private string _totalDigits;
		private string _whiteSpace;
		private string _nillable;

		private bool _psviProcessed;
		private bool _nillableProcessed;

		/// <summary>
		/// Private, so instances come only from GetParsedPSVI, which supplies the id.
		/// </summary>
		private ParsedPSVI(string id)
		{
			_id = id;
		}

		public string ID
		{
			get { return _id; }
		}

		public string Type
		{
			get { return _type; }
			set	{ _type = value; }
		}

		public string Pattern
		{
			get { return _pattern; }
			set	{ _pattern = value; }
		}

		public string Enumeration
		{
			get { return _enumeration; }
			set	{ _enumeration = value; }
		}
		public string Length
		{
			get { return _length; }
			set	{ _length = value; }
		}
		public string MinLength
		{
			get { return _minLength; }
			set	{ _minLength = value; }
		}
		public string MaxLength
		{
			get { return _maxLength; }
			set	{ _maxLength = value; }
		}
		public string MinInclusive
		{
			get { return _minInclusive; }
			set	{ _minInclusive = value; }
		}
		public string MaxInclusive
		{
			get { return _maxInclusive; }
			set	{ _maxInclusive = value; }
		}
		public string MinExclusive
		{
			get { return _minExclusive; }
			set	{ _minExclusive = value; }
		}
		public string MaxExclusive
		{
			get { return _maxExclusive; }
			set	{ _maxExclusive = value; }
		}
		public string FractionDigits
		{
			get { return _fractionDigits; }
			set	{ _fractionDigits = value; }
		}
		public string TotalDigits
		{
			get { return _totalDigits; }
			set	{ _totalDigits = value; }
		}
		public string WhiteSpace
		{
			get { return _whiteSpace; }
			set	{ _whiteSpace = value; }
		}
		public string Nillabe
		{
			get { return _nillable; }
			set	{ _nillable = value; }
		}

		public bool PSVIProcessed
		{
			get { return _psviProcessed; }
			set	{ _psviProcessed = value; }
		}
		public bool NillableProcessed
		{
			get { return _nillableProcessed; }
			set	{ _nillableProcessed = value; }
		}
		/// <summary>
		/// Throws while nillability is unknown; any text other than exactly "true" counts as false.
		/// </summary>
		public bool NillableBooleanValue
		{
			get
			{
				if (Nillabe == null) 
				{
					throw new InvalidOperationException("ParsedPSVI "+ID+": Nillable is null.");
				}
				if (Nillabe.Equals("true")) 
				{
					return true;
				} 
				else 
				{
					return false;
				}
			}
		}
		/// <summary>
		/// Non-throwing form that reports "unknown" instead of null.
		/// </summary>
		public string NillableStringValue
		{
			get
			{
				if (Nillabe == null) 
				{
					return "unknown";
				} 
				return Nillabe;
			}
		}

		/// <summary>
		/// Keys on the element declaration, or on the attribute declaration when there is none. The
		/// id is the table size at creation, so the first entry gets "0" and the next "1" until the
		/// table is cleared. Returns null when schema info could not be ensured.
		/// </summary>
		public static ParsedPSVI GetParsedPSVI(Form form, XmlNode node)
		{
			if (SchemaPSVI.ensurePSVI(form, node))
			{
				System.Xml.Schema.XmlSchemaObject key = null;
				if (node.SchemaInfo.SchemaElement != null) {
					key = node.SchemaInfo.SchemaElement;
				} else {
					key = node.SchemaInfo.SchemaAttribute;
				}
				ParsedPSVI psvi = form.PSVITable[key] as ParsedPSVI;
				if (psvi == null)
				{
					psvi = new ParsedPSVI(form.PSVITable.Count.ToString());
					form.PSVITable[key] = psvi;
				}
				return psvi;
			}
			return null;
		}

		public static void SetFullParsedPSVI(Form form, XmlNode node, ParsedPSVI parsedPSVI)
		{
			// Nillability is filled first; for attributes, fillPSVI then overwrites it with
			// "false".
			if (!parsedPSVI.NillableProcessed)
			{
				parsedPSVI.Nillabe = SchemaPSVI.isNillabe(form,node);
				parsedPSVI.NillableProcessed = true;
			}

			if (!parsedPSVI.PSVIProcessed)
			{
				SchemaPSVI.fillPSVI(form,node,parsedPSVI);
				parsedPSVI.PSVIProcessed = true;
			}
		}

		public static string GetSchemaType(Form form, XmlNode node)
		{
			ParsedPSVI psvi = GetParsedPSVI(form, node);
			if (psvi != null)
			{
				// Besides the type, this fills facets and nillability as a side effect.
				if (!psvi.PSVIProcessed)
				{
					SetFullParsedPSVI(form, node, psvi);
				}

				return psvi.Type;
			}
			return null;
		}

	}
}
