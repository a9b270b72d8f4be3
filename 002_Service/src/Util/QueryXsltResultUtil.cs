/*
 * Reads a result document shaped as /result/field elements, finding fields by a jet id and testing
 * their text. Lookups by id go through findFieldElementByJetId, which splits the id with
 * FieldUtil.parseJetId into an id part and a name part. The boolean helpers compare inner text
 * with the exact string "true".
 */
using System;
using System.Xml;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
    internal class QueryXsltResultUtil
    {

        /// <summary>
        /// A missing field counts as "false", and the match is exact, so "True" or " true" also
        /// give false.
        /// </summary>
        public static bool isFieldElementTextIsTrue(XmlDocument resultDoc, string jetId)
        {
            XmlElement ele = findFieldElementByJetId(resultDoc, jetId);
            string text = "false";
            if (ele != null)
            {
                text = ele.InnerText;
            }
            if (text.Equals("true"))
            {
                return true;
            }
            return false;
        }

        public static XmlElement findFieldElementByJetId(XmlDocument resultDoc, string jetId)
        {
            string[] jetArray = FieldUtil.parseJetId(jetId);
            string selectId = jetArray[0];
            string selectName = jetArray[1];
            // XPath matches only the id part; the name part is then compared against each field's
            // name attribute, and the first field matching both is returned, or null if none does.
            string path = "/result/field[@" + JetConstant.JetId + "='" + selectId + "']";
            XmlElement docEle = resultDoc.DocumentElement;
            XmlNodeList fieldList = docEle.SelectNodes(path);
            foreach (XmlElement field in fieldList)
            {
                string tmpName = field.GetAttribute(JetConstant.AttributeName);
                if (tmpName != null && tmpName.Equals(selectName))
                {
                    return field;
                }
            }
            return null;
        }

        /// <summary>
        /// True as soon as any field's text is exactly "true"; an empty result gives false.
        /// </summary>
        public static bool existTrueResult(XmlDocument resultDoc)
        {
            string path = @"/result/field";
            XmlElement docEle = resultDoc.DocumentElement;
            XmlNodeList fieldList = docEle.SelectNodes(path);
            foreach (XmlElement field in fieldList)
            {
                string value = field.InnerText;
                if (value.Equals("true"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the text of the first field only, or null when the result has no field.
        /// </summary>
        public static string findFieldValue(XmlDocument resultDoc)
        {
            string path = @"/result/field";
            XmlElement docEle = resultDoc.DocumentElement;
            XmlNodeList fieldList = docEle.SelectNodes(path);
            foreach (XmlElement field in fieldList)
            {
                string value = field.InnerText;
                return value;
            }
            return null;
        }

    }
}
