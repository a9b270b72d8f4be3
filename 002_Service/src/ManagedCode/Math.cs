/*
 * Implements the IPMath aggregate functions over node lists, reading each node's text through
 * DOMUtil.getNodeValue and parsing it as an invariant-culture double. Avg, Max and Min share one
 * set of rules. Empty node values are skipped, and the first unparsable value ends the loop with
 * the string "NaN". A list with no non-empty values gives an empty string, and an input that is
 * not this library's XMLNodeList gives null. Nz and Eval always return null.
 */
using System;
using System.Xml;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.ManagedCode
{
	/// <summary>
	/// Summary description for Math.
	/// </summary>
	public class Math : IPMath
	{
		//New feature for v3.0.0/0
		private ExtXdMathFunction mathFunction;

        public Math(Form form)
        {
			mathFunction = new ExtXdMathFunction(form);
        }

        #region The implementation of IPMath.

        public object Avg(IXMLDOMNodeList pxmllistInput)
        {
            if (pxmllistInput is XMLNodeList)
            {
                // Example: node values "2", "" and "4" give value 6 and count 2, so the result is
                // 3.0; the empty node counts toward neither.
                double value = 0;
                int count = 0;
                bool hasValue = false;
                string resultString = "";
				XmlNodeList nodeList = ((XMLNodeList) pxmllistInput).XmlNodeList;
				foreach(XmlNode node in nodeList)
				{
					string nodeValue = DOMUtil.getNodeValue(node);
					if (nodeValue.Length > 0)
					{
						try
						{
							// InvariantCulture makes '.' the decimal separator whatever the server
							// culture, so "1.5" reads as one and a half everywhere.
							double doubleValue = Double.Parse(nodeValue, System.Globalization.CultureInfo.InvariantCulture);
							value += doubleValue;
							count++;
							hasValue = true;
						}
						catch (Exception)
						{
							// Any parse failure makes the whole result "NaN", even when earlier
							// values were valid; the string is returned, not double.NaN.
							resultString = "NaN";
							break;
						}
					}
				}
				if (resultString.Length > 0)
				{
					return resultString;
				}
				if (!hasValue)
				{
					return "";
				}
				return value / count;
            }
            return null;
        }

        public object Max(IXMLDOMNodeList pxmllistInput)
        {
			if (pxmllistInput is XMLNodeList)
			{
				double value = 0;
				bool hasValue = false;
				string resultString = "";
				XmlNodeList nodeList = ((XMLNodeList) pxmllistInput).XmlNodeList;
				foreach(XmlNode node in nodeList)
				{
					string nodeValue = DOMUtil.getNodeValue(node);
					if (nodeValue.Length > 0)
					{
						try
						{
							double doubleValue = Double.Parse(nodeValue, System.Globalization.CultureInfo.InvariantCulture);
							if (!hasValue)
							{
								// The first parsed value seeds the maximum, so all-negative lists
								// work: "-3" and "-5" give -3, where starting from the initial 0
								// would have given 0.
								value = doubleValue;
								hasValue = true;
							}
							else if (value < doubleValue)
							{
								value = doubleValue;
							}
						}
						catch (Exception)
						{
							resultString = "NaN";
							break;
						}
					}
				}
				if (resultString.Length > 0)
				{
					return resultString;
				}
				if (!hasValue)
				{
					return "";
				}
				return value;
			}
			return null;
		}

        public object Min(IXMLDOMNodeList pxmllistInput)
        {
			if (pxmllistInput is XMLNodeList)
			{
				double value = 0;
				bool hasValue = false;
				string resultString = "";
				XmlNodeList nodeList = ((XMLNodeList) pxmllistInput).XmlNodeList;
				foreach(XmlNode node in nodeList)
				{
					string nodeValue = DOMUtil.getNodeValue(node);
					if (nodeValue.Length > 0)
					{
						try
						{
							double doubleValue = Double.Parse(nodeValue, System.Globalization.CultureInfo.InvariantCulture);
							if (!hasValue)
							{
								// Uses the same seeding as Max: values "7", "2" and "9" give 7,
								// then 2, and 9 is not lower, so the result is 2.
								value = doubleValue;
								hasValue = true;
							}
							else if (value > doubleValue)
							{
								value = doubleValue;
							}
						}
						catch (Exception)
						{
							resultString = "NaN";
							break;
						}
					}
				}
				if (resultString.Length > 0)
				{
					return resultString;
				}
				if (!hasValue)
				{
					return "";
				}
				return value;
			}
			return null;
		}

        /// <summary>
        /// Nz and Eval compute nothing here; both return null for any input.
        /// </summary>
        public object Nz(IXMLDOMNodeList pxmllistInput)
        {
            return null;
        }

        public object Eval(IXMLDOMNodeList pxmllistContext, string bstrExpression)
        {
			return null;
        }

		#endregion

	}
}
