/*
 * Turns the data-adapter elements of a form template manifest into adapter entity objects and
 * gathers them on the manifest. parseDataAdapterList walks every child of the manifest's
 * dataAdapters elements and sends each one, by its qualified element name, to a private parse
 * method. It then appends the adapters already attached to the manifest's data objects, query and
 * submit entities, and stores the result in manifest.DataAdapterList, which findDataAdapterByName
 * later searches. parseDataAdapterInContainer is the per-container entry point and returns the
 * first adapter kind found under a given element. All parsing reads manifest.XsfPrefix and
 * manifest.NsResolver, and a required attribute that is missing raises ObtaLioException with an
 * error code.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;


namespace BravoRo.Service.Worker {
    
    /// <summary>XSN manifest DataAdapter parse Worker class</summary>
    internal class XSNManifestDataAdapterParseWorker {
        
        /// <summary>Parse DataAdapter List</summary>
        public static void parseDataAdapterList(HttpContext context, Manifest manifest)
        {
            // The qualified names and the XPath below are built from the manifest's own XSF prefix
            // because the dispatch compares XmlElement.Name, which includes the prefix exactly as
            // written in the document. An adapter written under a different prefix for the same
            // namespace matches no branch.
            XmlElement docele = manifest.Doc.DocumentElement;
            string prefix = manifest.XsfPrefix;

            // Only these seven kinds are recognised here. sharepointListAdapterRW and
            // useQueryAdapter, which parseDataAdapterInContainer does handle, are not among them,
            // so such children fall through every branch and are dropped by the null check below.
            string adoAdapterElementName = NamespaceUtil.toFullName(prefix, "adoAdapter");
            string xmlFileAdapterElementName = NamespaceUtil.toFullName(prefix, "xmlFileAdapter");
            string webServiceAdapterElementName = NamespaceUtil.toFullName(prefix, "webServiceAdapter");
            string sharepointListAdapterElementName = NamespaceUtil.toFullName(prefix, "sharepointListAdapter");
            string davAdapterElementName = NamespaceUtil.toFullName(prefix, "davAdapter");
            string emailAdapterElementName = NamespaceUtil.toFullName(prefix, "emailAdapter");
            string submitToHostAdapterElementName = NamespaceUtil.toFullName(prefix, "submitToHostAdapter");

            // A fresh list is built on every call and assigned at the end, so calling the method
            // again rebuilds the whole list instead of appending to it.
            ArrayList dataAdapterList = new ArrayList();
            String condition = "//" + NamespaceUtil.toFullName(prefix, "dataAdapters") + "/*";
            XmlNodeList dataAdapterElementList = DOMUtil.selectNodes(docele, condition, 0, manifest.NsResolver);
            foreach (XmlElement dataAdapterElement in dataAdapterElementList)
            {
                // dataAdapter stays null for a child whose name matches none of the seven names,
                // and the null check below then skips it.
                object dataAdapter = null;

                if (dataAdapterElement.Name.Equals(adoAdapterElementName))
                {
                    dataAdapter = parseAdoAdapter(manifest, dataAdapterElement);
                }
                else if (dataAdapterElement.Name.Equals(xmlFileAdapterElementName))
                {
                    dataAdapter = parseFileAdapter(manifest, dataAdapterElement);
                }
                else if (dataAdapterElement.Name.Equals(webServiceAdapterElementName))
                {
                    // Only the web service parser needs the HTTP context, because it may expand a
                    // custom service URL against the application base path.
                    dataAdapter = parseWSAdapter(context, manifest, dataAdapterElement);
                }
                else if (dataAdapterElement.Name.Equals(sharepointListAdapterElementName))
                {
                    dataAdapter = parseSPListAdapter(manifest, dataAdapterElement);
                }
                else if (dataAdapterElement.Name.Equals(davAdapterElementName))
                {
                    dataAdapter = parseDavAdapter(manifest, dataAdapterElement);
                }
                else if (dataAdapterElement.Name.Equals(emailAdapterElementName))
                {
                    dataAdapter = parseEmailAdapter(manifest, dataAdapterElement);
                }
                else if (dataAdapterElement.Name.Equals(submitToHostAdapterElementName))
                {
                    dataAdapter = parseSubmitToHostAdapter(manifest, dataAdapterElement);
                }

                if (dataAdapter != null)
                {
                    dataAdapterList.Add(dataAdapter);
                }
            }

            // These adapters are read from properties already set on the data objects, query and
            // submit entities, so those entities must be filled before this method runs. They go
            // after the top-level adapters, which fixes the search order that
            // findDataAdapterByName relies on when two adapters share a name.
            foreach (DataObject dataObject in manifest.DataObjectList)
            {
                if (dataObject.AdoAdapter != null)
                {
                    dataAdapterList.Add(dataObject.AdoAdapter);
                }
                if (dataObject.FileAdapter != null)
                {
                    dataAdapterList.Add(dataObject.FileAdapter);
                }
                if (dataObject.SPListAdapter != null)
                {
                    dataAdapterList.Add(dataObject.SPListAdapter);
                }
                if (dataObject.WSAdapter != null)
                {
                    dataAdapterList.Add(dataObject.WSAdapter);
                }
            }

            // Query and Submit may be null when the manifest has no such section. Each one
            // contributes only the adapter kinds it exposes: a query never adds a DAV or email
            // adapter, and a submit never adds a file or SharePoint list adapter.
            if (manifest.Query != null)
            {
                if (manifest.Query.AdoAdapter != null)
                {
                    dataAdapterList.Add(manifest.Query.AdoAdapter);
                }
                if (manifest.Query.FileAdapter != null)
                {
                    dataAdapterList.Add(manifest.Query.FileAdapter);
                }
                if (manifest.Query.SPListAdapter != null)
                {
                    dataAdapterList.Add(manifest.Query.SPListAdapter);
                }
                if (manifest.Query.WSAdapter != null)
                {
                    dataAdapterList.Add(manifest.Query.WSAdapter);
                }
            }

            if (manifest.Submit != null)
            {
                if (manifest.Submit.AdoAdapter != null)
                {
                    dataAdapterList.Add(manifest.Submit.AdoAdapter);
                }
                if (manifest.Submit.DavAdapter != null)
                {
                    dataAdapterList.Add(manifest.Submit.DavAdapter);
                }
                if (manifest.Submit.EmailAdapter != null)
                {
                    dataAdapterList.Add(manifest.Submit.EmailAdapter);
                }
                if (manifest.Submit.WSAdapter != null)
                {
                    dataAdapterList.Add(manifest.Submit.WSAdapter);
                }
                if (manifest.Submit.SubmitToHostAdapter != null) {
                    dataAdapterList.Add(manifest.Submit.SubmitToHostAdapter);
                }
            }

            manifest.DataAdapterList = dataAdapterList;
        }

        /// <summary>Find DataAdapter By Name</summary>
        public static object findDataAdapterByName(Manifest manifest, string dataAdapterName)
        {
            // Linear scan in the order parseDataAdapterList built, so it relies on that method
            // having filled DataAdapterList first. The first adapter whose Name equals
            // dataAdapterName under case-sensitive Equals is returned. Types not tested here, such
            // as DataUseQueryAdapter, can never match, and no match at all gives null.
            foreach (object dataAdapter in manifest.DataAdapterList)
            {
                if (dataAdapter is SubmitToHostAdapter)
                {
                    SubmitToHostAdapter subSubmitToHostAdapter = (SubmitToHostAdapter)dataAdapter;
                    if (subSubmitToHostAdapter.Name != null && subSubmitToHostAdapter.Name.Equals(dataAdapterName))
                    {
                        return subSubmitToHostAdapter;
                    }
                }

                if (dataAdapter is DataEmailAdapter)
                {
                    DataEmailAdapter dataEmailAdapter = (DataEmailAdapter)dataAdapter;
                    if (dataEmailAdapter.Name != null && dataEmailAdapter.Name.Equals(dataAdapterName))
                    {
                        return dataEmailAdapter;
                    }
                    // continue skips the remaining type tests once the object's type is known and
                    // its name did not match.
                    continue;
                }

                if (dataAdapter is DataDavAdapter)
                {
                    DataDavAdapter dataDavAdapter = (DataDavAdapter)dataAdapter;
                    if (dataDavAdapter.Name != null && dataDavAdapter.Name.Equals(dataAdapterName))
                    {
                        return dataDavAdapter;
                    }
                    continue;
                }

                if (dataAdapter is DataWSAdapter)
                {
                    DataWSAdapter dataWSAdapter = (DataWSAdapter)dataAdapter;
                    if (dataWSAdapter.Name != null && dataWSAdapter.Name.Equals(dataAdapterName))
                    {
                        return dataWSAdapter;
                    }
                    continue;
                }

                if (dataAdapter is DataADOAdapter)
                {
                    DataADOAdapter dataADOAdapter = (DataADOAdapter)dataAdapter;
                    if (dataADOAdapter.Name != null && dataADOAdapter.Name.Equals(dataAdapterName))
                    {
                        return dataADOAdapter;
                    }
                    continue;
                }

                if (dataAdapter is DataFileAdapter)
                {
                    DataFileAdapter dataFileAdapter = (DataFileAdapter)dataAdapter;
                    if (dataFileAdapter.Name != null && dataFileAdapter.Name.Equals(dataAdapterName))
                    {
                        return dataFileAdapter;
                    }
                    continue;
                }

                if (dataAdapter is DataSPListAdapter)
                {
                    DataSPListAdapter dataSPListAdapter = (DataSPListAdapter)dataAdapter;
                    if (dataSPListAdapter.Name != null && dataSPListAdapter.Name.Equals(dataAdapterName))
                    {
                        return dataSPListAdapter;
                    }
                }
            }

            return null;
        }

        /// <summary>Parse DataAdapter In Container</summary> 
        public static object parseDataAdapterInContainer(HttpContext context, Manifest manifest, XmlElement containerElement)
        {
            // Kinds are probed in a fixed order and the method returns on the first hit. A
            // container holding two adapter kinds therefore yields only the earlier one in this
            // sequence, which starts with adoAdapter and ends with useQueryAdapter.
            string prefix = manifest.XsfPrefix;

            string adoAdapterElementName = NamespaceUtil.toFullName(prefix, "adoAdapter");
            // The element name is used as a path relative to containerElement, so only adapters
            // reachable from that container are considered, not the manifest-wide dataAdapters
            // list.
            XmlElement adoAdapterElement = (XmlElement)DOMUtil.selectANode(containerElement, adoAdapterElementName, manifest.NsResolver);
            if (adoAdapterElement != null)
            {
                return parseAdoAdapter(manifest, adoAdapterElement);
            }

            string xmlFileAdapterElementName = NamespaceUtil.toFullName(prefix, "xmlFileAdapter");
            XmlElement xmlFileAdapterElement = (XmlElement)DOMUtil.selectANode(containerElement, xmlFileAdapterElementName, manifest.NsResolver);
            if (xmlFileAdapterElement != null)
            {
                return parseFileAdapter(manifest, xmlFileAdapterElement);
            }

            string webServiceAdapterElementName = NamespaceUtil.toFullName(prefix, "webServiceAdapter");
            XmlElement webServiceAdapterElement = (XmlElement)DOMUtil.selectANode(containerElement, webServiceAdapterElementName, manifest.NsResolver);
            if (webServiceAdapterElement != null)
            {
                return parseWSAdapter(context, manifest, webServiceAdapterElement);
            }

            string sharepointListAdapterElementName = NamespaceUtil.toFullName(prefix, "sharepointListAdapter");
            XmlElement sharepointListAdapterElement = (XmlElement)DOMUtil.selectANode(containerElement, sharepointListAdapterElementName, manifest.NsResolver);
            if (sharepointListAdapterElement != null)
            {                
                return parseSPListAdapter(manifest, sharepointListAdapterElement);
            }

            // The read-write SharePoint list variant is recognised only here. It is parsed into
            // the same DataSPListAdapter type as the plain list adapter, marked by IsRW.
            string sharepointListAdapterRWElementName = NamespaceUtil.toFullName(prefix, "sharepointListAdapterRW");
            XmlElement sharepointListAdapterRWElement = (XmlElement)DOMUtil.selectANode(containerElement, sharepointListAdapterRWElementName, manifest.NsResolver);
            if (sharepointListAdapterRWElement != null)
            {                
                return parseSPListRWAdapter(manifest, sharepointListAdapterRWElement);
            }

            string davAdapterElementName = NamespaceUtil.toFullName(prefix, "davAdapter");
            XmlElement davAdapterElement = (XmlElement)DOMUtil.selectANode(containerElement, davAdapterElementName, manifest.NsResolver);
            if (davAdapterElement != null)
            {                
                return parseDavAdapter(manifest, davAdapterElement);
            }

            string emailAdapterElementName = NamespaceUtil.toFullName(prefix, "emailAdapter");
            XmlElement emailAdapterElement = (XmlElement)DOMUtil.selectANode(containerElement, emailAdapterElementName, manifest.NsResolver);
            if (emailAdapterElement != null)
            {
                return parseEmailAdapter(manifest, emailAdapterElement);
            }

            string submitToHostAdapterElementName = NamespaceUtil.toFullName(prefix, "submitToHostAdapter");
            XmlElement submitToHostAdapterElement = (XmlElement)DOMUtil.selectANode(containerElement, submitToHostAdapterElementName, manifest.NsResolver);
            if (submitToHostAdapterElement != null)
            {
                return parseSubmitToHostAdapter(manifest, submitToHostAdapterElement);
            }

            // useQueryAdapter carries no settings to read; its presence alone produces an empty
            // DataUseQueryAdapter marker object.
            string useQueryAdapterElementName = NamespaceUtil.toFullName(prefix, "useQueryAdapter");
            XmlElement useQueryAdapterElement = (XmlElement)DOMUtil.selectANode(containerElement, useQueryAdapterElementName, manifest.NsResolver);
            if (useQueryAdapterElement != null)
            {
                return new DataUseQueryAdapter();
            }

            // null means the container holds none of the nine element names probed above.
            return null;
        }

        /// <summary>Parse SubmitToHost Adapter</summary>
        private static SubmitToHostAdapter parseSubmitToHostAdapter(Manifest manifest, XmlElement submitToHostAdapterElement)
        {
            // Reads only name and submitAllowed. queryAllowed is not read for this kind, so that
            // flag is whatever the entity provides.
            SubmitToHostAdapter subSubmitToHostAdapter = new SubmitToHostAdapter();

            subSubmitToHostAdapter.Name = submitToHostAdapterElement.GetAttribute("name");

            // Unlike getAdapterSubmitAllowed, this comparison lowercases first, so "Yes" or "YES"
            // also enable submit. Any other value leaves SubmitAllowed at the entity's own
            // default, because it is not assigned here.
            string submitAllowed = submitToHostAdapterElement.GetAttribute("submitAllowed");
            if (submitAllowed != null && submitAllowed.ToLower().Equals("yes"))
            {
                subSubmitToHostAdapter.SubmitAllowed = true;
            }

            return subSubmitToHostAdapter;
        }

        /// <summary>Parse Email Adapter</summary>
        private static DataEmailAdapter parseEmailAdapter(Manifest manifest, XmlElement emailAdapterElement)
        {
            // Each addressing part (to, cc, bcc, subject, attachmentFileName, intro) is optional
            // as an element. Once an element is present, however, its value attribute must be
            // non-empty or parsing stops with an ObtaLioException.
            string prefix = manifest.XsfPrefix;

            DataEmailAdapter dataEmailAdapter = new DataEmailAdapter();

            dataEmailAdapter.Name = getAdapterName(emailAdapterElement);
            dataEmailAdapter.QueryAllowed = getAdapterQueryAllowed(emailAdapterElement);
            dataEmailAdapter.SubmitAllowed = getAdapterSubmitAllowed(emailAdapterElement);

            string toElementName = NamespaceUtil.toFullName(prefix, "to");
            XmlElement toElement = (XmlElement)DOMUtil.selectANode(emailAdapterElement, toElementName, manifest.NsResolver);
            if (toElement != null)
            {
                string to = toElement.GetAttribute("value");
                // XmlElement.GetAttribute returns an empty string for a missing attribute, so the
                // length test is what rejects an absent value attribute.
                if (to == null || to.Length <= 0)
                {
                    throw new ObtaLioException("No to value", "XDOP20");
                }
                dataEmailAdapter.ToValue = to;

                // valueType decides how the stored value is treated: only an exact match with
                // DataEmailAdapter.Expression selects Expression, while an absent, empty or any
                // other value falls back to Literal. The cc, bcc, subject and attachment file name
                // blocks below follow the same rule.
                string toType = toElement.GetAttribute("valueType");
                if (toType == null || toType.Length <= 0)
                {
                    dataEmailAdapter.ToValueType = DataEmailAdapter.Literal;
                }
                else if (toType.Equals(BravoRo.Service.Entity.DataEmailAdapter.Expression))
                {
                    dataEmailAdapter.ToValueType = DataEmailAdapter.Expression;
                }
                else
                {
                    dataEmailAdapter.ToValueType = DataEmailAdapter.Literal;
                }
            }

            string ccElementName = NamespaceUtil.toFullName(prefix, "cc");
            XmlElement ccElement = (XmlElement)DOMUtil.selectANode(emailAdapterElement, ccElementName, manifest.NsResolver);
            if (ccElement != null)
            {
                string cc = ccElement.GetAttribute("value");
                if (cc == null || cc.Length <= 0)
                {
                    throw new ObtaLioException("No cc value", "XDOP21");
                }
                dataEmailAdapter.CcValue = cc;

                string ccType = ccElement.GetAttribute("valueType");
                if (ccType == null || ccType.Length <= 0)
                {
                    dataEmailAdapter.CcValueType = DataEmailAdapter.Literal;
                }
                else if (ccType.Equals(BravoRo.Service.Entity.DataEmailAdapter.Expression))
                {
                    dataEmailAdapter.CcValueType = DataEmailAdapter.Expression;
                }
                else
                {
                    dataEmailAdapter.CcValueType = DataEmailAdapter.Literal;
                }
            }

            string bccElementName = NamespaceUtil.toFullName(prefix, "bcc");
            XmlElement bccElement = (XmlElement)DOMUtil.selectANode(emailAdapterElement, bccElementName, manifest.NsResolver);
            if (bccElement != null)
            {
                string bcc = bccElement.GetAttribute("value");
                if (bcc == null || bcc.Length <= 0)
                {
                    throw new ObtaLioException("No bcc value", "XDOP21");
                }
                dataEmailAdapter.BccValue = bcc;

                string bccType = bccElement.GetAttribute("valueType");
                if (bccType == null || bccType.Length <= 0)
                {
                    dataEmailAdapter.BccValueType = DataEmailAdapter.Literal;
                }
                else if (bccType.Equals(BravoRo.Service.Entity.DataEmailAdapter.Expression))
                {
                    dataEmailAdapter.BccValueType = DataEmailAdapter.Expression;
                }
                else
                {
                    dataEmailAdapter.BccValueType = DataEmailAdapter.Literal;
                }
            }

            string subjectElementName = NamespaceUtil.toFullName(prefix, "subject");
            XmlElement subjectElement = (XmlElement)DOMUtil.selectANode(emailAdapterElement, subjectElementName, manifest.NsResolver);
            if (subjectElement != null)
            {
                string subject = subjectElement.GetAttribute("value");
                if (subject == null || subject.Length <= 0)
                {
                    throw new ObtaLioException("No subject value", "XDOP22");
                }
                dataEmailAdapter.SubjectValue = subject;

                string subjectType = subjectElement.GetAttribute("valueType");
                if (subjectType == null || subjectType.Length <= 0)
                {
                    dataEmailAdapter.SubjectValueType = DataEmailAdapter.Literal;
                }
                else if (subjectType.Equals(BravoRo.Service.Entity.DataEmailAdapter.Expression))
                {
                    dataEmailAdapter.SubjectValueType = DataEmailAdapter.Expression;
                }
                else
                {
                    dataEmailAdapter.SubjectValueType = DataEmailAdapter.Literal;
                }
            }

            String attachmentFileNameElementName = NamespaceUtil.toFullName(prefix, "attachmentFileName");
            XmlElement attachmentFileNameElement = (XmlElement)DOMUtil.selectANode(emailAdapterElement, attachmentFileNameElementName, manifest.NsResolver);
            if (attachmentFileNameElement != null)
            {
                string attachmentFileName = attachmentFileNameElement.GetAttribute("value");
                if (attachmentFileName == null || attachmentFileName.Length <= 0)
                {
                    throw new ObtaLioException("No attachmentFileName value", "XDOP22");
                }
                dataEmailAdapter.AttachmentFileNameValue = attachmentFileName;

                string attachmentFileNameType = attachmentFileNameElement.GetAttribute("valueType");
                if (attachmentFileNameType == null || attachmentFileNameType.Length <= 0)
                {
                    dataEmailAdapter.AttachmentFileNameValueType = DataEmailAdapter.Literal;
                }
                else if (attachmentFileNameType.Equals(BravoRo.Service.Entity.DataEmailAdapter.Expression))
                {
                    dataEmailAdapter.AttachmentFileNameValueType = DataEmailAdapter.Expression;
                }
                else
                {
                    dataEmailAdapter.AttachmentFileNameValueType = DataEmailAdapter.Literal;
                }
            }

            // intro has no valueType, so it is stored exactly as given, with no literal or
            // expression flag.
            string introElementName = NamespaceUtil.toFullName(prefix, "intro");
            XmlElement introElement = (XmlElement)DOMUtil.selectANode(emailAdapterElement, introElementName, manifest.NsResolver);
            if (introElement != null)
            {
                string introValue = introElement.GetAttribute("value");
                if (introValue == null || introValue.Length <= 0)
                {
                    throw new ObtaLioException("No intro value", "XDOP23");
                }
                dataEmailAdapter.IntroValue = introValue;
            }

            // Name must already be set before this call because the extension lookup compares the
            // extension's ref attribute with it.
            dataEmailAdapter.IsEmailAttachmentTypeNone = isEmailAttachmentTypeNone(manifest, dataEmailAdapter.Name);
            return dataEmailAdapter;
        }

        private static bool isEmailAttachmentTypeNone(Manifest manifest, string emailAdapterName) {
            // Looks for an emailAdapterExtension element inside the manifest's extensions block.
            // It returns true only when that element's ref equals the adapter's name and its
            // emailAttachmentType is exactly "none"; any missing element, other ref or other type
            // yields false.
            string prefix = manifest.XsfPrefix;
            // The solution-definition elements use whatever prefix the root element declares for
            // this namespace URI, which can differ from the XSF prefix. The prefix is therefore
            // looked up at run time instead of being assumed.
            string sdPrefix = manifest.Doc.DocumentElement.GetPrefixOfNamespace("http://schemas.microsoft.com/office/infopath/2006/solutionDefinition/extensions");

            string path = NamespaceUtil.toFullName(prefix, "extensions");
            path += "/" + NamespaceUtil.toFullName(prefix, "extension");
            path += "/" + NamespaceUtil.toFullName(sdPrefix, "solutionDefinition");
            path += "/" + NamespaceUtil.toFullName(sdPrefix, "dataConnections");
            path += "/" + NamespaceUtil.toFullName(sdPrefix, "emailAdapterExtension");
            // Only the one element that selectANode returns for this path is compared against the
            // adapter name.
            XmlElement emailAdapterExtensionElement = (XmlElement)DOMUtil.selectANode(manifest.Doc.DocumentElement, path, manifest.NsResolver);
            if (emailAdapterExtensionElement != null) {
                string refValue = emailAdapterExtensionElement.GetAttribute("ref");
                if (refValue != null && refValue.Equals(emailAdapterName)) {
                    string emailAttachmentType = emailAdapterExtensionElement.GetAttribute("emailAttachmentType");
                    if (emailAttachmentType != null && emailAttachmentType.Equals("none")) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>Parse DAV Adapter</summary>
        private static DataDavAdapter parseDavAdapter(Manifest manifest, XmlElement davAdapterElement)
        {
            string prefix = manifest.XsfPrefix;

            DataDavAdapter dataDavAdapter = new DataDavAdapter();

            dataDavAdapter.Name = getAdapterName(davAdapterElement);
            dataDavAdapter.QueryAllowed = getAdapterQueryAllowed(davAdapterElement);
            dataDavAdapter.SubmitAllowed = getAdapterSubmitAllowed(davAdapterElement);

            // A missing or empty overwriteAllowed means overwriting is allowed. Only a non-empty
            // value other than the exact, case-sensitive "yes", such as "no" or "Yes", turns it
            // off.
            string overwriteAllowed = davAdapterElement.GetAttribute("overwriteAllowed");
            if (overwriteAllowed == null || overwriteAllowed.Length <= 0)
            {
                dataDavAdapter.OverwriteAllowed = true;
            }
            else if (overwriteAllowed.Equals("yes"))
            {
                dataDavAdapter.OverwriteAllowed = true;
            }
            else 
            {
                dataDavAdapter.OverwriteAllowed = false;
            }

            string folderURLElementName = NamespaceUtil.toFullName(prefix, "folderURL");
            // folderURL and fileName are read through selectOneNode and their attributes are read
            // at once, so the code requires both child elements to be present under the DAV
            // adapter.
            XmlElement folderURLElement = (XmlElement)DOMUtil.selectOneNode(davAdapterElement, folderURLElementName, manifest.NsResolver);
            string folderURL = folderURLElement.GetAttribute("value");
            if (folderURL == null || folderURL.Length <= 0)
            {
                throw new ObtaLioException("No folderURL value", "XDOP18");
            }
            // A separator is appended so that a file name can be joined directly after the folder.
            // A folder value ending in "docs" becomes "docs/", while one already ending in "/" or
            // "\" is kept unchanged.
            if (!folderURL.EndsWith("/") && !folderURL.EndsWith("\\"))
            {
                folderURL += "/";
            }
            dataDavAdapter.FolderURLValue = folderURL;

            string fileNameElementName = NamespaceUtil.toFullName(prefix, "fileName");
            XmlElement fileNameElement = (XmlElement)DOMUtil.selectOneNode(davAdapterElement, fileNameElementName, manifest.NsResolver);
            string fileName = fileNameElement.GetAttribute("value");
            if (fileName == null || fileName.Length <= 0)
            {
                throw new ObtaLioException("No fileName value", "XDOP19");
            }
            dataDavAdapter.FileNameValue = fileName;

            // Same literal-or-expression rule as the email fields: only an exact match with
            // DataDavAdapter.Expression selects Expression.
            string fileNameType = fileNameElement.GetAttribute("valueType");
            if (fileNameType == null || fileNameType.Length <= 0)
            {
                dataDavAdapter.FileNameValueType = DataDavAdapter.Literal;
            }
            else if (fileNameType.Equals(BravoRo.Service.Entity.DataDavAdapter.Expression))
            {
                dataDavAdapter.FileNameValueType = DataDavAdapter.Expression;
            }
            else
            {
                dataDavAdapter.FileNameValueType = DataDavAdapter.Literal;
            }

            return dataDavAdapter;
        }

        /// <summary>Parse WSAdapter</summary>
        private static DataWSAdapter parseWSAdapter(HttpContext context, Manifest manifest, XmlElement wsAdapterElement)
        {
            string prefix = manifest.XsfPrefix;

            DataWSAdapter dataWSAdapter = new DataWSAdapter();

            dataWSAdapter.Name = getAdapterName(wsAdapterElement);
            dataWSAdapter.QueryAllowed = getAdapterQueryAllowed(wsAdapterElement);
            dataWSAdapter.SubmitAllowed = getAdapterSubmitAllowed(wsAdapterElement);

            // wsdlUrl is required and stored, but the endpoint kept in ServiceUrl comes from the
            // operation element's serviceUrl instead.
            string wsdlUrl = wsAdapterElement.GetAttribute("wsdlUrl");
            if (wsdlUrl == null || wsdlUrl.Length <= 0)
            {
                throw new ObtaLioException("No wsAdapter wsdlUrl", "XDOP14");
            }
            dataWSAdapter.WsdlUrl = wsdlUrl;

            // UseDataSet is set only for the exact value "yes" and otherwise keeps the entity's
            // default.
            string useDataSet = wsAdapterElement.GetAttribute("useDataSet");
            if (useDataSet != null && useDataSet.Equals("yes"))
            {
                dataWSAdapter.UseDataSet = true;
            }

            string operationElementName = NamespaceUtil.toFullName(prefix, "operation");
            // Only the single operation element from selectOneNode is used. Its name is required,
            // and parseSoapPrefix later matches it against the query fields.
            XmlElement operationElement = (XmlElement)DOMUtil.selectOneNode(wsAdapterElement, operationElementName, manifest.NsResolver);
            string operationName = operationElement.GetAttribute("name");
            if (operationName == null || operationName.Length <= 0)
            {
                throw new ObtaLioException("No wsAdapter operation name", "XDOP17");
            }
            dataWSAdapter.OperationName = operationName;

            string serviceUrl = operationElement.GetAttribute("serviceUrl");
            if (serviceUrl == null || serviceUrl.Length <= 0)
            {
                throw new ObtaLioException("No wsAdapter serviceUrl", "XDOP15");
            }

            // When a global web service host is configured, everything before the path in
            // serviceUrl is replaced by that host and only Uri.AbsolutePath is kept, so the query
            // string and fragment are dropped. If an exclusion regex is configured, URLs that
            // match it keep their original host. serviceUrl must parse as an absolute URI here, or
            // the Uri constructor throws UriFormatException.
            string globalWSHost = ConfigUtil.GlobalWSHost();
            if (globalWSHost != null)
            {
                string globalWSHostExcludedMatchPattern = ConfigUtil.GlobalWSHostExcludedMatchPattern();
                if (globalWSHostExcludedMatchPattern == null)
                {
                    Uri rawUri = new Uri(serviceUrl);
                    serviceUrl = globalWSHost + rawUri.AbsolutePath;
                }
                else if (!Regex.IsMatch(serviceUrl, globalWSHostExcludedMatchPattern))
                {
                    Uri rawUri = new Uri(serviceUrl);
                    serviceUrl = globalWSHost + rawUri.AbsolutePath;
                }
            }

            // A per-form custom URL, looked up by adapter name, overrides everything above,
            // including the global host rewrite. String.Replace substitutes every "~" in the value
            // with the application base path, not only the leading one that triggers it.
            string customWebServiceUrl = manifest.FormConfiguration.GetCustomWebServiceUrl(dataWSAdapter.Name);
            if (customWebServiceUrl != null) {
                if (customWebServiceUrl.StartsWith("~")) {
                    customWebServiceUrl = customWebServiceUrl.Replace("~", PathUtil.getBasePath(context));
                }
                dataWSAdapter.ServiceUrl = customWebServiceUrl;
            }
            else {
                dataWSAdapter.ServiceUrl = serviceUrl;
            }

            // An empty soapAction is accepted and stored as is; GetAttribute yields an empty
            // string when the attribute is absent.
            string soapAction = operationElement.GetAttribute("soapAction");
            if (soapAction == null)
            {
                throw new ObtaLioException("No wsAdapter soapAction", "XDOP16");
            }
            dataWSAdapter.SoapAction = soapAction;

            // The SOAP prefix is read from the input's source document when an input element
            // exists, and otherwise from the template document. The input's bytes are parsed here
            // only for this lookup.
            DataInput wsInput = parseDataInputInContainer(manifest, operationElement);
            if (wsInput != null)
            {
                dataWSAdapter.Input = wsInput;

                // Look tns for namespace soap prefix
                XmlDocument doc = DOMUtil.buildDoc((byte[])wsInput.SourceContent);
                dataWSAdapter.SoapPrefix = parseSoapPrefix(dataWSAdapter, doc);
            }
            else
            {
                // Look tns for namespace soap prefix
                dataWSAdapter.SoapPrefix = parseSoapPrefix(dataWSAdapter, manifest.Template.Doc);
            }

            return dataWSAdapter;
        }

        /// <summary>Parse ADOAdapter</summary>
        private static DataADOAdapter parseAdoAdapter(Manifest manifest, XmlElement adoAdapterElement)
        {
            string prefix = manifest.XsfPrefix;

            DataADOAdapter dataADOAdapter = new DataADOAdapter();

            dataADOAdapter.Name = getAdapterName(adoAdapterElement);
            dataADOAdapter.QueryAllowed = getAdapterQueryAllowed(adoAdapterElement);
            dataADOAdapter.SubmitAllowed = getAdapterSubmitAllowed(adoAdapterElement);

            // The connectionString attribute is required even though the next steps may replace
            // its value.
            string connectionString = adoAdapterElement.GetAttribute("connectionString");
            if (connectionString == null || connectionString.Length <= 0)
            {
                throw new ObtaLioException("No adoAdapter connectionString", "XDOP03");
            }
            dataADOAdapter.ConnectionString = connectionString;
            
            // Precedence runs from the manifest attribute, to a global connection string from
            // configuration, to the JET context's template connection string. The last non-null
            // value wins.
            String globalConnectionString = ConfigUtil.GlobalConnectionString();
            if (globalConnectionString != null)
            {
                dataADOAdapter.ConnectionString = globalConnectionString;
            }
            if (manifest.JetContext != null && manifest.JetContext.TemplateConnectionString != null)
            {
                dataADOAdapter.ConnectionString = manifest.JetContext.TemplateConnectionString;
            }

            // commandText is required because the table name is derived from it just below.
            string commandText = adoAdapterElement.GetAttribute("commandText");
            if (commandText == null || commandText.Length <= 0)
            {
                throw new ObtaLioException("No adoAdapter commandText", "XDOP04");
            }
            dataADOAdapter.CommandText = commandText;

            // The table name comes from the first parsed SELECT command. If parsing yields no
            // commands, or the first one has no table name, the adapter is rejected with XDOP041.
            dataADOAdapter.DBSelectCommandList = DBSelectCommand.parseDBSelectCommand(dataADOAdapter.CommandText);
            if (dataADOAdapter.DBSelectCommandList != null && dataADOAdapter.DBSelectCommandList.Count >= 1)
            {
                DBSelectCommand dbSelectCommand = (DBSelectCommand)dataADOAdapter.DBSelectCommandList[0];
                dataADOAdapter.TableName = dbSelectCommand.TableName;
            }
            if (dataADOAdapter.TableName == null || dataADOAdapter.TableName.Length <= 0)
            {
                throw new ObtaLioException("Cannot parse tableName: " + dataADOAdapter.CommandText, "XDOP041");
            }
            
            // For SHAPE commands, matched case-insensitively, the data-shaping provider is
            // appended after the overrides above. A string starting "Provider=msdaora;" gains
            // ";PROVIDER=MSDataShape;DATA PROVIDER=msdaora;". The ODBC for Oracle driver is
            // refused, and any other string gains the SQLOLEDB form. The StartsWith tests are
            // case-sensitive.
            if (dataADOAdapter.CommandText.ToLower().StartsWith("shape"))
            {
                if (dataADOAdapter.ConnectionString.StartsWith("Provider=msdaora;"))
                {
                    dataADOAdapter.ConnectionString = dataADOAdapter.ConnectionString + ";PROVIDER=MSDataShape;DATA PROVIDER=msdaora;";
                }
                else
                {
                    if (dataADOAdapter.ConnectionString.StartsWith("Driver={Microsoft ODBC for Oracle};"))
                    {
                        throw new ObtaLioException("Microsoft ODBC for Oracle is not supported.", "XDOP20");
                    }
                    
                    dataADOAdapter.ConnectionString = dataADOAdapter.ConnectionString + ";PROVIDER=MSDataShape;DATA PROVIDER=SQLOLEDB;";
                }
            }

            return dataADOAdapter;
        }

         /// <summary>Parse File Adapter</summary>
        private static DataFileAdapter parseFileAdapter(Manifest manifest, XmlElement fileAdapterElement)
        {
            DataFileAdapter dataFileAdapter = new DataFileAdapter();

            dataFileAdapter.Name = getAdapterName(fileAdapterElement);
            dataFileAdapter.QueryAllowed = getAdapterQueryAllowed(fileAdapterElement);
            dataFileAdapter.SubmitAllowed = getAdapterSubmitAllowed(fileAdapterElement);

            string fileUrl = fileAdapterElement.GetAttribute("fileUrl");
            if (fileUrl == null || fileUrl.Length <= 0)
            {
                throw new ObtaLioException("No xmlFileAdapter fileUrl", "XDOP06");
            }
            dataFileAdapter.FileUrl = fileUrl;

            // URLs that point outside the template leave Doc null: http or https (checked
            // case-insensitively), a UNC path starting with two backslashes, or a drive path whose
            // ":\" appears after at least one character, such as C:\x.xml with ":\" at index 1.
            // Only other, relative names are looked up among the template's packaged files.
            string lowerCaseFileUrl = dataFileAdapter.FileUrl.ToLower();
            if (lowerCaseFileUrl.StartsWith("http://") || lowerCaseFileUrl.StartsWith("https://"))
            {
                dataFileAdapter.Doc = null;
            }
            else if (dataFileAdapter.FileUrl.StartsWith("\\\\"))
            {
                dataFileAdapter.Doc = null;
            }
            else if (dataFileAdapter.FileUrl.IndexOf(":\\") > 0) 
            {
                dataFileAdapter.Doc = null;
            }
            else
            {
                XmlDocument doc = null;
                // A relative name that is not found is retried once without a trailing dot, so
                // "list.xml." becomes "list.xml"; FileUrl keeps the original spelling. If the file
                // is still not found, Doc is an empty XmlDocument with no root element, which is
                // distinct from the null used for external URLs.
                CABFile cabFile = CABFileFinder.lookupCABFile(manifest, fileUrl);
                if (cabFile == null && fileUrl.EndsWith("."))
                {
                    fileUrl = fileUrl.Substring(0, fileUrl.Length - 1);
                    cabFile = CABFileFinder.lookupCABFile(manifest, fileUrl);
                }
                if (cabFile == null)
                {
                    doc = new XmlDocument();
                }
                else
                {
                    doc = DOMUtil.buildDoc((byte[])cabFile.ByteOutput);
                }
                dataFileAdapter.Doc = doc;
            }

            return dataFileAdapter;
        }

        /// <summary>Parse SPList Adapter</summary>
        private static DataSPListAdapter parseSPListAdapter(Manifest manifest, XmlElement spListAdapterElement)
        {
            string prefix = manifest.XsfPrefix;

            DataSPListAdapter dataSPListAdapter = new DataSPListAdapter();

            dataSPListAdapter.Name = getAdapterName(spListAdapterElement);
            dataSPListAdapter.QueryAllowed = getAdapterQueryAllowed(spListAdapterElement);
            dataSPListAdapter.SubmitAllowed = getAdapterSubmitAllowed(spListAdapterElement);

            // siteUrl, sharepointGuid and infopathGroup are all required, each with its own error
            // code.
            string siteUrl = spListAdapterElement.GetAttribute("siteUrl");
            if (siteUrl == null || siteUrl.Length <= 0)
            {
                throw new ObtaLioException("No sharepointListAdapter siteUrl", "XDOP09");
            }
            dataSPListAdapter.SiteUrl = siteUrl;

            string guid = spListAdapterElement.GetAttribute("sharepointGuid");
            if (guid == null || guid.Length <= 0)
            {
                throw new ObtaLioException("No sharepointListAdapter sharepointGuid", "XDOP10");
            }
            dataSPListAdapter.Guid = guid;

            string group = spListAdapterElement.GetAttribute("infopathGroup");
            if (group == null || group.Length <= 0)
            {
                throw new ObtaLioException("No sharepointListAdapter infopathGroup", "XDOP11");
            }
            // The group is stored XML-name-encoded so it can serve as an element name.
            // XmlConvert.EncodeName turns "My Group" into "My_x0020_Group".
            dataSPListAdapter.Group = XmlConvert.EncodeName(group);

            ArrayList fieldList = new ArrayList();
            // Each field element must carry both a SharePoint name and an InfoPath name, and a
            // field missing either one stops the whole parse. No field elements gives an empty
            // list, not null.
            XmlNodeList fieldElementList = DOMUtil.selectNodes(spListAdapterElement, NamespaceUtil.toFullName(prefix, "field"), 0, manifest.NsResolver);
            foreach (XmlElement fieldElement in fieldElementList)
            {
                DataField dataField = new DataField();

                string sharepointName = fieldElement.GetAttribute("sharepointName");
                if (sharepointName == null || sharepointName.Length <= 0)
                {
                    throw new ObtaLioException("No field sharepointName", "XDOP12");
                }
                dataField.SharePointName = sharepointName;

                string infopathName = fieldElement.GetAttribute("infopathName");
                if (infopathName == null || infopathName.Length <= 0)
                {
                    throw new ObtaLioException("No field infopathName", "XDOP13");
                }
                dataField.InfoPathName = infopathName;

                fieldList.Add(dataField);
            }

            dataSPListAdapter.FieldList = fieldList;

            return dataSPListAdapter;
        }

        /// <summary> Parse SPList RW Adapter </summary>
        private static DataSPListAdapter parseSPListRWAdapter(Manifest manifest, XmlElement spListAdapterElement)
        {
            string prefix = manifest.XsfPrefix;

            DataSPListAdapter dataSPListAdapter = new DataSPListAdapter();

            // The read-write variant is marked IsRW and gets a fixed group name instead of one
            // read from the manifest. Its attributes use different spellings from the plain list
            // adapter: siteURL, sharePointListID and internalName.
            dataSPListAdapter.IsRW = true;

            dataSPListAdapter.Group = "SharePointListItem_RW";
            dataSPListAdapter.Name = getAdapterName(spListAdapterElement);
            dataSPListAdapter.QueryAllowed = getAdapterQueryAllowed(spListAdapterElement);
            dataSPListAdapter.SubmitAllowed = getAdapterSubmitAllowed(spListAdapterElement);

            string siteUrl = spListAdapterElement.GetAttribute("siteURL");
            if (siteUrl == null || siteUrl.Length <= 0)
            {
                throw new ObtaLioException("No sharepointListAdapter siteUrl", "XDOP09RW");
            }
            dataSPListAdapter.SiteUrl = siteUrl;
            //change the relative site url to absolute site url
            if (dataSPListAdapter.SiteUrl.Contains("../") && manifest.RelativeUrlBase != null)
            {
                int upCount = 0;
                // Only leading "../" segments are counted and stripped. The loop below then trims
                // upCount+1 trailing segments from the base, the extra one removing the base's own
                // last segment. For example, base "/sites/team/Forms/form.xsn" with "../../Lists/"
                // gives upCount 2 and "Lists/", three trims to "/sites", and a result of
                // "/sites/Lists/".
                while (siteUrl.IndexOf("../") == 0)
                {
                    siteUrl = siteUrl.Substring(3);
                    upCount++;
                }
                String currentPath = manifest.RelativeUrlBase;
                for (int j = 0; j < upCount + 1; j++)
                {
                    int lastIndex = currentPath.LastIndexOf("/");
                    // lastIndex must be above zero, so trimming can never consume the leading
                    // slash or a base with no "/". Climbing too far raises WrongSPListRWSiteUrl.
                    if (lastIndex > 0)
                    {
                        currentPath = currentPath.Substring(0, lastIndex);
                    }
                    else
                    {
                        throw new ObtaLioException("Wrong SPListRW SiteUrl " + dataSPListAdapter.Name, "WrongSPListRWSiteUrl");
                    }
                }
                // The remainder is joined with exactly one separator, and the result is then
                // forced to end with a slash, as the DAV folder URL is.
                if (siteUrl.StartsWith("/") || siteUrl.StartsWith("\\"))
                {
                    currentPath += siteUrl;
                }
                else
                {
                    currentPath = currentPath + "/" + siteUrl;
                }
                if (!currentPath.EndsWith("/") && !currentPath.EndsWith("\\"))
                {
                    currentPath += "/";
                }
                dataSPListAdapter.SiteUrl = currentPath;
            }

            string guid = spListAdapterElement.GetAttribute("sharePointListID");
            if (guid == null || guid.Length <= 0)
            {
                throw new ObtaLioException("No sharepointListAdapter sharepointGuid", "XDOP10RW");
            }
            dataSPListAdapter.Guid = guid;

            ArrayList fieldList = new ArrayList();
            XmlNodeList fieldElementList = DOMUtil.selectNodes(spListAdapterElement, NamespaceUtil.toFullName(prefix, "field"), 0, manifest.NsResolver);
            foreach (XmlElement fieldElement in fieldElementList)
            {
                DataField dataField = new DataField();

                // internalName is required and is used for both the SharePoint and the InfoPath
                // side of the field mapping.
                string internalName = fieldElement.GetAttribute("internalName");
                if (internalName == null || internalName.Length <= 0)
                {
                    throw new ObtaLioException("No field internalName", "XDOP12RW");
                }
                dataField.SharePointName = internalName;
                dataField.InfoPathName = internalName;

                fieldList.Add(dataField);
            }

            dataSPListAdapter.FieldList = fieldList;

            return dataSPListAdapter;
        }

        /// <summary>Parse Data Input In Container</summary>
        public static DataInput parseDataInputInContainer(Manifest manifest, XmlElement operationElement)
        {
            string prefix = manifest.XsfPrefix;

            String inputElementName = NamespaceUtil.toFullName(prefix, "input");
            XmlElement inputElement = (XmlElement)DOMUtil.selectANode(operationElement, inputElementName, manifest.NsResolver);
            // Returns null when the operation has no input element; parseWSAdapter then takes the
            // SOAP prefix from the template document.
            if (inputElement == null)
            {
                return null;
            }

            DataInput dataInput = new DataInput();

            string source = inputElement.GetAttribute("source");
            if (source == null)
            {
                throw new ObtaLioException("No input source", "XDOP17");
            }
            dataInput.Source = source;
            // source names a packaged file whose bytes are loaded now through
            // CABFileFinder.findCABFile and kept as SourceContent. parseWSAdapter later parses
            // those bytes as XML.
            dataInput.SourceContent = (byte[])CABFileFinder.findCABFile(manifest, dataInput.Source).ByteOutput;
            
            ArrayList partFragmentList = new ArrayList();

            string partFragmentElementName = NamespaceUtil.toFullName(prefix, "partFragment");
            XmlNodeList partFragmentElementList = DOMUtil.selectNodes(inputElement, partFragmentElementName, 0, manifest.NsResolver);
            foreach (XmlElement partFragmentElement in partFragmentElementList)
            {
                DataPartFragment dataPartFragment = new DataPartFragment();

                // Each partFragment requires a non-empty match and replaceWith. An empty
                // dataObject is turned into null, while sendAsString and filter are stored as
                // read, which is an empty string when the attribute is absent.
                String match = partFragmentElement.GetAttribute("match");
                if (match == null || match.Equals(""))
                {
                    throw new ObtaLioException("No partFragment match", "XDOP18");
                }
                dataPartFragment.Match = match;

                String replaceWith = partFragmentElement.GetAttribute("replaceWith");
                if (replaceWith == null || replaceWith.Equals(""))
                {
                    throw new ObtaLioException("No partFragment replaceWith", "XDOP19");
                }
                dataPartFragment.ReplaceWith = replaceWith;

                String dataObject = partFragmentElement.GetAttribute("dataObject");
                if (dataObject == null || dataObject.Equals(""))
                {
                    dataObject = null;
                }
                dataPartFragment.DataObject = dataObject;

                dataPartFragment.SendAsString = partFragmentElement.GetAttribute("sendAsString");
                dataPartFragment.Filter = partFragmentElement.GetAttribute("filter");

                partFragmentList.Add(dataPartFragment);
            }

            dataInput.PartFragmentList = partFragmentList;

            return dataInput;
        }

        /// <summary>Parse Soap Prefix</summary> 
        private static string parseSoapPrefix(DataWSAdapter wsAdapter, XmlDocument doc)
        {
            // Searches only the root's direct children named queryFields and their direct
            // children, comparing local names so any prefix matches. It returns the prefix of the
            // first element whose local name equals the operation name, which is an empty string
            // if that element has no prefix.
            XmlElement rootElement = doc.DocumentElement;
            foreach (XmlNode childNode in rootElement.ChildNodes)
            {
                if (childNode is XmlElement)
                {
                    XmlElement childElement = (XmlElement)childNode;
                    if (childElement.LocalName.Equals("queryFields"))
                    {
                        foreach (XmlNode gChildNode in childElement.ChildNodes)
                        {
                            if (gChildNode is XmlElement)
                            {
                                XmlElement gChildElement = (XmlElement)gChildNode;
                                if (gChildElement.LocalName.Equals(wsAdapter.OperationName))
                                {
                                    return gChildElement.Prefix;
                                }
                            }
                        }
                    }
                }
            }

            // "tns" is the fallback when no matching query field exists, for instance when the
            // operation name appears under no queryFields element.
            return "tns";
        }

        /// <summary>Get adapter Name</summary> 
        private static string getAdapterName(XmlElement adapterElement)
        {
            // The name is returned as read, so an unnamed adapter gets an empty string, not null.
            return adapterElement.GetAttribute("name");
        }

        /// <summary>Get adapter Query Allowed</summary> 
        private static bool getAdapterQueryAllowed(XmlElement adapterElement) 
        {
            // Only the exact, case-sensitive "yes" counts; "Yes", "no" or an absent attribute all
            // give false.
            string queryAllowed = adapterElement.GetAttribute("queryAllowed");
            if (queryAllowed != null && queryAllowed.Equals("yes"))
            {
                return true;
            }

            return false;
        }

        /// <summary>Get adapter Submit Allowed</summary> 
        private static bool getAdapterSubmitAllowed(XmlElement adapterElement)
        {
            // Same rule as queryAllowed: only the exact, case-sensitive "yes" gives true.
            string submitAllowed = adapterElement.GetAttribute("submitAllowed");
            if (submitAllowed != null && submitAllowed.Equals("yes"))
            {
                return true;
            }
            
            return false;
        }

        private static char[] UrlSeparator = new char[] { '/' };
    }
}
