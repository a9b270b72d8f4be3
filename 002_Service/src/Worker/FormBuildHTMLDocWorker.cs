/*
 * Transforms the form's XML with the view's XSLT, using arguments built from the form, and stores
 * the resulting HTML document, its namespace resolver and its prefix for the XD namespace on the
 * form.
 */
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using BravoRo.Service;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// FormBuildHTMLDocWorker
	/// </summary>
	internal class FormBuildHTMLDocWorker {
		/// <summary>
		/// Build html document
		/// </summary>
		public static void buildHTMLDoc(Form form) {
			XsltArgumentList arguments = new XsltArgumentList();
			XsltArgUtil.initArgs(arguments, form);
			XmlDocument htmlDoc = form.View.Xslt.Transform(form.XmlDoc.DocumentElement, arguments);
			form.HtmlDoc = htmlDoc;
			form.HtmlNsResolver = new NamespaceResolver(htmlDoc);
			form.XdPrefix = form.HtmlNsResolver.GetPrefix(JetConstant.URI_XD);
		}
	}
}
