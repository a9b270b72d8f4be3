/*
 * Serves form requests by command. `serviceForm` reads the command from the parameter table, sends
 * build commands to `buildForm` and all other commands to `updateForm`. Every step reads from and
 * writes to one `Form` object, so the workers run in a fixed order. The build paths load the
 * manifest, create the XML document, set up session and data objects, then run `buildFormView`.
 * Most update commands rebuild the form from posted parameters and refresh it, while file, ink and
 * search commands return early with a standalone result. `buildFormView` runs calculations, rules,
 * code callbacks, validation and view selection, then generates HTML. `BuildNonDirtyFormXml` is a
 * separate path that returns only XML.
 */
using System;
using System.Collections;
using System.Web;
using System.Xml;
using System.Text;

using BravoRo.Service.Entity;
using BravoRo.Service.Worker;
using BravoRo.Service.Util;

namespace BravoRo.Service.Manager
{
    #region Class FormManager
    /// <summary>
    /// This class manages form to process build and update form services.
    /// </summary>
    internal class FormManager
    {
        #region Public methods
        /// <summary>
        /// Build or update form by httpContext and parameter table.
        /// </summary>
        /// <param name="httpContext">http context of web service</param>
        /// <param name="jetContext">helper object of ObtaLio HTTP context</param>
        /// <param name="paramTable">XDocument Parameter Table</param>
        /// <returns>ObtaLio Service Form</returns>
        public static ObtaLioForm serviceForm(HttpContext httpContext, 
            ObtaLioContext jetContext, Hashtable paramTable)
        {
            // A missing command entry yields null, which returns an error result before any `Form`
            // is created. An entry that is not a string makes the cast throw.
            string cmd = (string)paramTable
                [JetConstant.XDOC_PARAM_COMMAND];
            if (cmd == null)
            {
                ObtaLioForm iform1 = new ObtaLioForm(null);
                iform1.Error = true;
                iform1.Message = "No command.";
                return iform1;
            }
            
            Form form = new Form();
            form.HttpContext = httpContext;
            form.JetContext = jetContext; 
            form.ParamTable = paramTable;
            form.Command = cmd;
            
            // Any command that starts with the build prefix goes to `buildForm`, including unknown
            // ones, which then throw "FM01" there.
            if (cmd.StartsWith(JetConstant.CMD_BUILD_BY))
            {
                return buildForm(form);
            }
            else
            {
                return updateForm(form);
            }
        }

        #endregion // Public methods

        #region Build form commands

        private static ObtaLioForm buildForm(Form form)
        {
            // New builds get a fresh form id through `assignFormId`. Build-by-parameters instead
            // reads the existing id from the request through `parseFormId`.
            if (form.Command.Equals(JetConstant.CMD_BUILD_BY_TEMPLATE))
            { 
                FormSession.assignFormId(form);
                buildFormByTemplate(form);
            }
            else if (form.Command.Equals(JetConstant.CMD_BUILD_BY_XML))
            {
                FormSession.assignFormId(form);
                buildFormByXML(form);
            }
            else if (form.Command.Equals(JetConstant.CMD_BUILD_BY_MERGER))
            {
                FormSession.assignFormId(form);
                buildFormByMerger(form);
            }
            else if (form.Command.Equals(JetConstant.CMD_BUILD_BY_TEMPLATEMERGER))
            {
                FormSession.assignFormId(form);
                buildFormByTemplateMerger(form);
            }
            else if (form.Command.Equals(JetConstant.CMD_BUILD_BY_PARAMETERS))
            {
                FormSession.parseFormId(form);
                buildFormByParameters(form);
            }
            else
            {
                throw new ObtaLioException("unsupported command: " + form.Command, "FM01");
            }

            // JetId markers are stripped from `XmlDoc` before it is serialized below.
            DOMUtil.removeJetId(form.XmlDoc);

            // If no build step set `WholeXmlDoc`, the returned XML is `XmlDoc` itself.
            if (form.WholeXmlDoc == null)
            {
                form.WholeXmlDoc = form.XmlDoc; 
            }

            StringBuilder xmlSB = new StringBuilder();
            xmlSB.Append(DOMUtil.toString(form.WholeXmlDoc));

            StringBuilder xhtmlSB = new StringBuilder();
            // An XML declaration is placed ahead of the serialized `HtmlDoc`. The post-format
            // worker then edits the same builder.
            xhtmlSB.Append("<?xml version='1.0' encoding='UTF-8'?>");
            xhtmlSB.Append(DOMUtil.toString(form.HtmlDoc));
            
            FormXhtmlPostFormatWorker.postFormatXhtml(form, xhtmlSB);

            ObtaLioForm rform = new ObtaLioForm(form);
            rform.Xml = xmlSB.ToString();
            rform.Xhtml = xhtmlSB.ToString();
            // `Valid` is read after `buildFormView` has run validation.
            // `ScriptControlContext.Release` comes last, after every read of the form.
            rform.Valid = FormIsValidateWorker.isValidate(form);
            ScriptControlContext.Release(form);
            return rform;
        }

        private static void buildFormByTemplate(Form form)
        {
            form.XsnURI = FormUtil.getParameter(
                form.ParamTable, JetConstant.XDOC_PARAM_XSN_URI);
            form.Action = FormUtil.getParameter(
                form.ParamTable, JetConstant.XDOC_PARAM_ACTION);

            // The manifest is loaded first because the later workers use `form.Manifest`. The
            // template-merger path, for example, serializes `form.Manifest.Template.Doc` right
            // after loading it.
            FormLoadManifestWorker.loadManifest(form);
            FormBuildXMLDocByTemplateWorker.buildXMLDocByTemplate(form);

            FormSession.initSessionValues(form);
            FormDataLoadWorker.initDataObjectOnLoad(form);

            buildFormView(form);
        }

        private static void buildFormByXML(Form form)
        {
            string xml = FormUtil.getParameter(
                form.ParamTable, JetConstant.XDOC_PARAM_XML);
            form.XsnURI = FormUtil.getParameter(
                form.ParamTable, JetConstant.XDOC_PARAM_XSN_URI);
            form.Action = FormUtil.getParameter(
                form.ParamTable, JetConstant.XDOC_PARAM_ACTION);
            
            FormLoadManifestWorker.loadManifest(form);
            FormBuildXMLDocByXMLWorker.buildXMLDocByXML(form, xml);
            
            FormSession.initSessionValues(form);
            FormDataLoadWorker.initDataObjectOnLoad(form);

            buildFormView(form);
        }

        private static void buildFormByMerger(Form form)
        {
            form.XsnURI = FormUtil.getParameter(
                form.ParamTable, JetConstant.XDOC_PARAM_XSN_URI);
            form.Action = FormUtil.getParameter(
                form.ParamTable, JetConstant.XDOC_PARAM_ACTION);

            FormLoadManifestWorker.loadManifest(form);
            FormBuildXMLDocByMergerWorker.buildXMLDocByMerger(form);

            FormSession.initSessionValues(form);
            FormDataLoadWorker.initDataObjectOnLoad(form);
            // After the merge, `OnAfterImport` runs, and the command is rewritten so that
            // `buildFormView` takes its load branch. Left as the merger command, it would only run
            // `calculateField` there, with no load rules or `OnLoad`.
            FormCodeDispatchWorker.OnAfterImport(form);

            form.Command = JetConstant.CMD_BUILD_BY_XML;
            buildFormView(form);
        }

        private static void buildFormByTemplateMerger(Form form)
        {
            form.XsnURI = FormUtil.getParameter(
                form.ParamTable, JetConstant.XDOC_PARAM_XSN_URI);
            form.Action = FormUtil.getParameter(
                form.ParamTable, JetConstant.XDOC_PARAM_ACTION);

            FormLoadManifestWorker.loadManifest(form);
            
            // The manifest template is serialized and added to the parameter table as merge XML
            // number "0" before the merge worker runs.
            string xml = DOMUtil.toString(form.Manifest.Template.Doc);

            HashtableUtil.addSafety(form.ParamTable, 
                JetConstant.XDOC_PARAM_MERGE_XML_ + "0", xml);

            FormBuildXMLDocByMergerWorker.buildXMLDocByMerger(form);

            FormSession.initSessionValues(form);
            FormDataLoadWorker.initDataObjectOnLoad(form);
            FormCodeDispatchWorker.OnAfterImport(form);

            // The command is switched to the template command for the same reason as in
            // `buildFormByMerger`, so the load branch of `buildFormView` runs.
            form.Command = JetConstant.CMD_BUILD_BY_TEMPLATE;
            buildFormView(form);
        }
        #endregion // Build form commands

        #region Update form commands

        private static ObtaLioForm updateForm(Form form)
        {
            // The form id and login data object are parsed before any command is dispatched,
            // including the early-return commands below.
            FormSession.parseFormId(form);
            DataWebUnauthorizedWorker.parseLoginDataObject(form);

            string htmlView = null;
            // These twelve commands rebuild the form from the posted parameters through
            // `buildFormByParameters`. The refresh worker then produces the HTML view returned
            // below.
            if( form.Command.Equals(JetConstant.CMD_UPDATE_XmlToEdit)
                || form.Command.Equals(JetConstant.CMD_UPDATE_Query)
                || form.Command.Equals(JetConstant.CMD_UPDATE_New)
                || form.Command.Equals(JetConstant.CMD_UPDATE_Refresh)
                || form.Command.Equals(JetConstant.CMD_UPDATE_Submit)
                || form.Command.Equals(JetConstant.CMD_UPDATE_Button) 
                || form.Command.Equals(JetConstant.CMD_UPDATE_View)
                || form.Command.Equals(JetConstant.CMD_UPDATE_Rebuild)
                || form.Command.Equals(JetConstant.CMD_UPDATE_AddPrincipals)
                || form.Command.Equals(JetConstant.CMD_UPDATE_DeletePrincipal)
                || form.Command.Equals(JetConstant.CMD_UPDATE_AddEXIItems) 
                || form.Command.Equals(JetConstant.CMD_UPDATE_DeleteEXIItem) )
            {
                buildFormByParameters(form);
                htmlView = FormServiceRefreshWorker.refresh(form);
            }
            else if( form.Command.Equals(
                JetConstant.CMD_UPDATE_File) )
            {
                // The file, ink and search commands return at once with empty `Xml` and `Valid`
                // set to true. They skip session clearing, JetId removal and `Release`. Only the
                // two search commands load the manifest first.
                ObtaLioForm iform = new ObtaLioForm(null);
                iform.Xml = "";
                iform.Xhtml = PostedFileEncodeWorker
                    .encodePostedFile(form);
                iform.Valid = true;
                return iform;
            }
            else if( form.Command.Equals(
                JetConstant.CMD_UPDATE_LoadInkPictures) )
            {
                ObtaLioForm iform = new ObtaLioForm(null);
                iform.Xml = "";
                iform.Xhtml = InkPicturesLoadWorker
                    .loadInkPictures(form);
                iform.Valid = true;
                return iform;
            }
            else if( form.Command.Equals(
                JetConstant.CMD_UPDATE_SearchPrincipals) )
            {
                FormLoadManifestWorker.loadManifest(form);

                ObtaLioForm iform = new ObtaLioForm(null);
                iform.Xml = "";
                iform.Xhtml = PNGSearchPrincipalsWorker
                    .searchPrincipals(form);
                iform.Valid = true;
                return iform;
            }
            else if( form.Command.Equals(
                JetConstant.CMD_UPDATE_SearchEXIItems) )
            {
                FormLoadManifestWorker.loadManifest(form);

                ObtaLioForm iform = new ObtaLioForm(null);
                iform.Xml = "";
                iform.Xhtml = EXISearchItemsWorker
                    .searchItems(form);
                iform.Valid = true;
                return iform;
            }
            else
            {
                throw new ObtaLioException("unsupported command: " + form.Command, "FM02");
            }
            
            // The form session is cleared only when the document is closing and no prompt to save
            // changes is pending.
            if( form.IsCloseDoc && (!form.IsPromptToSaveChanges))
            {
                ClearSessionWorker.clearFormSession(form.HttpContext);
            }

            DOMUtil.removeJetId(form.XmlDoc);

            ObtaLioForm rform = new ObtaLioForm(form);
            // Here the returned XML is always `XmlDoc`, whereas `buildForm` prefers `WholeXmlDoc`.
            rform.Xml = DOMUtil.toString(form.XmlDoc);
            rform.Xhtml = htmlView;
            rform.Valid = FormIsValidateWorker.isValidate(form);
            ScriptControlContext.Release(form);
            return rform;
        }

        private static void buildFormByParameters(Form form)
        {
            // Manifest loading, request parsing and field-list document building must precede the
            // command handling below, which works on the rebuilt `XmlDoc`.
            FormLoadManifestWorker.loadManifest(form);
            FormParseRequestParamWorker.parseRequestParam(form);
            FormBuildXMLDocByFieldListWorker.buildXMLDocByFieldList(form);
            
            string viewId = (string)form.ParamTable
                [JetConstant.XDOC_PARAM_VIEW_ID];
            form.ViewId = viewId;

            // For Rebuild, a non-empty rebuild command replaces `form.Command`, so the checks
            // below and in `buildFormView` see the new command. For example, if the rebuild
            // command is the template build command, `buildFormView` runs its load branch. Rebuild
            // also initializes data objects as on load instead of reloading them.
            if( form.Command.Equals(JetConstant.CMD_UPDATE_Rebuild) )
            {
                string rebuildCmd = (string)form.ParamTable
                    [JetConstant.XDOC_PARAM_REBUILD_COMMAND];
                if( rebuildCmd != null && rebuildCmd.Length > 0 )
                {
                    form.Command = rebuildCmd;
                }
                FormDataLoadWorker.initDataObjectOnLoad(form);
            }
            else
            {
                FormDataLoadWorker.reloadDataObject(form);
            }
            
            // Inline files and images are restored only for build-by-parameters, submit and button
            // commands, and only when the manifest enables inline files.
            if( form.Command.Equals(JetConstant.CMD_BUILD_BY_PARAMETERS) 
                    || form.Command.Equals(JetConstant.CMD_UPDATE_Submit)
                    || form.Command.Equals(JetConstant.CMD_UPDATE_Button) )
            {
                if( PathUtil.isInlineFileEnabled(form.Manifest) )
                {
                    XFileAttachmentEncoder.restoreFiles(form);
                    XImageEncoder.restoreImages(form);
                }
            }
                        
            // This chain runs at most one command action. Commands with no branch here, such as
            // View and an unsubstituted Rebuild, go straight to `buildFormView`.
            if( form.Command.Equals(JetConstant.CMD_UPDATE_XmlToEdit) )
            {
                string whichXmlToEdit = (string)form.ParamTable
                    [JetConstant.XDOC_PARAM_XML_TO_EDIT_NAME];
                string xmlToEditAction = (string)form.ParamTable
                    [JetConstant.XDOC_PARAM_XML_TO_EDIT_ACTION];

                string contextIdArray = (string)form.ParamTable
                    [JetConstant.XDOC_PARAM_CONTEXT_ID_ARRAY];
                
                XmlXmlToEditWorker.doXmlToEditAction(form, whichXmlToEdit, 
                    xmlToEditAction, contextIdArray);
            }
            else if( form.Command.Equals(JetConstant.CMD_UPDATE_Query) )
            {              
                FormDataQueryWorker.query(form);
            }
            else if( form.Command.Equals(JetConstant.CMD_UPDATE_New) )
            {
                BravoRo.Service.Worker.
                    FormDataNewWorker.newData(form);
            }
            else if( form.Command.Equals(JetConstant.CMD_UPDATE_Refresh) )
            {
                string auxDoc = (string)form.ParamTable
                    [JetConstant.XDOC_PARAM_AUXDOM];
                FormDataRefreshWorker.refresh(form, auxDoc);
            }
            else if( form.Command.Equals(JetConstant.CMD_UPDATE_Submit) )
            {
                FormDataSubmitWorker.submit(form);
            }
            else if( form.Command.Equals(JetConstant.CMD_UPDATE_Button) )
            {
                string button = (string)form.ParamTable
                    [JetConstant.XDOC_PARAM_BUTTON];
                // The two inner export buttons are handled here and never reach rules or
                // `OnClick`. For the MHT button, the configuration switches the output to PDF.
                if( button.Equals(JetConstant.INNER_EXPORT_MHT_BUTTON) )
                {
                    if( ConfigUtil.ExportPrintablePDF() )
                    {
                        FormExportPrintableVersionWorker.exportPrintableVersionWorker(form, "pdf");
                    }
                    else
                    {
                        FormExportPrintableVersionWorker.exportPrintableVersionWorker(form, "mht");
                    }
                }
                else if( button.Equals(JetConstant.INNER_EXPORT_HTML4FF_BUTTON) )
                {
                    // The HTML4FF flag is set on the jet context before the export runs.
                    form.JetContext.ExportPrintableHtml4FF = true;
                    FormExportPrintableVersionWorker.exportPrintableVersionWorker(form, "htm");
                }
                else
                {
                    string buttonSource = (string)form.ParamTable
                        [JetConstant.XDOC_PARAM_BUTTON_SOURCE];
                
                    // For any other button, its rule runs first and then the managed-code
                    // `OnClick` handler, both given the button name and source.
                    FormRuleButtonWorker.runRule(form, button, buttonSource);
                    
                    FormCodeDispatchWorker.OnClick(
                        form, button, buttonSource);
                }
            }
            else if( form.Command.Equals(JetConstant.CMD_UPDATE_AddPrincipals) )
            {
                PNGAddPrincipalsWorker.addPrincipals(form);
            }
            else if( form.Command.Equals(JetConstant.CMD_UPDATE_DeletePrincipal) )
            {
                PNGDeletePrincipalWorker.deletePrincipal(form);
            }
            else if( form.Command.Equals(JetConstant.CMD_UPDATE_AddEXIItems) )
            {
                EXIAddItemsWorker.addItems(form);
            }
            else if( form.Command.Equals(JetConstant.CMD_UPDATE_DeleteEXIItem) )
            {
                EXIDeleteItemWorker.deleteItem(form);
            }
            else if( form.Command.Equals(JetConstant.CMD_BUILD_BY_PARAMETERS) )
            {
                // Build-by-parameters runs the managed-code save step before the view is built.
                ManagedCodeOnSaveFormWorker.OnSaveForm(form);
            }

            buildFormView(form);
        }
        #endregion // Update form commands

        #region Build form view

        private static void buildFormView(Form form)
        {
            // Only the template and XML build commands get the load sequence. That sequence builds
            // the field list, calculates fields, then runs load rules and the `OnLoad` code.
            if (form.Command.Equals(JetConstant.CMD_BUILD_BY_TEMPLATE)
                || form.Command.Equals(JetConstant.CMD_BUILD_BY_XML))
            {
                FormBuildFieldListByXMLDocWorker.buildFieldListByXMLDoc(form, true);

                FormCalculatedFieldWorker.calculateField(form);

                FormRuleOnLoadWorker.onLoad(form);
                FormCodeDispatchWorker.OnLoad(form);
            } 
            else if (form.Command.Equals(JetConstant.CMD_UPDATE_Refresh) && form.ValueChangeNode != null)
            {
                FormRuleFieldWorker.runRule(form);
                FormCalculatedFieldWorker.calculateField(form);
                string nodePath = DOMUtil.getNodePath(
                    form.ValueChangeNode);
                FormCodeDispatchWorker.OnAfterChange(
                    form, nodePath, form.ValueChangeNode,
                    FormCodeDispatchWorker.Updated, true);                    
            }
            else
            {
                FormCalculatedFieldWorker.calculateField(form);
            }
            
            // The data table is stored in the session and the view is prepared before inline files
            // and images are cached.
            FormSession.updateDataTable(form);
            FormPrepareViewWorker.prepareView(form);

            // Inline files are cached when the form is opening, or when restored or changed base64
            // nodes exist, and inline files are enabled.
            if( FormUtil.isOpeningForm(form) 
                || form.RestoredBASE64NodeTable != null
                || form.ChangedBase64NodeList != null )
            {
                if( PathUtil.isInlineFileEnabled(form.Manifest) )
                {
                    XFileAttachmentDecoder.cacheFiles(form);
                    XImageDecoder.cacheImages(form);
                }
            }

            // The field list is built again with false, after calculations and rules may have
            // changed the document.
            FormBuildFieldListByXMLDocWorker.buildFieldListByXMLDoc(form, false);
            
            // From here on the document counts as read-only, so validation code cannot run
            // XmlToEdit actions. Schema validation and error conditions follow `OnValidate`.
            form.IsDomReadonly = true;
            FormCodeDispatchWorker.OnValidate(
                form, FormCodeDispatchWorker.Updated);
            FormRunSchemaValidationWorker.runSchemaValidation(form);
            FormRunErrorConditionWorker.runErrorCondition(form);
            
            // A view chosen earlier is kept. Otherwise it is looked up by `ViewId`, and a missing
            // view throws "FBHD01".
            if( form.View == null )
            {
                View view = form.Manifest.getView(form.ViewId);
                if( view == null )
                {
                    throw new ObtaLioException("no view " + form.ViewId, "FBHD01");
                }
                form.View = view;
            }

            FormBuildComponentIdListWorker.buildComponentIdList(form);

            FormBuildXmlToEditFieldsWorker.buildXmlToEditFields(form);
            FormBuildMaxLengthValueWorker.buildMaxLengthValue(form);

            // `buildHTMLDoc` runs before the formatting, script and empty-element workers that
            // follow, and each of them receives the form as the previous step left it.
            FormBuildHTMLDocWorker.buildHTMLDoc(form);
            FormFormatTextBoxWorker.formatTextBox(form);
            FormFormatDuplicateIdWorker.formatDuplicateId(form);
            FormDisableNoBindingControlWorker
                .disableNoBindingControl(form);
            FormRemoveEmptySrcWorker.removeEmptySrc(form);
            FormExportHtmlViewWorker.exportHtmlView(form);
            FormAutoFocusWorker.autoFocus(form);
            
            FormBuildBrowserInitIdsWorker.buildBrowserInitIds(form);
            FormBuildHTMLFormWorker.buildHTMLForm(form);            
            FormBuildHTMLDataWorker.buildHTMLData(form);
            FormBuildHTMLIFrameWorker.buildHTMLIFrame(form);
            FormBuildHTMLScriptWorker.buildHTMLScript(form);

            FormFormatEmptyElementWorker.formatEmptyElement(form);          

            // Form XML is cached after HTML generation. Afterwards, each node in
            // `CachedBASE64NodeTable` gets its cached value written back.
            cacheFormXml(form);
            if( form.CachedBASE64NodeTable != null )
            {
                foreach( XmlNode node in form.CachedBASE64NodeTable.Keys )
                {
                    string value = form.CachedBASE64NodeTable[node] as string;
                    DOMUtil.setNodeValue(node, value);
                }
            }
        }
        
        private static void cacheFormXml(Form form)
        {
            // With field caching enabled, the form XML is stored in the session. Every cached
            // field element except textareas is then removed from the div whose id is `FormId`,
            // found under a root div in `HtmlDoc`.
            if( form.Manifest.FormFieldsCacheEnabled )
            {
                FormSession.updateFormXml(form);

                XmlElement nodeFormDiv = (XmlElement)form.HtmlDoc.DocumentElement
                    .SelectSingleNode("/div/div[@id='" + JetConstant.FormId + "']");
                foreach( XmlElement element in form.FormFieldHTMLElementList )
                {
                    if( !element.Name.Equals(JetConstant.HTML_textarea) )
                    {
                        nodeFormDiv.RemoveChild(element);
                    }
                }
            }
        }
        #endregion // Build form view
       
        /// <summary>
        /// Builds the form XML from posted fields without the non-dirty markings, with no command
        /// dispatch or view pipeline. Inline files are restored whenever the manifest enables them,
        /// and JetIds are stripped before the XML is returned as a string.
        /// </summary>
        public static string BuildNonDirtyFormXml(System.Web.HttpContext httpContext, 
            ObtaLioContext jetContext, Hashtable paramTable)
        {
            Form form = new Form();
            form.HttpContext = httpContext;
            form.JetContext = jetContext; 
            form.ParamTable = paramTable;

            FormLoadManifestWorker.loadManifest(form);
            FormParseRequestParamWorker.parseRequestParam(form);
            FormBuildXMLDocByFieldListWorker.buildNonDirtyXMLDocByFieldList(form);

            if( PathUtil.isInlineFileEnabled(form.Manifest) )
            {
                XFileAttachmentEncoder.restoreFiles(form);
                XImageEncoder.restoreImages(form);
            }
            
            DOMUtil.removeJetId(form.XmlDoc);
            return DOMUtil.toString(form.XmlDoc);
        }
    }
    #endregion // Class FormManager
}
