/*
 * Reads every dataObject entry under the manifest's dataObjects element into a DataObject. The
 * name and schema attributes are required, and ObtaLioException is thrown when either is missing.
 * initOnLoad is true only for the exact value "yes". Each entry's query element goes to
 * XSNManifestDataAdapterParseWorker, and only entries that yield an adapter are kept. Kept objects
 * are numbered by position, and those with an ADO adapter are linked to the form configuration's
 * cache.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker {
    /// <summary>
    /// Summary description for XSNManifestDataObjectParseWorker.
    /// </summary>
    internal class XSNManifestDataObjectParseWorker {
        public static void parseDataObjectList(System.Web.HttpContext context, Manifest manifest) {
            XmlElement manifestRoot = manifest.Doc.DocumentElement;
            string xfsPrefix = manifest.XsfPrefix;
            ArrayList dataObjectList = new ArrayList();
            StringBuilder stringbuilder = new StringBuilder();
            // The XPath is built from the manifest's xsf prefix, and the leading "//" finds
            // dataObjects at any depth.
            stringbuilder.Append("//");
            stringbuilder.Append(NamespaceUtil.toFullName(xfsPrefix, "dataObjects"));
            stringbuilder.Append("/");
            stringbuilder.Append(NamespaceUtil.toFullName(xfsPrefix, "dataObject"));
            XmlNodeList dataObjectNodeList = DOMUtil.selectNodes(manifestRoot, stringbuilder.ToString(), 0, manifest.NsResolver);
            foreach (XmlElement dataObjectElement in dataObjectNodeList) {
                DataObject dataObject = new DataObject();
                string nameValue = dataObjectElement.GetAttribute("name");
                // GetAttribute returns "" when the attribute is absent, so the length test is what
                // catches a missing name.
                if (nameValue == null || nameValue.Length <= 0) {
                    throw new ObtaLioException("No dataObject name", "XDOP01");
                }
                dataObject.Name = nameValue;
                string schemaValue = dataObjectElement.GetAttribute("schema");
                if (schemaValue == null || schemaValue.Length <= 0) {
                    throw new ObtaLioException("No dataObject schema", "XDOP02");
                }
                dataObject.Schema = schemaValue;
                string initOnLoadValue = dataObjectElement.GetAttribute("initOnLoad");
                if (initOnLoadValue != null && initOnLoadValue.Equals("yes")) {
                    dataObject.InitOnLoad = true;
                } else {
                    dataObject.InitOnLoad = false;
                }
                string queryExpression = NamespaceUtil.toFullName(xfsPrefix, "query");
                XmlElement queryElement = (XmlElement) DOMUtil.selectANode(dataObjectElement, queryExpression, manifest.NsResolver);
                // An entry with no query element, or whose adapter parses to null, is dropped
                // without an error.
                if (queryElement != null) {
                    object dataAdapter = XSNManifestDataAdapterParseWorker.parseDataAdapterInContainer(context, manifest, queryElement);
                    if (dataAdapter != null) {
                        // The type checks are separate ifs. An adapter of a type not listed here
                        // is still kept, but it fills none of the four slots.
                        if (dataAdapter is DataADOAdapter) {
                            dataObject.AdoAdapter = (DataADOAdapter) dataAdapter;
                        }
                        if (dataAdapter is DataFileAdapter) {
                            dataObject.FileAdapter = (DataFileAdapter) dataAdapter;
                        }
                        if (dataAdapter is DataWSAdapter) {
                            dataObject.WSAdapter = (DataWSAdapter) dataAdapter;
                        }
                        if (dataAdapter is DataSPListAdapter) {
                            dataObject.SPListAdapter = (DataSPListAdapter) dataAdapter;
                        }
                        dataObjectList.Add(dataObject);
                    }
                }
            }
            manifest.DataObjectList = dataObjectList;
            // Ids are assigned after filtering, so they run "0", "1", ... over kept objects only.
            // If the second of three entries is dropped, the third gets "1".
            int id = 0;
            foreach (DataObject dataObject in manifest.DataObjectList) {
                dataObject.Id = id.ToString();
                id++;
            }
            // create a link.
            linkDataObjectCache(manifest);
        }

        private static void linkDataObjectCache(Manifest manifest) {
            foreach (DataObject dataObject in manifest.DataObjectList) {
                if (dataObject.AdoAdapter != null) {
                    // Only DataObjects with an ADO adapter are passed to LinkDataObjectCache.
                    manifest.FormConfiguration.LinkDataObjectCache(dataObject);
                }
            }
        }
   }
}
