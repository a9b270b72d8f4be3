/*
 * Reads the submit section of a form manifest into a Submit object on the manifest. parseSubmit
 * finds the submit element under the manifest root and takes a data adapter from it when there is
 * one; otherwise it reads the script, HTTP and rule-set options. It then reads the after-submit,
 * dialog and message settings shared by all cases, and finally checks whether a dataset-style web
 * service submit needs its schema loaded from the form's cab files. parseSubmitRuleSet must run
 * after parseSubmit, because it depends on the rule-set name that parseSubmit stores.
 */
using System;
using System.Web;
using System.Xml;
using System.Web.Security;
using System.Data;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
    class XSNManifestSubmitParseWorker
    {
        public static void parseSubmitRuleSet(HttpContext context, Manifest manifest)
        {
            if ((manifest.Submit != null) && (manifest.Submit.RuleSetName != null))
            {
                // Needs the RuleSetName that parseSubmit sets from a ruleSetAction element;
                // without it, nothing is parsed.
                manifest.Submit.RuleSet = XSNManifestRuleSetParseWorker
                    .parseRuleSetByName(manifest, manifest.Submit.RuleSetName);
            }
        }

        public static void parseSubmit(HttpContext context, Manifest manifest)
        {

            XmlElement root = manifest.Doc.DocumentElement;
            String xsfPrefix = manifest.XsfPrefix;

            string xPath = NamespaceUtil.toFullName(xsfPrefix, "submit");

            XmlElement onSubmitElement = (XmlElement)DOMUtil.selectANode(root, xPath, manifest.NsResolver);

            // When the manifest has no submit element, manifest.Submit is left as it was and no
            // dataset check runs.
            if (onSubmitElement != null)
            {
                Submit submit = new Submit();

                Object adapter = XSNManifestDataAdapterParseWorker.parseDataAdapterInContainer(context, manifest, onSubmitElement);

                if (adapter != null)
                {
                    // Each adapter type is tested in its own if, and the slot matching the
                    // adapter's class receives it.
                    if (adapter is DataADOAdapter)
                    {
                        submit.AdoAdapter = (DataADOAdapter)adapter;
                    }

                    if (adapter is DataWSAdapter)
                    {
                        submit.WSAdapter = (DataWSAdapter)adapter;
                    }


                    if (adapter is DataDavAdapter)
                    {
                        submit.DavAdapter = (DataDavAdapter)adapter;
                    }

                    if (adapter is DataEmailAdapter)
                    {
                        submit.EmailAdapter = (DataEmailAdapter)adapter;
                    }

                    if (adapter is SubmitToHostAdapter)
                    {
                        submit.SubmitToHostAdapter = (SubmitToHostAdapter)adapter;
                    }

                    // A use-query adapter means submitting through the query's ADO adapter.
                    // IsADOSubmit is set only when that adapter exists, and if the manifest has no
                    // Query, nothing is assigned.
                    if ((adapter is DataUseQueryAdapter) && (manifest.Query != null))
                    {
                        submit.AdoAdapter = manifest.Query.AdoAdapter;

                        if (submit.AdoAdapter != null)
                        {
                            manifest.IsADOSubmit = true;
                        }
                    }

                }
                else
                {
                    //setting option

                    string xpath = NamespaceUtil.toFullName(xsfPrefix, "useScriptHandler");

                    XmlElement useScriptElement = (XmlElement)DOMUtil.selectANode(onSubmitElement, xpath, manifest.NsResolver);

                    if (useScriptElement != null)
                    {
                        submit.UseScriptHandler = true;
                    }

                    string xpath2 = NamespaceUtil.toFullName(xsfPrefix, "useHttpHandler");

                    XmlElement useHttpElement = (XmlElement)DOMUtil.selectANode(onSubmitElement, xpath2, manifest.NsResolver);

                    if (useHttpElement != null)
                    {
                        // GetAttribute returns an empty string for a missing attribute, so href
                        // and method may be empty. The href also serves as the adapter's name.
                        string href = useHttpElement.GetAttribute("href");
                        string method = useHttpElement.GetAttribute("method");

                        DataHttpAdapter httpAdapter = new DataHttpAdapter();
                        httpAdapter.Name = href;
                        httpAdapter.Href = href;
                        httpAdapter.Method = method;
                        submit.HttpAdapter = httpAdapter;
                    }


                    string xpath3 = NamespaceUtil.toFullName(xsfPrefix, "ruleSetAction");

                    XmlElement ruleSetActionElement = (XmlElement)DOMUtil.selectANode(onSubmitElement, xpath3, manifest.NsResolver);

                    if (ruleSetActionElement != null)
                    {
                        submit.RuleSetName = ruleSetActionElement.GetAttribute("ruleSet");
                    }
                }

                string afterSubmit = onSubmitElement.GetAttribute("onAfterSubmit");

                // A missing attribute arrives as an empty string, which falls back to keeping the
                // form open.
                if ((afterSubmit == null) || (afterSubmit.Length <= 0))
                {
                    submit.OnAfterSubmit = Submit.AfterSubmit_keepOpen;
                }
                else
                {
                    submit.OnAfterSubmit = afterSubmit;
                }

                string disableDialog = onSubmitElement.GetAttribute("showStatusDialog");

                // Only the exact, case-sensitive value "no" hides the status dialog. Anything
                // else, including an absent attribute, shows it.
                if ((disableDialog != null) && (disableDialog.Equals("no")))
                {
                    submit.ShowStatusDialog = false;
                }
                else
                {
                    submit.ShowStatusDialog = true;
                }

                XmlElement successMessageElement = (XmlElement)DOMUtil.selectANode(onSubmitElement, NamespaceUtil.toFullName(xsfPrefix, "successMessage"), manifest.NsResolver);
                if (successMessageElement != null)
                {
                    submit.SuccessMessage = successMessageElement.InnerText;
                }

                XmlElement errorMessageElement = (XmlElement)DOMUtil.selectANode(onSubmitElement, NamespaceUtil.toFullName(xsfPrefix, "errorMessage"), manifest.NsResolver);
                if (errorMessageElement != null)
                {
                    submit.ErrorMessage = errorMessageElement.InnerText;
                }

                // Submit is stored before parseUseDataSet because that method reads
                // manifest.Submit.
                manifest.Submit = submit;


                parseUseDataSet(manifest);

            }
        }


        private static void parseUseDataSet(Manifest manifest)
        {
            // Runs only when the query uses a dataset web service and the submit also goes through
            // a web service.
            if ((manifest.Query != null) &&
                (manifest.Submit != null) &&
                (manifest.Query.WSAdapter != null) &&
                 (manifest.Query.WSAdapter.UseDataSet) &&
                 (manifest.Submit.WSAdapter != null))
            {
                DataWSAdapter wsAdapter = manifest.Submit.WSAdapter;
                if ((wsAdapter.Input != null) && (wsAdapter.Input.PartFragmentList != null) && (wsAdapter.Input.PartFragmentList.Count > 0))
                {
                    // Only the first input part fragment is inspected.
                    DataPartFragment partFragment = (DataPartFragment)wsAdapter.Input.PartFragmentList[0];

                    if (partFragment.ReplaceWith != null)
                    {

                        int lastSlash = partFragment.ReplaceWith.LastIndexOf("/");

                        String nodeName = null;

                        // For ReplaceWith "/my:root/my:Order", the last slash is at index 8 and
                        // the length is 17, so nodeName becomes "my:Order". A path ending in "/"
                        // leaves nodeName null and nothing further happens. A path without a slash
                        // uses the whole string.
                        if (partFragment.ReplaceWith.Length > lastSlash + 1)
                        {
                            nodeName = partFragment.ReplaceWith.Substring(lastSlash + 1);
                        }

                        if (nodeName != null)
                        {
                            String prefix = DOMUtil.getNodeNamePrefix(nodeName);

                            string uri = null;

                            // No prefix means the empty namespace. A prefix that the manifest root
                            // does not declare is treated the same way, so both can match a
                            // SchemaDef whose Uri is empty.
                            if (prefix.Length <= 0)
                            {
                                uri = "";
                            }
                            else
                            {
                                uri = manifest.Doc.DocumentElement.GetNamespaceOfPrefix(prefix);

                                if (uri == null) uri = "";
                            }

                            // Every matching schema and cab file pair is loaded, so when several
                            // match, the last one loaded is left on the adapter.
                            foreach (SchemaDef schemaDef in manifest.SchemaDefList)
                            {
                                if (schemaDef.Uri.Equals(uri))
                                {
                                    foreach (CABFile cabFile in manifest.CabFileList)
                                    {
                                        if (cabFile.Name.ToLower().Equals(schemaDef.Location))
                                        {
                                            XmlDocument schemaDoc = new XmlDocument();
                                            // The cab bytes are decoded as UTF-8. Malformed XML
                                            // makes LoadXml throw, and the exception propagates
                                            // out of parseSubmit.
                                            schemaDoc.LoadXml(System.Text.Encoding.UTF8.GetString(cabFile.ByteOutput));

                                            //set the schema document to the wsAdapter
                                            manifest.Submit.WSAdapter.SubmitSchemaDoc = schemaDoc;
                                            manifest.Submit.WSAdapter.UseDataSet = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }

    }
}
