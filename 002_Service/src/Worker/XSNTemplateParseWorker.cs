/*
 * Loads the XML a new form starts from. It finds xsf:fileNew/xsf:initialXmlDocument under the
 * manifest's document element and reads that file, named by its href, from the XSN's CAB content.
 * The file is parsed into a Template with its own namespace resolver and stored on the manifest.
 * Manifest.Doc, XsfPrefix and NsResolver must be set before the call.
 */
using System;
using System.Xml;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// Parses xsf:fileNew/xsf:initialXmlDocument: the XML file a new form starts from.
    /// </summary>
    internal class XSNTemplateParseWorker
    {
        public static void parseTemplate(Manifest manifest)
        {
            XmlElement root = manifest.Doc.DocumentElement;
            string xsfPrefix = manifest.XsfPrefix;
            string xpath = NamespaceUtil.toFullName(xsfPrefix, "fileNew") + "/"
                + NamespaceUtil.toFullName(xsfPrefix, "initialXmlDocument");
            XmlElement initialXmlDocument = (XmlElement)DOMUtil.selectANode(root, xpath, manifest.NsResolver);
            if (initialXmlDocument == null)
            {
                throw new ObtaLioException("No fileNew - initialXmlDocument.", "XTPW01");
            }
            string href = initialXmlDocument.GetAttribute("href");
            // GetAttribute gives an empty string for a missing attribute, so a missing href and an
            // empty one both throw XTPW02.
            if (href.Length <= 0)
            {
                throw new ObtaLioException("No initialXmlDocument - href attribute.", "XTPW02");
            }

            Template template = new Template();
            template.XmlName = href;
            template.CabFile = CABFileFinder.findCABFile(manifest, href);
            template.Doc = DOMUtil.buildDoc(template.CabFile.ByteOutput);
            template.NsResolver = new NamespaceResolver(template.Doc);
            manifest.Template = template;
        }
    }
}
