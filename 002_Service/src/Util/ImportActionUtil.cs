/*
 * Helpers for import actions. They turn a prefix definition into text, map a separator type code
 * to separator text, and strip a base path from a slash-separated sub path.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Web;
using System.Resources;

using BravoRo.Service.Entity;
using BravoRo.Service.Worker;

namespace BravoRo.Service.Util
{
    /// <summary>
    /// ImportActionUtil
    /// </summary>
    public class ImportActionUtil
    {
        /// <summary>
        /// A line break, a rule of underscores and a blank line; this is the same text
        /// getSeparatorValue returns for type "7".
        /// </summary>
        public static string DefaultSeparator = @"
_______________

";

        public static string getPrefixValue(string prefix, string prefixType, XmlNode itemNode, NamespaceResolver nsResovler)
        {
            // prefixType "data" takes the prefix literally and "formula" evaluates it; any other
            // type gives null.
            if (prefixType.Equals("data"))
            {
                return prefix;
            }
            if (prefixType.Equals("formula"))
            {
                // A formula wrapped in double quotes is a string literal, so "\"abc\"" returns abc
                // without any XPath evaluation.
                if (prefix.StartsWith("\"") && prefix.EndsWith("\""))
                {
                    string val = prefix.Substring(1, prefix.Length - 2);
                    return val;
                }
                // The XPath runs relative to itemNode, with nsResovler resolving prefixes. A
                // node-set gives the value of its first node and an empty node-set falls through
                // to null. A number, string or boolean result is returned through ToString.
                XPathNavigator nav = itemNode.CreateNavigator();
                XPathExpression exp = nav.Compile(prefix);
                exp.SetContext(nsResovler);
                Object current = nav.Evaluate(exp);
                if (current is XPathNodeIterator)
                {
                    XPathNodeIterator currentItor = (XPathNodeIterator)current;
                    if (currentItor.MoveNext())
                    {
                        XmlNode itemResultNode = ((IHasXmlNode)currentItor.Current).GetNode();
                        return DOMUtil.getNodeValue(itemResultNode);
                    }
                }
                else
                {
                    return current.ToString();
                }
            }
            return null;
        }

        public static string getSeparatorValue(string separator, string separatorType)
        {
            if (separatorType == null)
            {
                return null;
            }
            // Type "0" and null both mean no separator. "5" gives one line break, "7" the
            // underscore rule, "6" and "8" a blank line, and any other code the caller's own
            // separator text.
            if (!separatorType.Equals("0"))
            {
                if (separatorType.Equals("5"))
                {
                    return @"
";
                }
                if (separatorType.Equals("7"))
                {
                    return @"
_______________

";
                }
                if (separatorType.Equals("6") || separatorType.Equals("8"))
                {
                    return @"

";
                }
                return separator;
            }
            return null;
        }

    /// <summary>
    /// getRelativePath
    /// </summary>
    /// <param name="path"></param>
    /// <param name="subPath"></param>
    /// <returns></returns>
    public static string getRelativePath(string path, string subPath) {
      // Example: path "a/b" with subPath "a/b/c/d" gives "c/d". "a/bc" or "a/b" itself gives null,
      // because the remainder must start with a slash.
      if (subPath.StartsWith(path)) {
        string subPath2 = subPath.Substring(path.Length);
        if (subPath2.StartsWith("/")) {
          return subPath2.Substring(1);
        }
      }
      return null;
    }
  }
}
