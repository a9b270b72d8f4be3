using System.Xml;
using System.Xml.Xsl;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>Runs a QueryXslt on the form's XML; QueryXsltResultUtil reads the result</summary>
	internal class QueryXsltRunner
	{
		public static XmlDocument runXslt(Form form, QueryXslt queryXslt)
		{
			if (queryXslt == null)
			{
				return null;
			}
			XsltArgumentList arguments = new XsltArgumentList();
			XsltArgUtil.initArgs(arguments, form);
			return queryXslt.Transform.Transform(form.XmlDoc.DocumentElement, arguments);
		}

		/// <summary>
		/// Runs the query with the button's source node (a jet id) as the context node of the expression,
		/// as a button inside a repeating section evaluates its rules for its own row.
		/// Without a source node, or when it is the root element, this is runXslt(form, queryXslt).
		/// </summary>
		public static XmlDocument runXslt(Form form, QueryXslt queryXslt, string buttonSourceJetId)
		{
			if (queryXslt == null)
			{
				return null;
			}
			if (buttonSourceJetId == null || buttonSourceJetId.Length <= 0)
			{
				return runXslt(form, queryXslt);
			}
			XmlNode sourceNode = DOMUtil.findNodeByJetId(form, buttonSourceJetId);
			// The root element as the context node is the same as the plain run.
			if (sourceNode == null || sourceNode == form.XmlDoc.DocumentElement)
			{
				return runXslt(form, queryXslt);
			}

			// the same stylesheet, with the for-each of the query template selecting the source node
			XmlDocument xslDoc = new XmlDocument();
			// The stylesheet is parsed again on every call, because the select differs per source
			// node.
			xslDoc.LoadXml(queryXslt.Xml);
			XmlNamespaceManager nsManager = new XmlNamespaceManager(xslDoc.NameTable);
			nsManager.AddNamespace("xsl", JetConstant.URI_XSL);
			// The query template must be the last xsl:template and must contain
			// result/xsl:for-each.
			XmlElement forEach = (XmlElement)DOMUtil.selectOneNode(xslDoc.DocumentElement,
				"/*/xsl:template[last()]/result/xsl:for-each", nsManager);

			// Part 0 is the element's jet id and part 1 is an attribute name or empty. Parts "12"
			// and "my:f" select the my:f attribute of the element whose JetConstant.JetId
			// attribute is "12".
			string[] jetIdParts = FieldUtil.parseJetId(buttonSourceJetId);
			string sourceSelect = "//*[@" + JetConstant.JetId + "='" + jetIdParts[0] + "']";
			if (jetIdParts[1].Length > 0)
			{
				sourceSelect = sourceSelect + "/@" + jetIdParts[1];
			}
			forEach.SetAttribute("select", sourceSelect);

			XsltArgumentList arguments = new XsltArgumentList();
			XsltArgUtil.initArgs(arguments, form);
			XCTransform transform = new XCTransform(form.Manifest, xslDoc);
			return transform.Transform(form.XmlDoc.DocumentElement, arguments);
		}
	}
}
