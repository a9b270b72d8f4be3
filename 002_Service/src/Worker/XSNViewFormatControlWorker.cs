/*
 * Adds client event hooks, element ids and schema-derived attributes to the data-bound controls in
 * a view's XML document. formatControl selects every element that carries the view's prefixed
 * binding attribute and dispatches on its xctname. Sections and choice groups get only an id, and
 * picture and ink controls get event handlers plus an id. File attachments are rebuilt into
 * XSL-driven links and have their schema type looked up. Other named controls get input events and
 * an id, plus server-control flags, schema attributes and a default data format when server
 * controls are enabled. Schema lookups resolve the bound node's namespace through getNsUri and
 * record nillable and non-nillable base64Binary types in hashtables on view.Manifest, keyed by
 * bound node name.
 */
using System;
using System.Xml;
using System.Collections;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker    
{
    /// <summary>
    /// XSNViewFormatControlWorker
    /// </summary>
    class XSNViewFormatControlWorker
    {
        #region public methods

        /// <summary>
        /// formatControl
        /// </summary>
        /// <param name="view"></param>
        public static void formatControl(View view)
        {
            XmlElement viewNode = view.Doc.DocumentElement;

            string xdBinding = NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_binding);
            string xctname = NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_xctname);

            // 只处理带 [xd:binding] 的控件，跳过 [expressionbox]
            string strExpr = "//*[@" + xdBinding + "]";
            // Matches elements anywhere in the view that carry the prefixed binding attribute; the
            // prefix is resolved through view.NsResolver.
            XmlNodeList controlList = DOMUtil.selectNodes(viewNode, strExpr, 0, view.NsResolver);
            foreach (XmlElement control in controlList)
            {
                string xdControlName = control.GetAttribute(xctname);
                // An empty xctname means a bound element with no control name; that case goes to
                // the final else branch, which only assigns an id.
                if (xdControlName.Length > 0 )
                {
                    // Expression boxes are left untouched: they get no id, no events and no schema
                    // attributes.
                    if (!xdControlName.Equals(JetConstant.XCT_ExpressionBox))
                    {
                        if (xdControlName.Equals(JetConstant.XCT_Section) ||
                            xdControlName.Equals(JetConstant.XCT_RepeatingSection) ||
                            xdControlName.Equals(JetConstant.XCT_choicegroup))
                        {
                            // These container controls get only an id; no event handlers are
                            // added.
                            assignControlID(view, control, xdBinding);
                        }
                        else if (xdControlName.Equals(JetConstant.XCT_LinkedImage))
                        {
                            addLinkedImageEvent(control);
                            assignControlID(view, control, xdBinding);
                        }
                        else if (xdControlName.Equals(JetConstant.XCT_InlineImage))
                        {
                            addInlineImageEvent(control);
                            assignControlID(view, control, xdBinding);
                        }
                        else if (xdControlName.Equals(JetConstant.XCT_FileAttachment))
                        {
                            // File attachments are not given an id here. formatFileAttachment puts
                            // the binding-derived id on the links it generates, and
                            // checkNonNilllableBASE64 writes the schema type onto the control
                            // itself.
                            formatFileAttachment(view, control, xdBinding);
                            checkNonNilllableBASE64(view, control, xdBinding);
                        }
                        // xctInkPicture   -> inkpicture
                        else if (xdControlName.ToLower().Equals(JetConstant.XCT_inkpicture))
                        {
                            // Only this branch lowercases the control name before comparing it
                            // with JetConstant.XCT_inkpicture.
                            addInkPictureEvent(control);
                            assignControlID(view, control, xdBinding);
                        }
                        else
                        {
                            // All remaining control names fall here and get the general input
                            // handlers.
                            addInputEvent(control);
                            assignControlID(view, control, xdBinding);
                            
                            // 设置数据类型             
                            if (ConfigUtil.EnabledServerControl())
                            {
                                // Order matters: setSchemaTypeAttr writes the schema-type
                                // attribute that checkDatafmt and setDoubleKeyUpEvent read, so
                                // both must run after it.
                                setServerControlAttr(view, control, xdBinding);
                                setSchemaTypeAttr(view, control, xdBinding);
                                checkDatafmt(view, control);

                                if (ConfigUtil.EnableReplaceGroupingSymbol())
                                {
                                    setDoubleKeyUpEvent(control);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // xsf:extensionControl="" 需要控件ID，用于 control语法
                    assignControlID(view, control, xdBinding);
                }
            }
        }

        /// <summary>
        /// Adds a key-up handler only when the schema-type attribute, written earlier by
        /// setSchemaTypeAttr, equals the double type.
        /// </summary>
        private static void setDoubleKeyUpEvent(XmlElement control)
        {
            string schemaType = control.GetAttribute(JetConstant.HTML_SCHEMA_TYPE);
            if (schemaType != null && schemaType.Equals(SchemaType._double))
            {
                DOMUtil.setEventAttribute(control, "onkeyup", "ObtaLio_OnKeyUp(event,this,'control');");
            }
        }

        /// <summary>
        /// Supplies a default xd datafmt only when the control has none and does have a schema
        /// type. Each listed type maps to a fixed format, and an unlisted type leaves the control
        /// unchanged. The check reads the attribute by the view's prefixed name, while the write
        /// uses the xd namespace URI with local name datafmt.
        /// </summary>
        private static void checkDatafmt(View view, XmlElement control)
        {
            string datafmt = control.GetAttribute(NamespaceUtil.toFullName(view.XdPrefix, "datafmt"));
            string schemaType = control.GetAttribute(JetConstant.HTML_SCHEMA_TYPE);

            if (datafmt.Length <= 0 && schemaType.Length > 0)
            {
                if (schemaType.Equals(SchemaType._integer))
                {
                    // Integers get numDigits:0 and doubles numDigits:auto; both turn grouping off
                    // and use negativeOrder:1.
                    control.SetAttribute("datafmt", JetConstant.URI_XD,
                                         "\"number\",\"numDigits:0;grouping:0;negativeOrder:1;\"");
                }
                else if (schemaType.Equals(SchemaType._double))
                {
                    control.SetAttribute("datafmt", JetConstant.URI_XD,
                                         "\"number\",\"numDigits:auto;grouping:0;negativeOrder:1;\"");
                }
                else if (schemaType.Equals(SchemaType._boolean))
                {
                    control.SetAttribute("datafmt", JetConstant.URI_XD, "\"boolean\",\"\"");
                }
                else if (schemaType.Equals(SchemaType._string))
                {
                    control.SetAttribute("datafmt", JetConstant.URI_XD, "\"string\",\"\"");
                }
                else if (schemaType.Equals(SchemaType._anyURI))
                {
                    control.SetAttribute("datafmt", JetConstant.URI_XD, "\"anyURI\",\"\"");
                }
                else if (schemaType.Equals(SchemaType._any))
                {
                    control.SetAttribute("datafmt", JetConstant.URI_XD, "\"any\",\"\"");
                }
                else if (schemaType.Equals(SchemaType._date))
                {
                    control.SetAttribute("datafmt", JetConstant.URI_XD, "\"date\",\"\"");
                }
                else if (schemaType.Equals(SchemaType._time))
                {
                    control.SetAttribute("datafmt", JetConstant.URI_XD, "\"time\",\"\"");
                }
                else if (schemaType.Equals(SchemaType._dateTime))
                {
                    control.SetAttribute("datafmt", JetConstant.URI_XD, "\"dateTime\",\"\"");
                }
                else if (schemaType.Equals(SchemaType._unknown))
                {
                    control.SetAttribute("datafmt", JetConstant.URI_XD, "\"unknown\",\"\"");
                }
            }

        }

        /// <summary>
        /// Sets the server-control attribute to YES or NO depending on whether the bound node name
        /// is listed as a server node for the view. When the binding yields no node name, the
        /// attribute is not written.
        /// </summary>
        private static void setServerControlAttr(View view, XmlElement control, string xdBinding)
        {
            string binding = control.GetAttribute(xdBinding);
            string bindingNodeName = ExpressionUtil.parseTargetNodeName(binding);

            if (bindingNodeName.Length > 0)
            {
                bool isServerNode = XSNManifestServerNodeWorker.isServerNode(view, bindingNodeName);
                if (isServerNode)
                {
                    control.SetAttribute(JetConstant.HTML_SERVER_CONTROL, JetConstant.YES);
                }
                else
                {
                    control.SetAttribute(JetConstant.HTML_SERVER_CONTROL, JetConstant.NO);
                }
            }
        }

        // 计算绑定节点的 Namespace URI
        // 无前缀的属性节点，前缀由控件所在的 for-each 或 template 确定
        // queryFields 字段，替换成 xdq
        private static string getNsUri(View view, XmlElement control, string binding, string bindingNodeName)
        {
            // Starts from the namespace the view document gives the bound node name; the steps
            // below may override it.
            string nodeNsUri = DOMUtil.getNodeNamespaceUri(view.Doc, bindingNodeName);

            // Only an unprefixed attribute binding such as "@id" consults the nearest for-each
            // ancestor, or failing that the nearest template ancestor, and takes the namespace of
            // the prefix on that ancestor's target. Example: "@id" inside a for-each selecting
            // "my:row" yields the URI declared for "my" on the document element.
            if (binding.StartsWith("@") && binding.IndexOf(":") < 0)
            {
                XmlElement forEachElement = DOMUtil.findAncestorElementByLocalName(control, "for-each");
                if (forEachElement != null)
                {
                    string selectPath = forEachElement.GetAttribute("select");
                    string realSelectPath = ExpressionUtil.parseTargetNodeName(selectPath);
                    if (realSelectPath != null)
                    {
                        string selectNodePrefix = NamespaceUtil.getPrefix(realSelectPath);
                                                
                        // XmlNode.GetNamespaceOfPrefix returns an empty string rather than null
                        // for an undeclared prefix.
                        nodeNsUri = view.Doc.DocumentElement.GetNamespaceOfPrefix(selectNodePrefix);
                    }
                }
                else
                {
                    XmlElement templateElement = DOMUtil.findAncestorElementByLocalName(control, "template");
                    if (templateElement != null)
                    {
                        string match = templateElement.GetAttribute("match");
                        string realMatch = ExpressionUtil.parseTargetNodeName(match);
                        if (realMatch != null)
                        {
                            string selectNodePrefix = NamespaceUtil.getPrefix(realMatch);
                            nodeNsUri = view.Doc.DocumentElement.GetNamespaceOfPrefix(selectNodePrefix);
                        }
                    }
                }
            }
            

            // An unprefixed attribute bound under dfs:queryFields is forced into the
            // JetConstant.URI_Q namespace, overriding any value derived from an ancestor.
            if (bindingNodeName.StartsWith("@") && bindingNodeName.IndexOf(":") < 0
                && binding.StartsWith("dfs:queryFields"))
            {
                nodeNsUri = JetConstant.URI_Q ;
            }
            return nodeNsUri;
        }

        // 记录 nillable 不为 true 的 base64Binary 节点
        private static void checkNonNilllableBASE64(View view, XmlElement control, string xdBinding)
        {
            // Runs the same namespace and schema lookup as setSchemaTypeAttr but only writes type
            // and nillable, and it records a node only when it is base64Binary with nillable
            // false.
            string binding = control.GetAttribute(xdBinding);
            string bindingNodeName = ExpressionUtil.parseTargetNodeName(binding);

            if (bindingNodeName.Length > 0)
            {
                string selectNodeUri = getNsUri(view, control, binding, bindingNodeName);
                // A null namespace means the binding could not be resolved; the control is tagged
                // with the literal type "unknown" and nothing is recorded.
                if (selectNodeUri == null)
                {
                    // 非法的绑定， 将数据类型设置为 unknow
                    control.SetAttribute(JetConstant.HTML_SCHEMA_TYPE, "unknown");
                    return;
                }

                SchemaType schemaType = SchemaTypeWorker.findSchemaType(view.Manifest, bindingNodeName, selectNodeUri);
                if (schemaType != null)
                {
                    control.SetAttribute(JetConstant.HTML_SCHEMA_TYPE, schemaType.Type);
                    control.SetAttribute(JetConstant.HTML_SCHEMA_NILLABLE, schemaType.Nillable);

                    if (schemaType.Type.Equals(SchemaType._base64Binary)
                        && schemaType.Nillable.Equals(SchemaType.false_value))
                    {
                        // The table is created on first use. ContainsKey keeps the first schema
                        // type stored for a node name, so later controls bound to the same name do
                        // not make Hashtable.Add throw.
                        if (view.Manifest.NonNillableBASE64SchemaTypeTable == null)
                        {
                            view.Manifest.NonNillableBASE64SchemaTypeTable = new Hashtable();
                        }

                        if (!view.Manifest.NonNillableBASE64SchemaTypeTable.ContainsKey(bindingNodeName))
                        {
                            view.Manifest.NonNillableBASE64SchemaTypeTable.Add(bindingNodeName,
                                                                               schemaType);
                        }
                    }
                }
                
            }
        }
        
        /// <summary>
        /// Writes the bound node's schema type, nillable flag and any length or inclusive-range
        /// facets onto the control, optionally adds a PSVI expression, and records nillable node
        /// types on the manifest.
        /// </summary>
        private static void setSchemaTypeAttr(View view, XmlElement control, string xdBinding)
        {
            string binding = control.GetAttribute(xdBinding);

            // 用 xdExtension:GetPSVI 计算控件的 PSVI
            if (ConfigUtil.EnableControlPSVI())
            {
                // The braces make this an XSLT attribute value template, so the GetPSVI extension
                // call is evaluated for each rendered control. Example: binding "my:a" becomes
                // "{prefix:GetPSVI(my:a)}", where prefix is view.XdExtensionPrefix.
                control.SetAttribute("psvi_id", "{" + NamespaceUtil.toFullName(view.XdExtensionPrefix, "GetPSVI(") + binding + ")}");
            }

            // binding节点名 作为 Schema Type查询依据
            string bindingNodeName = ExpressionUtil.parseTargetNodeName(binding);

            if (bindingNodeName.Length > 0)
            {
                string selectNodeUri = getNsUri(view, control, binding, bindingNodeName);
                if (selectNodeUri == null)
                {
                    // 非法的绑定， 将数据类型设置为 unknow
                    control.SetAttribute(JetConstant.HTML_SCHEMA_TYPE, "unknown");
                    return;
                }

                SchemaType schemaType = SchemaTypeWorker.findSchemaType(view.Manifest, bindingNodeName, selectNodeUri);
                control.SetAttribute(JetConstant.HTML_SCHEMA_TYPE, schemaType.Type);
                control.SetAttribute(JetConstant.HTML_SCHEMA_NILLABLE, schemaType.Nillable);


                // Each facet is copied only when the schema type carries it; absent facets leave
                // no attribute.
                if (schemaType.MinLength != null)
                {
                    control.SetAttribute(JetConstant.HTML_SCHEMA_MINLENGTH, schemaType.MinLength);
                }
                if (schemaType.MaxLength != null)
                {
                    control.SetAttribute(JetConstant.HTML_SCHEMA_MAXLENGTH, schemaType.MaxLength);
                }
                if (schemaType.MinInclusive != null)
                {
                    control.SetAttribute(JetConstant.HTML_SCHEMA_MININCLUSIVE, schemaType.MinInclusive);
                }
                if (schemaType.MaxInclusive != null)
                {
                    control.SetAttribute(JetConstant.HTML_SCHEMA_MAXINCLUSIVE, schemaType.MaxInclusive);
                }

                // For PSVI
                if (schemaType.Nillable.Equals(SchemaType.true_value))
                {
                    // Uses the same first-wins, lazily created recording as the base64 table, here
                    // for every nillable node.
                    if (view.Manifest.NillableSchemaTypeTable == null)
                    {
                        view.Manifest.NillableSchemaTypeTable = new Hashtable();
                    }

                    if (!view.Manifest.NillableSchemaTypeTable.ContainsKey(bindingNodeName))
                    {
                        view.Manifest.NillableSchemaTypeTable.Add(bindingNodeName, schemaType);
                    }
                }
            }
        }

        /// <summary>
        /// Check boxes and radio inputs get a click handler but no change handler; every other
        /// control gets both. All controls share the key, focus, mouse-over and blur handlers.
        /// </summary>
        private static void addInputEvent(XmlElement control)
        {
            DOMUtil.setEventAttribute(control, "onkeydown", "ObtaLio_OnKeyDown(event,this);");
            DOMUtil.setEventAttribute(control, "onkeypress", "ObtaLio_OnKeyPress(event,this);");
            DOMUtil.setEventAttribute(control, "onfocus", "ObtaLio_OnFocus(event,this,'control');");
            DOMUtil.setEventAttribute(control, "onmouseover", "ObtaLio_OnMouseOver(event,this,'control');");
            DOMUtil.setEventAttribute(control, "onblur", "ObtaLio_OnBlur(event,this,'control');");
            if (isButtonTypeInput(control))
            {
                DOMUtil.setEventAttribute(control, "onclick", "ObtaLio_OnClick(event,this,'control');");
            }
            else
            {
                DOMUtil.setEventAttribute(control, "onchange", "ObtaLio_OnControlChange(event,this);");
                DOMUtil.setEventAttribute(control, "onclick", "ObtaLio_OnClick(event,this,'control');");
            }
        }

        /// <summary>
        /// The three picture-style helpers add the same change, focus and mouse-over handlers and
        /// differ only in their click handler.
        /// </summary>
        private static void addLinkedImageEvent(XmlElement control)
        {
            DOMUtil.setEventAttribute(control, "onchange", "ObtaLio_OnControlChange(event,this);");
            DOMUtil.setEventAttribute(control, "onfocus", "ObtaLio_OnFocus(event,this,'control');");
            DOMUtil.setEventAttribute(control, "onmouseover", "ObtaLio_OnMouseOver(event,this,'control');");
            DOMUtil.setEventAttribute(control, "onclick", "ObtaLio_OnLinkedPictureClick(event,this,'control');");
        }

        private static void addInlineImageEvent(XmlElement control)
        {
            DOMUtil.setEventAttribute(control, "onchange", "ObtaLio_OnControlChange(event,this);");
            DOMUtil.setEventAttribute(control, "onfocus", "ObtaLio_OnFocus(event,this,'control');");
            DOMUtil.setEventAttribute(control, "onmouseover", "ObtaLio_OnMouseOver(event,this,'control');");
            DOMUtil.setEventAttribute(control, "onclick", "ObtaLio_OnInlinePictureClick(event,this,'control');");
        }

        private static void addInkPictureEvent(XmlElement control)
        {
            DOMUtil.setEventAttribute(control, "onchange", "ObtaLio_OnControlChange(event,this);");
            DOMUtil.setEventAttribute(control, "onfocus", "ObtaLio_OnFocus(event,this,'control');");
            DOMUtil.setEventAttribute(control, "onmouseover", "ObtaLio_OnMouseOver(event,this,'control');");
            DOMUtil.setEventAttribute(control, "onclick", "ObtaLio_OnInkPictureClick(event,this,'control');");
        }

        /// <summary>
        /// The id comes from DOMUtil.getControlBindingExpr for the binding; with an empty binding,
        /// the control's id is left as it was.
        /// </summary>
        private static void assignControlID(View view, XmlElement control, string xdBinding)
        {
            string binding = control.GetAttribute(xdBinding);

            if (binding.Length > 0)
            {
                string controlID = DOMUtil.getControlBindingExpr(view, binding);
                control.SetAttribute(JetConstant.HTML_id, controlID);
            }

        }

        /// <summary>
        /// True only for input elements (tag name compared in lowercase) whose type is exactly
        /// "checkbox" or "radio"; the type comparison is case-sensitive.
        /// </summary>
        private static bool isButtonTypeInput(XmlElement control)
        {
            string nodeName = control.Name.ToLower();
            if (nodeName.Equals("input"))
            {
                string inputType = control.GetAttribute("type");
                if (inputType != null)
                {
                    if (inputType.Equals("checkbox") || inputType.Equals("radio"))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same shape as isButtonTypeInput, but true only for an input whose type is exactly
        /// "text".
        /// </summary>
        private static bool isTextTypeInput(XmlElement control)
        {
            string nodeName = control.Name.ToLower();
            if (nodeName.Equals("input"))
            {
                string inputType = control.GetAttribute("type");
                if (inputType != null)
                {
                    if (inputType.Equals("text"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces the control's first xsl:if child with two xsl:if branches built from the
        /// binding. When xdImage:existFile returns '0', a link showing the configured select-file
        /// message is rendered. When it returns '1', a link is rendered whose href, file name and
        /// size come from xdImage functions. Both links carry xd:xctname, xd:binding and the
        /// binding-derived id so the ObtaLio_AttachFile handler can reach the bound node.
        /// </summary>
        private static void formatFileAttachment(View view, XmlElement control, string xdBinding)
        {
            XmlDocument viewDoc = view.Doc;

            string binding = control.GetAttribute(xdBinding);
            string id = DOMUtil.getControlBindingExpr(view, binding);

            // Only the first matching xsl:if child is removed; any other content stays, and the
            // new branches are appended after it.
            XmlElement ifElement1 = (XmlElement)DOMUtil.selectOneNode(control, NamespaceUtil.toFullName(view.XslPrefix, "if"), view.NsResolver);
            if (ifElement1 != null)
            {
                control.RemoveChild(ifElement1);
            }

            XmlElement aElement1 = viewDoc.CreateElement("a");
            aElement1.SetAttribute("class", "xdFileAttachmentLink");
            aElement1.SetAttribute("href", "javascript:void(0)");
            aElement1.SetAttribute("onclick", "javascript:ObtaLio_AttachFile(this);return false;");
            aElement1.InnerText = ConfigUtil.SelectFileMessage();
            aElement1.SetAttribute(JetConstant.XD_xctname, JetConstant.URI_XD, JetConstant.XCT_FileAttachment);
            aElement1.SetAttribute(JetConstant.XD_binding, JetConstant.URI_XD, binding);
            aElement1.SetAttribute("id", id);
            

            XmlElement ifElement2 = viewDoc.CreateElement(view.XslPrefix, "if", JetConstant.URI_XSL); 
            ifElement2.SetAttribute("test", "xdImage:existFile(" + binding + ")='0'");
            ifElement2.AppendChild(aElement1);

            
            // The second link reuses the same id. Because the two existFile tests compare one
            // value with '0' and with '1', at most one of the links appears in the output.
            XmlElement aElement2 = viewDoc.CreateElement("a");
            aElement2.SetAttribute("class", "xdFileAttachmentLink");
            aElement2.SetAttribute(JetConstant.XD_xctname, JetConstant.URI_XD, JetConstant.XCT_FileAttachment);
            aElement2.SetAttribute(JetConstant.XD_binding, JetConstant.URI_XD, binding);
            aElement2.SetAttribute("id", id);
            aElement2.SetAttribute("onclick", "javascript:ObtaLio_AttachFile(this);return false;");

            // xsl:attribute sets the link's href at transform time from xdImage:getImageUrl.
            XmlElement attributeElement = viewDoc.CreateElement(view.XslPrefix, "attribute", JetConstant.URI_XSL);
            attributeElement.SetAttribute("name", "href");
            XmlElement valueOfElement1 = viewDoc.CreateElement(view.XslPrefix, "value-of", JetConstant.URI_XSL);
            valueOfElement1.SetAttribute("select", "xdImage:getImageUrl(" + binding + ")");
            attributeElement.AppendChild(valueOfElement1);
            
            aElement2.AppendChild(attributeElement);

            XmlElement valueOfElement2 = viewDoc.CreateElement(view.XslPrefix, "value-of", JetConstant.URI_XSL);
            valueOfElement2.SetAttribute("select", "xdImage:getFileName(" + binding + ")");

            XmlElement valueOfElement3 = viewDoc.CreateElement(view.XslPrefix, "value-of", JetConstant.URI_XSL);
            valueOfElement3.SetAttribute("select", "xdImage:getFileSize(" + binding + ")");

            aElement2.AppendChild(valueOfElement2);
            aElement2.AppendChild(valueOfElement3);

            XmlElement ifElement3 = viewDoc.CreateElement(view.XslPrefix, "if", JetConstant.URI_XSL);
            ifElement3.SetAttribute("test", "xdImage:existFile(" + binding + ")='1'");
            ifElement3.AppendChild(aElement2);


            control.AppendChild(ifElement2);
            control.AppendChild(ifElement3);
            

            // style="WIDTH: 30px; HEIGHT: 30px" 影响表格宽度
            string styleAttr = control.GetAttribute("style");
            if (styleAttr != null && styleAttr.Length > 0)
            {
                // The style is lowercased first, so the searches below ignore case, but the stored
                // style ends up lowercase.
                styleAttr = styleAttr.ToLower();

                // Removes the first width declaration up to and including its semicolon, then
                // deletes "height: 30px". Example: "WIDTH: 30px; HEIGHT: 30px" becomes "width:
                // 30px; height: 30px", then " height: 30px", then " ". A width with no following
                // semicolon is kept.
                int styleWidthIndex = styleAttr.IndexOf("width:");
                if (styleWidthIndex >= 0)
                {
                    int widthEndIndex = styleAttr.IndexOf(";", styleWidthIndex);
                    if (widthEndIndex > 0 && widthEndIndex < styleAttr.Length)
                    {
                        styleAttr = styleAttr.Substring(0, styleWidthIndex) + styleAttr.Substring(widthEndIndex+1, styleAttr.Length - widthEndIndex - 1);
                    }
                }
                styleAttr = styleAttr.Replace("height: 30px", "");
                control.SetAttribute("style", styleAttr);
            }
            // An attribute value template, so GetAllowedFileTypes is evaluated for the bound node
            // of each rendered control.
            control.SetAttribute("allowedFileTypes", "{" + NamespaceUtil.toFullName(view.XdExtensionPrefix, "GetAllowedFileTypes(")+ binding + ")}");
        }
        #endregion
    }
}
