/*
 * Builds a Manifest in memory from an XSN configuration. The package is unpacked, manifest.xsf is
 * parsed into a DOM with its namespace prefixes, and a fixed sequence of worker calls fills in the
 * manifest's sections. Schemas are then linked, every view's XSLT is parsed and formatted, and an
 * XCTransform is built for each view. All workers share the one Manifest object as their state, so
 * the order matters: later steps read what earlier ones stored. When proofing is enabled, a script
 * fragment listing each view's non-proofing node names is also stored.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using System.Xml.XPath;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.Worker;

namespace BravoRo.Service.Manager
{
    class ManifestLoader
    {
        /// <summary>
        /// 根据xsn配置对象，加载xsn文件资源到内存中，
        /// 并生成manifest对象，即载入xsf服务所需要的所有资源
        /// </summary>
        public static Manifest loadManifest(HttpContext context, ObtaLioContext jetContext, XSNConfig xsnConfig)
        {
            // The manifest is created first and carries the request context, so every later worker
            // reads and writes through this one object.
            Manifest manifest = new Manifest(xsnConfig);
            manifest.JetContext = jetContext;
            // 解析xsn,包括cab包和formCode
            XSNCABWorker.parseXSN(context, jetContext, manifest);
            // 解析 xd:SharepointListAdapter
            FormConfiguration.parseFormConfiguration(manifest);

            // 解析manifest.xsf
            CABFile manifestCabFile = CABFileFinder.findCABFile(manifest, "manifest.xsf");
            // manifest.xsf has to be among the CAB files unpacked by parseXSN, because the found
            // file is dereferenced directly; its bytes become the DOM that the manifest workers
            // below query.
            XmlDocument doc = DOMUtil.buildDoc(manifestCabFile.ByteOutput);

            manifest.Doc = doc;
            manifest.NsResolver = new NamespaceResolver(doc);
            // Prefixes are looked up from the document's own declarations by namespace URI, since
            // a template may bind the XSF namespaces to any prefix.
            manifest.XsfPrefix = manifest.NsResolver.GetPrefix(JetConstant.URI_XSF);
            manifest.Xsf2Prefix = manifest.NsResolver.GetPrefix(JetConstant.URI_XSF2);
            manifest.Xsf3Prefix = manifest.NsResolver.GetPrefix(JetConstant.URI_XSF3);
            manifest.CabFile = manifestCabFile;
            // XmlElement.GetAttribute returns an empty string, not null, when publishUrl is
            // absent.
            manifest.PublishUrl = manifest.Doc.DocumentElement.GetAttribute("publishUrl");

            // 解析solutionVersion 属性，作版本验证
            XSNManifestParseWorker.parseSolutionVersion(manifest);
            // 解析solutionFormatVersion 属性，作版本验证
            XSNManifestParseWorker.parseSolutionFormatVersion(manifest);
            XSNManifestParseWorker.parseProductVersion(manifest);
            XSNManifestParseWorker.parseRelativeUrlBase(manifest);
            XSNManifestParseWorker.parseSchemaDefs(manifest);
            // 解析参数化查询，将参数值保存到manifest的对象属性中
            XSNManifestParseWorker.parseImportParameters(manifest);
            // 解析xsf:template, 得到模板入口视图名称
            XSNTemplateParseWorker.parseTemplate(manifest);
            // 解析-xsf:query，得到查询视图名称
            XSNManifestParseWorker.parseQuery(context, manifest);
            // 解析-xsf:submit，得到提交配置对象并缓存在manifest中
            XSNManifestSubmitParseWorker.parseSubmit(context, manifest);
            // 解析-xsf:xmlToEdit 和 xsf:xmlToEditList， 得到模板的允许编辑项列表
            XSNManifestDataObjectParseWorker.parseDataObjectList(context, manifest);
            // 解析-xd:dataAdapter， 得到模板的数据源收集项列表
            XSNManifestDataAdapterParseWorker.parseDataAdapterList(context, manifest);
            // 解析-xsf:submit，得到提交规则集列表
            XSNManifestSubmitParseWorker.parseSubmitRuleSet(context, manifest);
            // 解析- view 得到视图配置参数
            XSNManifestParseWorker.parseViews(manifest);

            XSNManifestParseWorker.parseErrorCondition(manifest);

            XSNManifestXmlToEditParseWorker.parseXmlToEdit(manifest);
            XSNManifestMenuParseWorker.parseMemu(manifest);
            XSNManifestMenuBuildWorker.buildMenu(manifest);
            XSNManifestDOMEventHandlerParseWorker.parseDOMEventHandler(manifest);
            XSNManifestDOMEventHandlerParseWorker.parseHandlerObject(manifest);
            XSNManifestCalculatedFieldParseWorker.parseCalculatedField(manifest);
            // 解析upgrade，得到跳转站点列表
            XSNUpgradeBuildWorker.buildUpgrade(manifest);
            // 解析-xsf:taskpane，得到漫游任务面板
            XSNManifestParseWorker.parseTaskPanes(manifest);

            // Form code is loaded, then the schema is linked, stripped of recursion and compiled
            // into a set, all before parseViewList below; each step works on the manifest left by
            // the one before.
            FormCodeDispatchWorker.load(manifest);
            SchemaLinkWorker.linkSchema(manifest);
            SchemaUnlinkWorker.removeRecursion(manifest);
            SchemaSetWorker.buildSchemaSet(manifest);
            SchemaTypeWorker.buildXhtmlFieldNameList(manifest);
            // 解析视图数组，视图计算时，需要跨视图访问。
            // 如果访问过程当中，视图还没有解析，是会报错的
            parseViewList(context, manifest);
            // 解析-xsf:onLoad
            XSNManifestParseWorker.parseOnLoad(manifest);

            // 解析-xd:defaultRuleset" 得到默认提交规则集列表
            XSNManifestRuleButtonRuleSetParseWorker.parseRuleButtonRuleSet(manifest);
            XSNViewFormatHyperlinkWorker.postFormatHyperlink(manifest);
            // 解析role元素
            XSNManifestRolesParseWorker.parseRoles(manifest);
            XSNBuildQueryXsltWorker.buildQueryXslt(manifest);
            // releaseXSN comes after parseViewList, the last step here that looks up CAB files;
            // the loop below works only from the already parsed view.Doc.
            XSNCABWorker.releaseXSN(manifest);

            // 视图格式化： 布局构建要求所有视图解析完毕后才可以开始
            foreach (View view in manifest.ViewList)
            {
                // Each view's Xslt is replaced by a new XCTransform built from the view's
                // formatted DOM.
                view.Xslt = new XCTransform(manifest, view.Doc);
            }

            // This runs last, so it sees the complete XmlToEditList and ViewList.
            buildNonProofingNodeNameArrays(manifest);

            return manifest;
        }

        /// <summary>
        /// Builds a JavaScript source string that fills ObtaLio_NonProofingNodeNameArrays, keyed by
        /// view name, with the target node names of xmlToEdit entries whose Proofing flag is false;
        /// with proofing off, NonProofingNodeNameArrays is left untouched.
        /// </summary>
        private static void buildNonProofingNodeNameArrays(Manifest manifest)
        {
            if (ConfigUtil.EnableProofing())
            {


                // Groups xmlToEdit entries by ViewName: the first entry for a view creates its
                // list, and later entries for the same view are appended to it.
                Hashtable xmlToEditMap = new Hashtable();

                ArrayList xmlToEditList = null;
                ArrayList newList = null;
                foreach (XmlToEdit xmlToEdit in manifest.XmlToEditList)
                {
                    if (xmlToEditMap.ContainsKey(xmlToEdit.ViewName))
                    {
                        xmlToEditList = (ArrayList)xmlToEditMap[xmlToEdit.ViewName];
                        xmlToEditList.Add(xmlToEdit);
                    }
                    else
                    {
                        newList = new ArrayList();
                        newList.Add(xmlToEdit);
                        xmlToEditMap.Add(xmlToEdit.ViewName, newList);
                    }
                }
                // Every view gets a key even when it has no xmlToEdit entries, so the script
                // declares an empty array for it; entries whose ViewName matches no view keep
                // their own key.
                foreach (View view in manifest.ViewList)
                {
                    if (!xmlToEditMap.ContainsKey(view.Name))
                    {
                        xmlToEditMap.Add(view.Name, new ArrayList());
                    }
                }

                StringBuilder buff = new StringBuilder();
                buff.Append("ObtaLio_NonProofingNodeNameArrays = new Array();");
                String viewName;
                // Hashtable key order is not defined, so the per-view statements may come out in
                // any order; each statement is independent of the others.
                foreach (object viewNameObj in xmlToEditMap.Keys)
                {
                    viewName = (string)viewNameObj;
                    buff.Append("ObtaLio_NonProofingNodeNameArrays['" + viewName + "'] = new Array(");
                    xmlToEditList = (ArrayList)xmlToEditMap[viewName];
                    foreach (XmlToEdit xmlToEdit3 in xmlToEditList)
                    {
                        if (!xmlToEdit3.Proofing)
                        {
                            // Each name gets a leading underscore and a trailing comma; for
                            // example, names a and b for view V yield
                            // ObtaLio_NonProofingNodeNameArrays['V'] = new Array( '_a', '_b' );
                            buff.Append(" '_");
                            buff.Append(ExpressionUtil.parseTargetNodeName(xmlToEdit3.Item));
                            buff.Append("'");
                            buff.Append(",");
                        }
                    }
                    // Drops the comma after the last name; when no name was written the last
                    // character is '(', so nothing is removed and the result is new Array( );
                    if (buff[buff.Length - 1] == ',')
                    {
                        buff.Remove(buff.Length - 1, 1);
                    }
                    buff.Append(" );");
                }

                manifest.NonProofingNodeNameArrays = buff.ToString();
            }


        }

        /// <summary>
        /// Parses every view in ViewList order, each from its own transform file in the package.
        /// </summary>
        public static void parseViewList(HttpContext httpContext, Manifest manifest)
        {
            foreach (View view in manifest.ViewList)
            {
                parseView(httpContext, manifest, view);
            }
        }

        private static void parseView(HttpContext httpContext, Manifest manifest, View view)
        {
            // view.Transform names the XSLT file inside the package; its bytes become the view DOM
            // that the formatters below receive through view.
            CABFile viewCabFile = CABFileFinder.findCABFile(manifest, view.Transform);
            XmlDocument doc = DOMUtil.buildDoc(viewCabFile.ByteOutput);
            view.Doc = doc;
            view.NsResolver = new NamespaceResolver(doc);
            // As for the manifest, the XD, XSL and extension prefixes are taken from the view
            // document's own declarations by URI.
            view.XdPrefix = view.NsResolver.GetPrefix(JetConstant.URI_XD);
            view.XslPrefix = view.NsResolver.GetPrefix(JetConstant.URI_XSL);
            view.XdExtensionPrefix = view.NsResolver.GetPrefix(JetConstant.URI_XDEXTENSION);
            view.CabFile = viewCabFile;

            // The formatters run in this fixed sequence on the same view object; formatNamespace,
            // the only one that also takes the manifest besides formatButton, runs last.
            XSNViewFormatExprWorker.formatExpr(view);
            XSNViewFormatDTPickerWorker.formatDTPicker(view);
            XSNViewFormatPNGPickerWorker.formatPNGPicker(view);
            XSNViewFormatEXIPickerWorker.formatEXIPicker(view);
            XSNViewFormatStyleWorker.formatStyle(httpContext, view);
            XSNViewFormatInkPictureWorker.formatInkPicture(view);
            XSNViewFormatImageWorker.formatImage(view);
            XSNViewFormatSpanWorker.formatSpan(view);
            XSNViewFormatButtonWorker.formatButton(httpContext, manifest, view);
            XSNViewFormatExpressionBoxWorker.formatExpressionBox(view);
            XSNViewFormatComboBoxWorker.formatComboBox(view);
            XSNViewFormatHyperlinkBoxWorker.formatHyperlinkBox(view);
            XSNViewFormatHyperlinkWorker.formatHyperlink(view);
            XSNViewFormatConditionFormatStyleWorker.formatConditionFormatStyle(view);
            XSNViewFormatConditionFormatAttributeWorker.formatConditionFormatAttribute(view);
            XSNViewFormatPlaceholderButtonWorker.formatPlaceholderButton(view);
            XSNViewFormatTemplateWorker.formatTemplate(view);
            XSNViewFormatTableWorker.formatTable(view);
            XSNViewFormatXdLayoutWorker.formatXdLayout(view);
            XSNViewFormatExtFunctionWorker.formatExtFunction(view);
            XSNViewFormatReadOnlyWorker.formatReadOnly(view);
            XSNViewFormatControlWorker.formatControl(view);
            XSNViewFormatHTMLWorker.formatHTML(view);
            XSNViewParseMasterDetialWorker.parseMasterDetial(view);
            XSNViewFormatSignatureWorker.removeSignature(view);
            XSNViewFormatRefreshAfterUpdateWorker.formatRefreshAfterUpdate(view);
            XSNViewFormatNamespaceWorker.formatNamespace(manifest, view);
        }
    }
}
