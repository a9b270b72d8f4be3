/*
 * Edits the linked XSD documents of a form manifest to drop import elements. removeRecursion cuts
 * imports from the root schema's child schemas that point back to the root, and unhooks those
 * links on both sides. removeResolvedImport drops imports whose namespace the given schema
 * collection already holds. It returns the edited document as UTF-8 bytes, or the file's bytes
 * unchanged when nothing was removed.
 */
using System;
using System.Web;
using System.Web.Services.Protocols;
using Util = BravoRo.Service.Util;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Collections;
using System.Text;

namespace BravoRo.Service.Worker
{
    class SchemaUnlinkWorker
    {
        public static void removeRecursion(Manifest manifest)
        {
            // find root
            SchemaLink rootSchemaLink = findRootSchemaLink(manifest);
            if (rootSchemaLink == null)
            {
                return;
            }

            // Only the root's direct children are scanned, for links that lead straight back to
            // the root.
            foreach (SchemaLink containerSchemaLink in rootSchemaLink.ChildList)
            {
                // Matches are gathered here and removed after the loop, because an ArrayList
                // cannot change while a foreach is enumerating it.
                ArrayList removeList = new ArrayList();

                // iterate child
                foreach (SchemaLink childSchemaLink in containerSchemaLink.ChildList)
                {
                    if (childSchemaLink.Equals(rootSchemaLink))
                    {
                        // remove import
                        removeImport(containerSchemaLink, childSchemaLink);

                        // remove link
                        removeList.Add(childSchemaLink);
                        // remove it from parent too
                        rootSchemaLink.ContainerList.Remove(childSchemaLink);
                    }
                }

                // remove links
                foreach (SchemaLink childSchemaLink in removeList)
                {
                    containerSchemaLink.ChildList.Remove(childSchemaLink);
                }
            }
        }

        /// <summary>
        /// Deletes imports in the container's schema whose schemaLocation is exactly the child's
        /// cab file name. Only direct children of the document element are checked, and a relative
        /// or differently cased location does not match.
        /// </summary>
        private static void removeImport(SchemaLink containerSchemaLink, SchemaLink childSchemaLink)
        {
            ArrayList removeList = new ArrayList();

            XmlElement schemaDocElement = containerSchemaLink.SchemaDoc.DocumentElement;
            foreach (XmlNode node in schemaDocElement.ChildNodes)
            {
                if (node is XmlElement)
                {
                    XmlElement child = (XmlElement)node;
                    if (child.LocalName.Equals("import"))
                    {
                        String location = child.GetAttribute("schemaLocation");
                        if ( (location != null) && (location.Equals(childSchemaLink.CabFile.Name)) )
                        {
                            removeList.Add(child);
                        }
                    }
                }
            }

            // remove element
            foreach (XmlElement child in removeList)
            {
                schemaDocElement.RemoveChild(child);
            }
        }

        /// <summary>
        /// The root link is matched by comparing cab file names with the root schema definition. It
        /// returns the first match, or null when none exists.
        /// </summary>
        private static SchemaLink findRootSchemaLink(Manifest manifest)
        {
            String rootName = manifest.RootSchemaDef.CabFile.Name;
            foreach (SchemaLink link in manifest.SchemaLinkList)
            {
                if ( link.CabFile.Name.Equals(rootName ))
                {
                    return link;
                }
            }
            return null;
        }


        /// <summary>
        /// Only top-level imports count. An import with an empty or missing namespace attribute is
        /// kept, because GetAttribute returns an empty string when the attribute is absent.
        /// </summary>
        public static byte[] removeResolvedImport(SchemaDef schemaDef, XmlSchemaCollection schemaCollection)
        {
            // check linked
            if (schemaDef.SchemaLink != null)
            {
                // remove child
                XmlElement schemaDocElement = schemaDef.SchemaLink.SchemaDoc.DocumentElement;
                ArrayList removeList = new ArrayList();
                foreach (XmlNode node in schemaDocElement.ChildNodes)
                {
                    if (node is XmlElement)
                    {
                        XmlElement child = (XmlElement)node;
                        if (child.LocalName.Equals("import"))
                        {
                            String ns = child.GetAttribute("namespace");
                            if ((ns != null) && (ns.Length > 0) && (schemaCollection.Contains(ns)))
                            {
                                removeList.Add(child);
                            }
                        }
                    }
                }

                // remove element
                foreach (XmlElement child in removeList)
                {
                    schemaDocElement.RemoveChild(child);
                }

                // A re-serialized copy is returned only when something changed. Otherwise the cab
                // file's original bytes are kept as they were.
                if (removeList.Count > 0)
                {
                    // new schema link
                    return Encoding.UTF8.GetBytes(schemaDef.SchemaLink.SchemaDoc.OuterXml);
                }
                else
                {
                    // original bytes array
                    return schemaDef.CabFile.ByteOutput;
                }
            }
            else
            {
                // original bytes array
                return schemaDef.CabFile.ByteOutput;
            }
        }
    }
}
