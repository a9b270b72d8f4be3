/*
 * Reads the manifest's xsf:documentVersionUpgrade and records on manifest.Upgrade how older forms
 * are brought up to date: by an XSL transform loaded from the XSN, by a script handler, or not at
 * all. In the transform case, the transform document gets its own namespace resolver, and the
 * prefix that resolver gives for the XSL namespace is kept.
 */
using System;
using System.Xml;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// Parses xsf:documentVersionUpgrade: how forms saved by an older version of the XSN are upgraded.
    /// </summary>
    internal class XSNUpgradeBuildWorker
    {
        public static void buildUpgrade(Manifest manifest)
        {
            XmlElement root = manifest.Doc.DocumentElement;
            string xsfPrefix = manifest.XsfPrefix;
            XmlElement upgradeElement = (XmlElement)DOMUtil.selectANode(root,
                NamespaceUtil.toFullName(xsfPrefix, "documentVersionUpgrade"), manifest.NsResolver);
            if (upgradeElement == null)
            {
                // With no such element, manifest.Upgrade is not assigned at all, unlike the
                // DoNothing case below, which still stores an Upgrade.
                return;
            }

            Upgrade upgrade = new Upgrade();
            XmlElement useTransform = (XmlElement)DOMUtil.selectANode(upgradeElement,
                NamespaceUtil.toFullName(xsfPrefix, "useTransform"), manifest.NsResolver);
            XmlElement useScriptHandler = (XmlElement)DOMUtil.selectANode(upgradeElement,
                NamespaceUtil.toFullName(xsfPrefix, "useScriptHandler"), manifest.NsResolver);
            // A transform takes precedence: when both useTransform and useScriptHandler are
            // present, the script handler is ignored and UseScript is not set.
            if (useTransform != null)
            {
                string transform = useTransform.GetAttribute("transform");
                if (transform.Length <= 0)
                {
                    throw new ObtaLioException("No useTransform - transform attribute.", "XUBW01");
                }
                CABFile cabFile = CABFileFinder.findCABFile(manifest, transform);
                upgrade.Doc = DOMUtil.buildDoc(cabFile.ByteOutput);
                upgrade.NsResolver = new NamespaceResolver(upgrade.Doc);
                upgrade.XslPrefix = upgrade.NsResolver.GetPrefix(JetConstant.URI_XSL);
            }
            else if (useScriptHandler != null)
            {
                upgrade.UseScript = true;
            }
            else
            {
                // Reached when the element exists but holds neither child.
                upgrade.DoNothing = true;
            }
            manifest.Upgrade = upgrade;
        }
    }
}
