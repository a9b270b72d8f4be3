/*
 * Builds the links between the XSD files in the template's cab files. initLink parses each .xsd
 * file into a SchemaLink holding its document, namespace resolver and target namespace, then
 * points every SchemaDef and the root SchemaDef at the link for the same cab file. parseLink then
 * records each schema's top-level import and include locations. From those it derives, for every
 * link, the schemas that import it (containers) and the schemas it imports (children). Import
 * locations are matched to cab file names without regard to case.
 */
using System;
using System.Collections;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker {
    /// <summary>
    /// Summary description for SchemaLinkWorker.
    /// </summary>
    internal class SchemaLinkWorker {
        /// <summary>
        /// initLink must run first, because parseLink reads the manifest.SchemaLinkList that
        /// initLink sets.
        /// </summary>
        public static void linkSchema(Manifest manifest) {
            initLink(manifest);
            parseLink(manifest);
        }

        private static void initLink(Manifest manifest) {
            ArrayList schemaLinkList = new ArrayList();
            foreach (CABFile cabfile in manifest.CabFileList) {
                // Only files whose names end in .xsd, in any case, become links.
                if (cabfile.Name.ToLower().EndsWith(".xsd")) {
                    SchemaLink schemaLink = new SchemaLink();
                    schemaLink.CabFile = cabfile;
                    XmlDocument schemaDoc = DOMUtil.buildDoc(cabfile.ByteOutput);
                    schemaLink.SchemaDoc = schemaDoc;
                    schemaLink.NsResolver = new NamespaceResolver(schemaLink.SchemaDoc);
                    schemaLink.TargetNamespace = getTargetNamespace(schemaLink.SchemaDoc);
                    schemaLinkList.Add(schemaLink);
                }
            }
            manifest.SchemaLinkList = schemaLinkList;
            // link each schemaDef to its schemaLink
            foreach (SchemaDef schemaDef in manifest.SchemaDefList) {
                foreach (SchemaLink schemaLink in manifest.SchemaLinkList) {
                    if (schemaDef.CabFile.Equals(schemaLink.CabFile)) {
                        schemaDef.SchemaLink = schemaLink;
                        break;
                    }
                }
            }
            // link root to schemaDef
            foreach (SchemaLink schemaLink in manifest.SchemaLinkList) {
                if (manifest.RootSchemaDef.CabFile.Equals(schemaLink.CabFile)) {
                    manifest.RootSchemaDef.SchemaLink = schemaLink;
                    break;
                }
            }
        }

        private static string getTargetNamespace(XmlDocument schemaDoc) {
            XmlElement rootElement = schemaDoc.DocumentElement;
            // GetAttribute returns "" for a missing attribute, so a schema without targetNamespace
            // yields "".
            string strTargetNamespace = rootElement.GetAttribute("targetNamespace");
            if (strTargetNamespace.Length <= 0) {
                return "";
            } else {
                return strTargetNamespace;
            }
        }

        private static void parseLink(Manifest manifest) {
            foreach (SchemaLink schemaLink in manifest.SchemaLinkList) {
                XmlElement rootElement = schemaLink.SchemaDoc.DocumentElement;
                ArrayList importList = new ArrayList();
                // Only direct children of the schema root are scanned. import and include are
                // treated alike and matched by local name, so any prefix works.
                foreach (XmlNode node in rootElement.ChildNodes) {
                    if (node is XmlElement) {
                        XmlElement element = (XmlElement) node;
                        if (element.LocalName.Equals("import") || element.LocalName.Equals("include")) {
                            SchemaImport schemaImport = new SchemaImport();
                            schemaImport.Location = StringUtil.formatLocation(element.GetAttribute("schemaLocation"));
                            schemaImport.Namespace = element.GetAttribute("namespace");
                            // Entries with a blank schemaLocation are dropped, such as an import
                            // that names only a namespace.
                            if (schemaImport.Location.Trim().Length > 0) {
                                importList.Add(schemaImport);
                            }
                        }
                    }
                }
                schemaLink.ImportList = importList;
            }
            // link the container and child
            foreach (SchemaLink schemaLink in manifest.SchemaLinkList) {
                // Containers and children are computed in a separate loop because both need every
                // link's ImportList filled first.
                ArrayList containerList = parseContainerList(manifest.SchemaLinkList, schemaLink);
                schemaLink.ContainerList = containerList;
                ArrayList childList = parseChildList(manifest.SchemaLinkList, schemaLink);
                schemaLink.ChildList = childList;
            }
        }

        /// <summary>
        /// A container is any schema with an import whose location equals this schema's cab file
        /// name. There is no break, so a schema that imports it twice is listed twice.
        /// </summary>
        private static ArrayList parseContainerList(ArrayList schemaLinkList, SchemaLink schemaLink) {
            ArrayList containerList = new ArrayList();
            foreach (SchemaLink container in schemaLinkList) {
                foreach (SchemaImport schemaImport in container.ImportList) {
                    if (schemaImport.Location.ToLower().Equals(schemaLink.CabFile.Name.ToLower())) {
                        containerList.Add(container);
                    }
                }
            }
            return containerList;
        }

        /// <summary>
        /// Children follow import order. For each location the first link with a matching file name
        /// is taken, and locations with no matching file add nothing.
        /// </summary>
        private static ArrayList parseChildList(ArrayList schemaLinkList, SchemaLink schemaLink) {
            ArrayList childList = new ArrayList();
            foreach (SchemaImport schemaImport in schemaLink.ImportList) {
                foreach (SchemaLink child in schemaLinkList) {
                    if (child.CabFile.Name.ToLower().Equals(schemaImport.Location.ToLower())) {
                        childList.Add(child);
                        break;
                    }
                }
            }
            return childList;
        }
    }
}
