/*
 * Reads settings out of a manifest's XML document and stores them as typed objects on the Manifest
 * that owns the document. Most public methods take the Manifest and read manifest.Doc through its
 * XsfPrefix and NsResolver. They write results back as versions, schema definitions, task panes,
 * views, error conditions, query, on-load rule sets and import parameters. The Manifest is the
 * only state they share, and none of these methods calls another public one except
 * parseImportParameters, which calls parseImportActions. parseViews runs the private view helpers
 * for each view in a fixed order, because parseViewWidth needs the view's Transform to be set
 * first. Missing required attributes raise ObtaLioException with an "XMP" code.
 */
namespace BravoRo.Service.Worker
{
    using BravoRo.Service;
    using BravoRo.Service.Entity;
    using BravoRo.Service.EscapeRule;
    using BravoRo.Service.Util;
    using System;
    using System.Collections;
    using System.Text;
    using System.Web;
    using System.Xml;

    internal class XSNManifestParseWorker
    {
        /// <summary>
        /// Required attribute on the document element. XmlElement.GetAttribute returns an empty
        /// string when the attribute is absent, so a missing attribute and an empty one both end in
        /// the XMP08 exception.
        /// </summary>
        public static void parseSolutionFormatVersion(Manifest manifest)
        {
            XmlElement documentElement = manifest.Doc.DocumentElement;
            string attribute = documentElement.GetAttribute("solutionFormatVersion");
            if ((attribute == null) || (attribute.Length <= 0))
            {
                throw new ObtaLioException("No solutionFormatVersion.", "XMP08");
            }
            manifest.SolutionFormatVersion = attribute;
        }

        /// <summary>
        /// Unlike the format version, this value is not checked. Whatever the attribute holds,
        /// including an empty string when it is absent, goes straight to the VersionCode
        /// constructor.
        /// </summary>
        public static void parseSolutionVersion(Manifest manifest)
        {
            XmlElement documentElement = manifest.Doc.DocumentElement;
            string attribute = documentElement.GetAttribute("solutionVersion");
            manifest.SolutionVersion = new VersionCode(attribute);
        }

        public static void parseProductVersion(Manifest manifest)
        {
            XmlElement documentElement = manifest.Doc.DocumentElement;
            string attribute = documentElement.GetAttribute("productVersion");
            // An absent or empty productVersion does not fail. It falls back to the fixed
            // VersionCode built from the four literal parts below.
            if ((attribute == null) || (attribute.Length <= 0))
            {
                manifest.ProductVersion = new VersionCode(11, 0, 6357, 0);
            }
            else
            {
                manifest.ProductVersion = new VersionCode(attribute);
            }
        }

        /// <summary>
        /// Runs only when the manifest has an xsf3 prefix. The path mixes both prefixes: xsf for
        /// the xDocumentClass/extensions/extension steps, and xsf3 for solutionDefinition/baseUrl.
        /// If no baseUrl element matches, RelativeUrlBase keeps whatever value it had.
        /// </summary>
        public static void parseRelativeUrlBase(Manifest manifest)
        {
            XmlElement documentElement = manifest.Doc.DocumentElement;
            string xsfPrefix = manifest.XsfPrefix;
            string xsf3Prefix = manifest.Xsf3Prefix;
            if (xsf3Prefix != null)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("/");
                builder.Append(NamespaceUtil.toFullName(xsfPrefix, "xDocumentClass"));
                builder.Append("/");
                builder.Append(NamespaceUtil.toFullName(xsfPrefix, "extensions"));
                builder.Append("/");
                builder.Append(NamespaceUtil.toFullName(xsfPrefix, "extension"));
                builder.Append("/");
                builder.Append(NamespaceUtil.toFullName(xsf3Prefix, "solutionDefinition"));
                builder.Append("/");
                builder.Append(NamespaceUtil.toFullName(xsf3Prefix, "baseUrl"));
                XmlElement element2 = DOMUtil.selectANode(documentElement, builder.ToString(), manifest.NsResolver) as XmlElement;
                if (element2 != null)
                {
                    manifest.RelativeUrlBase = element2.GetAttribute("relativeUrlBase");
                }
            }
        }

        /// <summary>
        /// Splits the documentSchema entries into one root schema and the rest, then attaches a CAB
        /// file to each. After this runs, SchemaDefList holds only the non-root schemas and
        /// RootSchemaDef holds the root.
        /// </summary>
        public static void parseSchemaDefs(Manifest manifest)
        {
            XmlElement documentElement = manifest.Doc.DocumentElement;
            string xsfPrefix = manifest.XsfPrefix;
            StringBuilder builder = new StringBuilder();
            builder.Append("/");
            builder.Append(NamespaceUtil.toFullName(xsfPrefix, "xDocumentClass"));
            builder.Append("/");
            builder.Append(NamespaceUtil.toFullName(xsfPrefix, "documentSchemas"));
            builder.Append("/");
            builder.Append(NamespaceUtil.toFullName(xsfPrefix, "documentSchema"));
            XmlNodeList list = DOMUtil.selectNodes(documentElement, builder.ToString(), 0, manifest.NsResolver);
            ArrayList list2 = new ArrayList();
            foreach (XmlNode node in list)
            {
                XmlElement documentSchema = (XmlElement) node;
                string attribute = documentSchema.GetAttribute("rootSchema");
                // The comparison is case-sensitive, so only the exact value "yes" marks a root. If
                // several entries say "yes", each one overwrites RootSchemaDef, so the last wins
                // and the earlier ones are kept nowhere.
                if (attribute.Equals("yes"))
                {
                    SchemaDef rootSchemaDef = parseSchemaDef(documentSchema);
                    manifest.RootSchemaDef = rootSchemaDef;
                }
                else
                {
                    SchemaDef def2 = parseSchemaDef(documentSchema);
                    list2.Add(def2);
                }
            }
            manifest.SchemaDefList = list2;
            // With no entry marked as root, the last non-root schema becomes the root. It stays in
            // list2 for now and is removed at the end of the method.
            if (manifest.RootSchemaDef == null)
            {
                manifest.RootSchemaDef = (SchemaDef) list2[list2.Count - 1];
            }
            // In the fallback case the root also still sits in SchemaDefList, so the loop below
            // looks its CAB file up a second time. Either way the root ends up with a CabFile.
            CABFile cabFile = CABFileFinder.findCABFile(manifest, manifest.RootSchemaDef.Location);
            manifest.RootSchemaDef.CabFile = cabFile;
            foreach (SchemaDef def3 in manifest.SchemaDefList)
            {
                CABFile file2 = CABFileFinder.findCABFile(manifest, def3.Location);
                def3.CabFile = file2;
            }
            // Takes the promoted root out of the list. When the root came from a "yes" entry it
            // was never added, so this removes nothing.
            manifest.SchemaDefList.Remove(manifest.RootSchemaDef);
        }

        /// <summary>
        /// The location attribute holds either a single location or a URI and a location separated
        /// by spaces. Empty tokens from repeated spaces are dropped. For example, "urn:a
        /// schema1.xsd" yields Uri "urn:a" and Location "schema1.xsd", while "schema1.xsd" alone
        /// yields Uri "" and that location.
        /// </summary>
        private static SchemaDef parseSchemaDef(XmlElement documentSchema)
        {
            string attribute = documentSchema.GetAttribute("location");
            if (attribute.Length <= 0)
            {
                throw new ObtaLioException("schema no location", "XMP02");
            }
            SchemaDef def = new SchemaDef();
            StringTokenizer tokenizer = new StringTokenizer(attribute.Trim(), " ");
            ArrayList list = new ArrayList();
            while (tokenizer.HasMoreTokens())
            {
                string item = tokenizer.NextToken();
                item = item.Trim();
                if (item.Length > 0)
                {
                    list.Add(item);
                }
            }
            if (list.Count == 1)
            {
                def.Uri = "";
                def.Location = (string) list[0];
                return def;
            }
            // Any count other than one or two tokens, such as "a b c", is a format error.
            if (list.Count != 2)
            {
                throw new ObtaLioException("location format error", "XMP03");
            }
            def.Uri = (string) list[0];
            def.Location = (string) list[1];
            return def;
        }

        /// <summary>
        /// Collects every taskpane element anywhere in the document, in document order.
        /// </summary>
        public static void parseTaskPanes(Manifest manifest)
        {
            XmlElement documentElement = manifest.Doc.DocumentElement;
            string xsfPrefix = manifest.XsfPrefix;
            string expression = "//" + NamespaceUtil.toFullName(xsfPrefix, "taskpane");
            XmlNodeList list = DOMUtil.selectNodes(documentElement, expression, 0, manifest.NsResolver);
            foreach (XmlElement element2 in list)
            {
                string attribute = element2.GetAttribute("caption");
                string href = element2.GetAttribute("href");
                TaskPane item = new TaskPane {
                    Caption = attribute,
                    Href = href
                };
                // The list is created only when the first pane is found, so TaskPaneList stays
                // null if the manifest has no task panes. Calling this method again appends to the
                // existing list.
                if (manifest.TaskPaneList == null)
                {
                    manifest.TaskPaneList = new ArrayList();
                }
                manifest.TaskPaneList.Add(item);
            }
        }

        /// <summary>
        /// Builds a View for each view element under the first views element, runs the per-view
        /// helpers, chooses the default view, and then flags the views that other views use as
        /// print views.
        /// </summary>
        public static void parseViews(Manifest manifest)
        {
            XmlElement documentElement = manifest.Doc.DocumentElement;
            string xsfPrefix = manifest.XsfPrefix;
            string expression = "//" + NamespaceUtil.toFullName(xsfPrefix, "views");
            XmlElement element2 = (XmlElement) DOMUtil.selectOneNode(documentElement, expression, manifest.NsResolver);
            // The name of the default view. It is compared with each view's name further down.
            string attribute = element2.GetAttribute("default");
            string name = NamespaceUtil.toFullName(xsfPrefix, "view");
            XmlNodeList list2 = DOMUtil.selectNodes(element2, name, 1, manifest.NsResolver);
            ArrayList list3 = new ArrayList();
            for (int i = 0; i < list2.Count; i++)
            {
                XmlElement element3 = (XmlElement) list2[i];
                View view = new View {
                    Manifest = manifest,
                    Name = element3.GetAttribute("name"),
                    Caption = element3.GetAttribute("caption"),
                    PrintView = element3.GetAttribute("printView")
                };
                string str3 = element3.GetAttribute("showMenuItem");
                // The comparison is case-sensitive, so any value other than exactly "yes",
                // including a missing attribute, leaves the menu item hidden.
                if (str3.Equals("yes"))
                {
                    view.ShowMenuItem = true;
                }
                else
                {
                    view.ShowMenuItem = false;
                }
                // The Id is the view's zero-based position among the view elements, so the third
                // view gets "2".
                view.Id = "" + i;
                string str4 = NamespaceUtil.toFullName(xsfPrefix, "mainpane");
                XmlElement element4 = (XmlElement) DOMUtil.selectOneNode(element3, str4, manifest.NsResolver);
                // Transform must be set before parseViewWidth runs, because that helper puts it
                // into its file lookup.
                view.Transform = element4.GetAttribute("transform");
                parseViewReadonly(manifest, view);
                parseViewWidth(manifest, view);
                parsePrintSetting(manifest, view, element3);
                parseRuleButtonList(manifest, view, element3);
                list3.Add(view);
                // The default view is the one whose name equals the views element's default
                // attribute. If several share that name, the last one wins. If none matches,
                // DefaultView is not assigned here.
                if (view.Name.Equals(attribute))
                {
                    manifest.DefaultView = view;
                }
            }
            manifest.ViewList = list3;
            // Pairwise pass over all views: a view is marked IsPrintView when some view's
            // PrintView attribute names it. For example, if view "A" has printView "B", then view
            // "B" gets IsPrintView = true. The flag is only ever set to true here.
            foreach (View current in manifest.ViewList)
            {
                foreach (View view3 in manifest.ViewList)
                {
                    if ((view3.PrintView != null) && view3.PrintView.Equals(current.Name))
                    {
                        current.IsPrintView = true;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up viewExtension elements by the prefix that NsResolver maps to the xsf2 namespace
        /// URI, not by XsfPrefix. It scans the whole document for the extension whose ref equals
        /// the view name.
        /// </summary>
        private static void parseViewReadonly(Manifest manifest, View view)
        {
            XmlElement documentElement = manifest.Doc.DocumentElement;
            string prefix = manifest.NsResolver.GetPrefix(JetConstant.URI_XSF2);
            XmlNodeList list = DOMUtil.selectNodes(documentElement, "//" + NamespaceUtil.toFullName(prefix, "viewExtension"), 0, manifest.NsResolver);
            foreach (XmlElement element2 in list)
            {
                string attribute = element2.GetAttribute("ref");
                if (attribute.Equals(view.Name))
                {
                    string str3 = element2.GetAttribute("readOnly");
                    // readOnly is lowercased first, so "YES" and "Yes" count as well. The first
                    // matching extension that says yes sets the flag and ends the search.
                    // Otherwise IsReadonly keeps its prior value.
                    if (str3.ToLower().Equals("yes"))
                    {
                        view.IsReadonly = true;
                        return;
                    }
                }
            }
        }

        private static void parsePrintSetting(Manifest manifest, View view, XmlElement viewElement)
        {
            string xsfPrefix = manifest.XsfPrefix;
            // Header and footer text is read from printSettings/header/font/div and
            // printSettings/footer/font/div under the view element. The font and div steps carry
            // no prefix. When the path is absent, the property is left as it was.
            string expression = (NamespaceUtil.toFullName(xsfPrefix, "printSettings") + "/") + NamespaceUtil.toFullName(xsfPrefix, "header") + "/font/div";
            XmlElement element2 = (XmlElement) DOMUtil.selectANode(viewElement, expression, manifest.NsResolver);
            if (element2 != null)
            {
                view.PrintHeader = element2.InnerText;
            }
            string str2 = (NamespaceUtil.toFullName(xsfPrefix, "printSettings") + "/") + NamespaceUtil.toFullName(xsfPrefix, "footer") + "/font/div";
            XmlElement element3 = (XmlElement) DOMUtil.selectANode(viewElement, str2, manifest.NsResolver);
            if (element3 != null)
            {
                view.PrintFooter = element3.InnerText;
            }
            string str3 = NamespaceUtil.toFullName(xsfPrefix, "printSettings");
            XmlElement element4 = (XmlElement) DOMUtil.selectANode(viewElement, str3, manifest.NsResolver);
            if (element4 != null)
            {
                string str4 = element4.GetAttribute("orientation");
                // Only the exact value "landscape" changes Portrait. Any other orientation, or
                // none, leaves it as it was.
                if (str4.Equals("landscape"))
                {
                    view.Portrait = false;
                }
                string attribute = element4.GetAttribute("topMargin");
                if (attribute.Length > 0)
                {
                    // Each margin that is present is parsed using the local decimal separator and
                    // then multiplied by ten, so "2.5" becomes 25.0. Margins that are absent or
                    // empty are left unchanged.
                    view.TopMargin = ConvertUtil.parseDoubleWithLocalDecimalSeparator(attribute) * 10.0;
                }
                string str6 = element4.GetAttribute("leftMargin");
                if (str6.Length > 0)
                {
                    view.LeftMargin = ConvertUtil.parseDoubleWithLocalDecimalSeparator(str6) * 10.0;
                }
                string str7 = element4.GetAttribute("bottomMargin");
                if (str7.Length > 0)
                {
                    view.BottomMargin = ConvertUtil.parseDoubleWithLocalDecimalSeparator(str7) * 10.0;
                }
                string str8 = element4.GetAttribute("rightMargin");
                if (str8.Length > 0)
                {
                    view.RightMargin = ConvertUtil.parseDoubleWithLocalDecimalSeparator(str8) * 10.0;
                }
            }
        }

        /// <summary>
        /// Collects the view's unbound buttons that run a rule set. The view always gets a new
        /// list, which may be empty.
        /// </summary>
        private static void parseRuleButtonList(Manifest manifest, View view, XmlElement viewElement)
        {
            string xsfPrefix = manifest.XsfPrefix;
            string expression = NamespaceUtil.toFullName(xsfPrefix, "unboundControls") + "/" + NamespaceUtil.toFullName(xsfPrefix, "button");
            XmlNodeList list = DOMUtil.selectNodes(viewElement, expression, 0, manifest.NsResolver);
            ArrayList list2 = new ArrayList();
            foreach (XmlElement element2 in list)
            {
                RuleButton item = new RuleButton();
                string attribute = element2.GetAttribute("name");
                // The name is required on every button, including buttons with no ruleSetAction
                // that are skipped further down.
                if (attribute.Length <= 0)
                {
                    throw new ObtaLioException("Cannot find button name", "XMP31");
                }
                item.ButtonName = attribute;
                // The child is matched by local name only, so any namespace prefix on
                // ruleSetAction is accepted. Buttons without one are not added to the list.
                XmlElement element3 = DOMUtil.findChildElementByLocalName(element2, "ruleSetAction");
                if (element3 != null)
                {
                    string str2 = element3.GetAttribute("ruleSet");
                    if (str2.Length <= 0)
                    {
                        throw new ObtaLioException("Cannot find ruleSetAction ruleSet", "XMP32");
                    }
                    item.RuleSetName = str2;
                    list2.Add(item);
                }
            }
            view.RuleButtonList = list2;
        }

        /// <summary>
        /// Finds the viewWidth property of the file whose name attribute equals the view's
        /// Transform, searching the whole document. The Transform value is placed between single
        /// quotes inside the path.
        /// </summary>
        private static void parseViewWidth(Manifest manifest, View view)
        {
            XmlElement documentElement = manifest.Doc.DocumentElement;
            string xsfPrefix = manifest.XsfPrefix;
            StringBuilder builder = new StringBuilder();
            builder.Append("//");
            builder.Append(NamespaceUtil.toFullName(xsfPrefix, "file"));
            builder.Append("[@name='");
            builder.Append(view.Transform);
            builder.Append("']/");
            builder.Append(NamespaceUtil.toFullName(xsfPrefix, "fileProperties"));
            builder.Append("/");
            builder.Append(NamespaceUtil.toFullName(xsfPrefix, "property"));
            builder.Append("[@name='viewWidth']");
            XmlElement element2 = (XmlElement) DOMUtil.selectANode(documentElement, builder.ToString(), manifest.NsResolver);
            if (element2 == null)
            {
                // When the manifest has no viewWidth for this transform, the configured default is
                // used. If that default is null or empty too, ViewWidth keeps its prior value.
                string str2 = ConfigUtil.DefaultViewWidth();
                if ((str2 != null) && (str2.Length > 0))
                {
                    view.ViewWidth = str2;
                }
            }
            else
            {
                view.ViewWidth = element2.GetAttribute("value");
            }
        }

        /// <summary>
        /// Turns every errorCondition element in the document into an ErrorCondition. Each one gets
        /// its index as its Id, and blank attributes are replaced with defaults.
        /// </summary>
        public static void parseErrorCondition(Manifest manifest)
        {
            XmlElement documentElement = manifest.Doc.DocumentElement;
            string xsfPrefix = manifest.XsfPrefix;
            ArrayList list = new ArrayList();
            string expression = "//" + NamespaceUtil.toFullName(xsfPrefix, "errorCondition");
            XmlNodeList list2 = DOMUtil.selectNodes(documentElement, expression, 0, manifest.NsResolver);
            for (int i = 0; i < list2.Count; i++)
            {
                XmlElement element2 = (XmlElement) list2[i];
                ErrorCondition item = new ErrorCondition {
                    Id = "" + i,
                    Match = element2.GetAttribute("match"),
                    ExpressionContext = element2.GetAttribute("expressionContext")
                };
                // An empty expressionContext or showErrorOn becomes ".". For example, a condition
                // with only match and expression ends up with both set to ".".
                if (item.ExpressionContext.Length <= 0)
                {
                    item.ExpressionContext = ".";
                }
                item.Expression = element2.GetAttribute("expression");
                item.ShowErrorOn = element2.GetAttribute("showErrorOn");
                if (item.ShowErrorOn.Length <= 0)
                {
                    item.ShowErrorOn = ".";
                }
                string name = NamespaceUtil.toFullName(xsfPrefix, "errorMessage");
                // The errorMessage child supplies the message type, the short message and the body
                // text. A missing or empty type attribute defaults to "modeless".
                XmlElement element3 = (XmlElement) DOMUtil.selectOneNode(element2, name, manifest.NsResolver);
                item.Type = element3.GetAttribute("type");
                if (item.Type.Length <= 0)
                {
                    item.Type = "modeless";
                }
                item.ShortMessage = element3.GetAttribute("shortMessage");
                item.ErrorMessage = element3.InnerText;
                list.Add(item);
            }
            manifest.ErrorConditionList = list;
        }

        /// <summary>
        /// Builds a Query from the query element when one is found, and leaves manifest.Query
        /// unchanged otherwise. The container's adapter is parsed by
        /// XSNManifestDataAdapterParseWorker using the request context.
        /// </summary>
        public static void parseQuery(HttpContext context, Manifest manifest)
        {
            XmlElement documentElement = manifest.Doc.DocumentElement;
            string xsfPrefix = manifest.XsfPrefix;
            string name = NamespaceUtil.toFullName(xsfPrefix, "query");
            XmlElement element2 = (XmlElement) DOMUtil.selectANode(documentElement, name, manifest.NsResolver);
            if (element2 != null)
            {
                Query query = new Query();
                object obj2 = XSNManifestDataAdapterParseWorker.parseDataAdapterInContainer(context, manifest, element2);
                // Each type test is independent. The returned object goes into whichever adapter
                // property matches its type. If it matches none of the four, including when it is
                // null, the Query is still stored with no adapter set.
                if (obj2 is DataADOAdapter)
                {
                    query.AdoAdapter = (DataADOAdapter) obj2;
                }
                if (obj2 is DataWSAdapter)
                {
                    query.WSAdapter = (DataWSAdapter) obj2;
                }
                if (obj2 is DataFileAdapter)
                {
                    query.FileAdapter = (DataFileAdapter) obj2;
                }
                if (obj2 is DataSPListAdapter)
                {
                    query.SPListAdapter = (DataSPListAdapter) obj2;
                }
                manifest.Query = query;
            }
        }

        /// <summary>
        /// Builds OnLoad from the ruleSetAction children of the onLoad element. Each rule set is
        /// looked up by name and then passed through RuleSetFilter. Without an onLoad element,
        /// manifest.OnLoad is left unchanged.
        /// </summary>
        public static void parseOnLoad(Manifest manifest)
        {
            XmlElement documentElement = manifest.Doc.DocumentElement;
            string xsfPrefix = manifest.XsfPrefix;
            string name = NamespaceUtil.toFullName(xsfPrefix, "onLoad");
            XmlElement element2 = (XmlElement) DOMUtil.selectANode(documentElement, name, manifest.NsResolver);
            if (element2 != null)
            {
                OnLoad load = new OnLoad {
                    RuleSetList = new ArrayList()
                };
                string str2 = NamespaceUtil.toFullName(xsfPrefix, "ruleSetAction");
                XmlNodeList list = DOMUtil.selectNodes(element2, str2, 0, manifest.NsResolver);
                foreach (XmlElement element3 in list)
                {
                    string str3 = element3.GetAttribute("ruleSet");
                    if (str3.Length <= 0)
                    {
                        // An action with no ruleSet name stops parsing with XMP09, even if earlier
                        // actions were already collected.
                        throw new ObtaLioException("No ruleSetAction - ruleSet Attribute.", "XMP09");
                    }
                    RuleSet filter = XSNManifestRuleSetParseWorker.parseRuleSetByName(manifest, str3);
                    // The filter is called with no further context, in the two null arguments. A
                    // null result drops that rule set, so OnLoad's list can end up shorter than
                    // the number of actions, or empty.
                    filter = RuleSetFilter.Filter(manifest, null, null, filter);
                    if (filter != null)
                    {
                        load.RuleSetList.Add(filter);
                    }
                }
                manifest.OnLoad = load;
            }
        }

        /// <summary>
        /// ImportParameters is always assigned, even when the manifest has no importParameters
        /// element. In that case Enabled and UseScriptHandler keep their defaults and ImportSource
        /// is not set.
        /// </summary>
        public static void parseImportParameters(Manifest manifest)
        {
            XmlElement documentElement = manifest.Doc.DocumentElement;
            string xsfPrefix = manifest.XsfPrefix;
            string name = NamespaceUtil.toFullName(xsfPrefix, "importParameters");
            XmlElement element2 = (XmlElement) DOMUtil.selectANode(documentElement, name, manifest.NsResolver);
            ImportParameters parameters = new ImportParameters();
            if (element2 != null)
            {
                string attribute = element2.GetAttribute("enabled");
                // Both flags compare against JetConstant.YES exactly, and are only ever switched
                // on.
                if ((attribute != null) && attribute.Equals(JetConstant.YES))
                {
                    parameters.Enabled = true;
                }
                string str2 = element2.GetAttribute("useScriptHandler");
                if ((str2 != null) && str2.Equals(JetConstant.YES))
                {
                    parameters.UseScriptHandler = true;
                }
                string str3 = NamespaceUtil.toFullName(xsfPrefix, "importSource");
                XmlElement element3 = (XmlElement) DOMUtil.selectANode(element2, str3, manifest.NsResolver);
                if (element3 != null)
                {
                    ImportSource source = new ImportSource {
                        Name = element3.GetAttribute("name"),
                        Schema = element3.GetAttribute("schema"),
                        Transform = element3.GetAttribute("transform"),
                        AuthoringOfTransform = element3.GetAttribute("authoringOfTransform")
                    };
                    // The import source's transform names a file inside the CAB. That file's bytes
                    // are parsed as XML, and its action table becomes the source's ActionList.
                    CABFile file = CABFileFinder.findCABFile(manifest, source.Transform);
                    XmlDocument doc = DOMUtil.buildDoc(file.ByteOutput);
                    source.ActionList = parseImportActions(doc);
                    parameters.ImportSource = source;
                }
            }
            manifest.ImportParameters = parameters;
        }

        /// <summary>
        /// Reads the import action table from an XSL stylesheet into a list of ImportAction
        /// objects. The resolver is built from the stylesheet itself, so the xsl and xdActionTable
        /// prefixes in the queries resolve through that document.
        /// </summary>
        public static ArrayList parseImportActions(XmlDocument xslDoc)
        {
            ArrayList list = new ArrayList();
            NamespaceResolver nsResolver = new NamespaceResolver(xslDoc);
            XmlElement element = DOMUtil.selectOneNode(xslDoc, "/xsl:stylesheet/xsl:template/xdActionTable:actionTable", nsResolver) as XmlElement;
            // A stylesheet without an action table under a template gives an empty list, not null.
            if (element == null)
            {
                return list;
            }
            // sourceRoot is read once and shared by every action's source.
            string attribute = element.GetAttribute("sourceRoot");
            // Only actions with enabled='1' are kept. Any other value, or a missing attribute,
            // excludes the action.
            XmlNodeList list2 = DOMUtil.selectNodes(element, "xdActionTable:actions/xdActionTable:action[@enabled='1']", 0, nsResolver);
            foreach (XmlElement element3 in list2)
            {
                ImportAction item = new ImportAction {
                    actionType = element3.GetAttribute("type")
                };
                XmlElement element5 = DOMUtil.selectOneNode(element3, "xdActionTable:source", nsResolver) as XmlElement;
                item.source = new ImportActionSource();
                item.source.root = attribute;
                item.source.relativeXPath = element5.GetAttribute("relativeXPath");
                item.source.parentRelativeXPath = element5.GetAttribute("parentRelativeXPath");
                item.source.qName = element5.GetAttribute("QName");
                // The full path joins the shared root and the action's relative path with "/". For
                // example, root "/my:root" and relative "a/b" give "/my:root/a/b".
                item.source.fullXPath = item.source.root + "/" + item.source.relativeXPath;
                // The insert block and each of its children are optional. A missing child leaves
                // its field unset, and a missing insert leaves item.insert null.
                XmlElement element6 = DOMUtil.selectANode(element3, "xdActionTable:insert", nsResolver) as XmlElement;
                if (element6 != null)
                {
                    item.insert = new ImportActionInsert();
                    XmlElement element10 = DOMUtil.selectANode(element6, "xdActionTable:order", nsResolver) as XmlElement;
                    if (element10 != null)
                    {
                        item.insert.order = element10.InnerText;
                    }
                    XmlElement element14 = DOMUtil.selectANode(element6, "xdActionTable:removeBlanks", nsResolver) as XmlElement;
                    if (element14 != null)
                    {
                        item.insert.removeBlanks = element14.InnerText;
                    }
                    XmlElement element11 = DOMUtil.selectANode(element6, "xdActionTable:match", nsResolver) as XmlElement;
                    if (element11 != null)
                    {
                        item.insert.match = element11.InnerText;
                        item.insert.matchType = element11.GetAttribute("type");
                    }
                    XmlElement element12 = DOMUtil.selectANode(element6, "xdActionTable:prefix", nsResolver) as XmlElement;
                    if (element12 != null)
                    {
                        item.insert.prefix = element12.InnerText;
                        item.insert.prefixType = element12.GetAttribute("type");
                    }
                }
                XmlElement element13 = DOMUtil.selectANode(element3, "xdActionTable:skip", nsResolver) as XmlElement;
                // skip and keepAttribute are decided only by whether the element is present. Their
                // content is not read.
                item.skip = element13 != null;
                XmlElement element15 = DOMUtil.selectANode(element3, "xdActionTable:concatenate", nsResolver) as XmlElement;
                if (element15 != null)
                {
                    item.concatenate = new ImportActionConcatenate();
                    // A concatenate element fills item.concatenate with isAttribute false. Its
                    // separator and prefix carry their kind in a type attribute and their value in
                    // the element text.
                    item.concatenate.isAttribute = false;
                    item.concatenate.xhtml = element15.GetAttribute("xhtml");
                    XmlElement element18 = DOMUtil.selectANode(element15, "xdActionTable:ignoreBlankFields", nsResolver) as XmlElement;
                    if (element18 != null)
                    {
                        item.concatenate.ignoreBlankFields = element18.InnerText;
                    }
                    XmlElement element19 = DOMUtil.selectANode(element15, "xdActionTable:separator", nsResolver) as XmlElement;
                    if (element19 != null)
                    {
                        item.concatenate.separatorType = element19.GetAttribute("type");
                        item.concatenate.separator = element19.InnerText;
                    }
                    XmlElement element20 = DOMUtil.selectANode(element15, "xdActionTable:prefix", nsResolver) as XmlElement;
                    if (element20 != null)
                    {
                        item.concatenate.prefixType = element20.GetAttribute("type");
                        item.concatenate.prefix = element20.InnerText;
                    }
                }
                XmlElement element21 = DOMUtil.selectANode(element3, "xdActionTable:keepAttribute", nsResolver) as XmlElement;
                item.keepAttribute = element21 != null;
                XmlElement element22 = DOMUtil.selectANode(element3, "xdActionTable:concatenateAttribute", nsResolver) as XmlElement;
                // concatenateAttribute writes the same concatenate field with isAttribute true.
                // When an action has both elements, this one replaces the object built from
                // concatenate above.
                if (element22 != null)
                {
                    item.concatenate = new ImportActionConcatenate();
                    item.concatenate.isAttribute = true;
                    item.concatenate.xhtml = element22.GetAttribute("xhtml");
                    XmlElement element25 = DOMUtil.selectANode(element22, "xdActionTable:ignoreBlankFields", nsResolver) as XmlElement;
                    if (element25 != null)
                    {
                        item.concatenate.ignoreBlankFields = element25.InnerText;
                    }
                    XmlElement element26 = DOMUtil.selectANode(element22, "xdActionTable:separator", nsResolver) as XmlElement;
                    if (element26 != null)
                    {
                        item.concatenate.separatorType = element26.GetAttribute("type");
                        item.concatenate.separator = element26.InnerText;
                    }
                    XmlElement element27 = DOMUtil.selectANode(element22, "xdActionTable:prefix", nsResolver) as XmlElement;
                    if (element27 != null)
                    {
                        item.concatenate.prefixType = element27.GetAttribute("type");
                        item.concatenate.prefix = element27.InnerText;
                    }
                }
                list.Add(item);
            }
            return list;
        }
    }
}
