/*
 * Supplies string_compare, which returns x.CompareTo(y): negative, zero or positive by
 * culture-sensitive order.
 */
using System;
using System.Xml.XPath;
using System.Xml.Xsl;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	public class ExtMsxslFunction
	{
		public ExtMsxslFunction(Form frm)
		{
			
		}
		public int string_compare(String x, String y)
		{
			return x.CompareTo(y);
		}
	}
}
