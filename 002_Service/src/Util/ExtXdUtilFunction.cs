/*
 * An extension-function object tied to one Form. Match tests whether a regular expression covers a
 * whole string. ObtaLioServiceCustomNodeValidation passes the first node of an XPath node-set to
 * the form context's CustomExtFunction and returns its boolean answer.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.Security.Principal;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// extension functions task:xdUtilFunction
	/// </summary>
	public class ExtXdUtilFunction
	{
		/// <summary>
		/// The form's JetContext supplies the custom function hook used by the validation call.
		/// </summary>
		private Form form;

		public ExtXdUtilFunction(Form frm)
		{
			form = frm;
		}

        /// <summary>
        /// Match
        /// </summary>
        /// <param name="value"></param>
        /// <param name="pattern"></param>
        /// <returns></returns>
        public bool Match(string value, string pattern)
        {
            MatchCollection outcome = Regex.Matches(value, pattern);
            if (outcome.Count >= 1)
            {
                Match match = outcome[0];
                // Only the first match counts, and it must start at 0 and span the whole value. So
                // value "abc" with pattern "b" matches at index 1 and gives false.
                if (match.Index == 0 && match.Length == value.Length)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public bool ObtaLioServiceCustomNodeValidation(string functionName, object current)
        {
            if (current is XPathNodeIterator)
            {
                XPathNodeIterator it = (XPathNodeIterator)current;
                if (it.MoveNext())
                {
                    // Only the first node of the set is used. An empty set, a missing hook or a
                    // result that is not a bool all give false.
                    XmlNode node = ((IHasXmlNode)it.Current).GetNode();
                    if (form.JetContext.CustomExtFunction != null)
                    {
                        Object output = form.JetContext.CustomExtFunction.RunCustomExtFunction(form,
                            functionName, node);
                        if (output is bool)
                        {
                            return ((bool)output);
                        }
                    }
                }
            }
            return false;
        }
    }
}
