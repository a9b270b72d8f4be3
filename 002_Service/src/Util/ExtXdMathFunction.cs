/*
 * Math helpers that take node sets as XPathNodeIterator: Eval evaluates an expression per node, Nz
 * puts 0 in place of empty values, and Min, Max and Avg aggregate numeric node values. Node-set
 * results are built in a fresh XmlDocument as item children under an item root and returned as an
 * iterator over /item/item. Min, Max and Avg parse with the invariant culture and skip blank
 * values. They return the string "NaN" as soon as any value fails to parse, and an empty string
 * when no value was read.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Collections;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	public class ExtXdMathFunction
	{
		private Form form;
		public ExtXdMathFunction(Form frm)
		{
			form = frm;
		}
		public object Eval(object param1, object param2)
		{
			// param2 is compiled once per node with the form's namespace resolver, so prefixed
			// names resolve. Each result is kept in node order.
			XPathNodeIterator ni = (XPathNodeIterator)param1;

			ArrayList list = new ArrayList();
			while (ni.MoveNext())
			{
				XPathExpression expr = ni.Current.Compile((string)param2);
				expr.SetContext(form.XmlNsResolver);
				object rs = ni.Current.Evaluate(expr);
				list.Add(rs);
			}
			XmlDocument resultDoc = new XmlDocument();
			XmlElement resultRoot = resultDoc.CreateElement("item");
			resultDoc.AppendChild(resultRoot);

			foreach (object o in list)
			{
				XmlElement element = resultDoc.CreateElement("item");
				// A node-set result contributes only its first node's value, and an empty node set
				// adds no item, so the output can have fewer items than the input had nodes. Any
				// other result, such as a number, string or boolean, is turned into text by string
				// concatenation.
				if (o is XPathNodeIterator)
				{
					XPathNodeIterator it = (XPathNodeIterator)o;
					if (it.MoveNext())
					{
						element.InnerText = it.Current.Value;
						resultRoot.AppendChild(element);
					}
				}
				else
				{
					element.InnerText = o + "";
					resultRoot.AppendChild(element);
				}
			}
			return resultDoc.CreateNavigator().Select("/item/item");
		}
		public object Nz(object param)
		{
			XPathNodeIterator ni = (XPathNodeIterator)param;

			XmlDocument doc = new XmlDocument();
			XmlElement element = doc.CreateElement("item");
			doc.AppendChild(element);
			while (ni.MoveNext())
			{
				XmlElement emp = doc.CreateElement("item");
				// Only a zero-length value becomes "0". The value is not trimmed here, so a
				// whitespace-only node is copied as it is. For inputs "" and "5" the result is the
				// items "0" and "5".
				if (ni.Current.Value.Length <= 0)
				{
					emp.InnerText = "0";
				}
				else
				{
					emp.InnerText = ni.Current.Value;
				}
				element.AppendChild(emp);
			}
			return doc.CreateNavigator().Select("/item/item");
		}
		public object Min(object param)
		{
			double min = 0;
			bool minDeclared = false;
			string naN = "";
			XPathNodeIterator ni = (XPathNodeIterator)param;
			while (ni.MoveNext())
			{
				string val = ni.Current.Value.Trim();
				if (val.Length <= 0)
				{
					continue;
				}
				try
				{
					// A value that cannot be parsed, such as "abc", throws here; the catch ends
					// the loop and the result becomes "NaN".
					double numVal = Double.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
					if (!minDeclared)
					{
						min = numVal;
						minDeclared = true;
					}
					else if (min > numVal)
					{
						min = numVal;
					}
				}
				catch (Exception)
				{
					naN = "NaN";
					break;
				}
			}
			if (naN.Length > 0)
			{
				return naN;
			}
			if (!minDeclared)
			{
				return "";
			}
			// Example: the values "3", " " and "1" give 1, with the blank skipped. With no
			// non-blank values the result is the empty string.
			return min;
		}
		public object Max(object param)
		{
			double max = 0;
			bool maxDeclared = false;
			string naN = "";
			XPathNodeIterator ni = (XPathNodeIterator)param;
			while (ni.MoveNext())
			{
				string val = ni.Current.Value.Trim();
				if (val.Length <= 0)
				{
					continue;
				}
				try
				{
					double numVal = Double.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
					if (!maxDeclared)
					{
						max = numVal;
						maxDeclared = true;
					}
					else if (max < numVal)
					{
						max = numVal;
					}			
				}
				catch (Exception)
				{
					naN = "NaN";
					break;
				}
			}
			if (naN.Length > 0)
			{
				return naN;
			}
			if (!maxDeclared)
			{
				return "";
			}
			return max;
		}
		public object Avg(object param)
		{
			string naN = "";
			double sum = 0;
			int count = 0;
			XPathNodeIterator ni = (XPathNodeIterator)param;
			while (ni.MoveNext())
			{
				string val = ni.Current.Value.Trim();
				if (val.Length <= 0)
				{
					continue;
				}
				try
				{
					double numVal = Double.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
					sum = sum + numVal;
					count ++;
				}
				catch (Exception)
				{
					naN = "NaN";
					break;
				}
			}
			if (naN.Length > 0)
			{
				return naN;
			}
			// count is 0 only when no value was read, and then sum is also 0, so this returns ""
			// instead of dividing by zero. Example: "2", "" and "4" sum to 6 over a count of 2 and
			// return 3.
			if (sum == 0 && count == 0)
			{
				return "";
			}
			return (sum/count);
		}
	}
}
