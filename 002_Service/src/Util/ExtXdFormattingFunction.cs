/*
 * Formats a value for display according to a data type and a format string. formatString takes
 * either an XPath node iterator, using its first node and that node's text, or any other object
 * converted to text. formatNode leaves the value unchanged when the node's schema type is string,
 * or when the form lists a schema error for that node. Otherwise it sends number, double,
 * percentage and currency types to NumberFormater, and date, time and datetime to their own
 * formatters.
 */
using System;
using System.Xml;
using System.Xml.XPath;

using BravoRo.Service.Entity;
using BravoRo.Service.Worker;

namespace BravoRo.Service.Util
{
	public class ExtXdFormattingFunction
	{
		private Form form;

		public ExtXdFormattingFunction( Form frm )
		{
			form = frm;
		}

		public String formatString( Object data, String type, String format )
		{
			String ret = innerFormatString( data, type, format );
			return ret;
		}

		private String innerFormatString( Object data, String type, String format )
		{
			String value = null;
			XmlNode node = null;
			
			if( data is XPathNodeIterator )
			{
				XPathNodeIterator xpi = ( XPathNodeIterator ) data;
				// Only the first node of the iterator is formatted; an empty iterator yields "".
				// The cast requires a navigator over a store whose nodes implement IHasXmlNode,
				// such as an XmlDocument.
				if( xpi.MoveNext() )
				{
					value = xpi.Current.Value;
					node = (( IHasXmlNode ) xpi.Current).GetNode();
				}
				else
				{
					return "";
				}

				// Without both a type and a format, the raw node text is returned unformatted.
				if( type == null || format == null )
				{
					return value;
				}

				return formatNode( form, node, value, type, format, false, true);
			}

			// Non-iterator data becomes text by concatenation (null gives "") and is formatted
			// with no node, so schema-type and field-error checks have no node to match.
			value = data + "";
			return formatNode( form, null, value, type, format, false, true );
		}

		public static String formatNode(
			Form form, XmlNode node, String nodeValue, String type, String format,
			bool setNodeValue, bool nodeValueFormatted )
		{
			// The schema type is compared without regard to case, so "String" also bypasses
			// formatting.
			String schemaType = ParsedPSVI.GetSchemaType( form, node );
			if( schemaType != null && schemaType.ToLower().Equals( "string" ) )
			{
				// string is needn't format
				return nodeValue;
			}
			
			// check fieldErrorList
			if( form.FieldErrorList != null )
			{
				foreach( FieldError fe in form.FieldErrorList )
				{
					// A field listed with a schema error keeps its raw value, so an invalid entry
					// is shown as typed rather than reformatted.
					if( fe.FieldNode.Equals( node) && fe.ErrorType.Equals( FieldError.SchemaError ) )
					{
						return nodeValue;
					}
				}
			}
			
			TypeFormat typeFormat = new TypeFormat(
				type, format );
			String ret = nodeValue;
			// A null value, or a type outside the listed ones, comes back unchanged.
			if( nodeValue != null )
			{
				if( type.Equals( NumberFormat.Number ) )
				{
					ret = NumberFormater.format(
						form, node, nodeValue, typeFormat, setNodeValue, nodeValueFormatted );
				}
				else if( type.Equals( NumberFormat.Double ) )
				{
					ret = NumberFormater.format(
						form, node, nodeValue, typeFormat, setNodeValue, nodeValueFormatted );
				}
				else if( type.Equals( NumberFormat.Percentage ) )
				{
					ret = NumberFormater.format(
						form, node, nodeValue, typeFormat, setNodeValue, nodeValueFormatted );
				}
				else if( type.Equals( NumberFormat.Currency ) )
				{
					ret = NumberFormater.format(
						form, node, nodeValue, typeFormat, setNodeValue, nodeValueFormatted );
				}
				else if( type.Equals( "date" ) )
				{
					ret = DateFormater.format(
						form, node, nodeValue, typeFormat, setNodeValue );
				}
				else if( type.Equals( "time" ) )
				{
					ret = TimeFormater.format(
						form, node, nodeValue, typeFormat, setNodeValue );
				}
				else if( type.Equals( "datetime" ) )
				{
					ret = DateTimeFormater.format(
						form, node, nodeValue, typeFormat, setNodeValue );
				}
				else
				{
					ret = nodeValue;
				}
			}
			else
			{
				ret = nodeValue;
			}

			return ret;
		}
	}
}
