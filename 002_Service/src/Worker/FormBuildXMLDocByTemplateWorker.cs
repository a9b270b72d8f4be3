/*
 * Loads the form's XML from the template bytes in the manifest's cab file and sets a fresh
 * namespace resolver. It then runs the new-form steps in order: template context values,
 * processing-instruction href formatting, xsi:nil clearing and on-new parameter import. Finally it
 * raises the document-ready and document-completed events.
 */
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.EscapeRule;

namespace BravoRo.Service.Worker
{
    class FormBuildXMLDocByTemplateWorker
    {
    	//______________________________________________________________________

    	 public static void buildXMLDocByTemplate(Form form) {
			XmlDocument doc = DOMUtil.buildDoc(form.Manifest.Template.CabFile.ByteOutput);
			form.XmlDoc = doc;
			form.XmlNsResolver = new NamespaceResolver(doc);
            FormConfigContextValue.UpdateWhileOpenTemplate(form);
			FormUtil.formatPiHref(form);
            SchemaPSVI.clearXsiNil(form);
            ImportParameter.ExecuteOnNew(form);
   			form.JetContext.OnXmlDocumentReadyEvent(form);
			form.JetContext.OnXmlDocumentCompletedEvent(form);
	    }

    	//______________________________________________________________________
   }
}
