/*
 * Rewrites the CSS inside a view's style elements. formatStyle first calls linkCSS: when a CSS
 * file is configured, all style elements are replaced by one holding the file's text, and the
 * remaining passes are skipped. Otherwise the passes run in order: the H5 colour is copied into
 * table cell borders, then the control, language and theme style elements are edited, then a
 * margin-left rule is appended. The control, language and theme passes turn BODY selectors into
 * .xdoc. The language and theme passes, like linkCSS, move tag rules such as "TD {" out of the CSS
 * and into inline style attributes when unoverridable styles are configured.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Web;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker {
    internal class XSNViewFormatStyleWorker{

        /// <summary>
        /// Replacement selector for BODY rules. It is also the marker
        /// addTextStylesInheritedXDocStyle searches for, so that method finds a rule only after
        /// formatBodyStyleRule has run.
        /// </summary>
        private static String XDocRulePrefix = ".xdoc {";

        public static void formatStyle(HttpContext httpContext,View view) {
            XmlElement root = view.Doc.DocumentElement;
            // When this returns true the other passes are skipped. In that case processMarginLeft
            // has already run inside linkCSS, provided a style element was replaced.
            if (linkCSS(httpContext, view, root)) {
                return;
            }
            formatH5(view,root);
            formatControlStyle(view, root);
            formatLanguageStyle(view, root);
            formatThemeStyle(view, root);
            processMarginLeft(view, root);
        }

        /// <summary>
        /// Takes the seven characters after "COLOR: " in the first H5 rule of the theme style, so
        /// "H5 { COLOR: #1f5f99; }" yields "#1f5f99". That colour is then added to each of the four
        /// plain 1pt solid borders in the table editor style.
        /// </summary>
        public static void formatH5(View view,XmlElement root) {
            String borderColor = null;
            String xpath = "//style[@themeStyle]";
            XmlElement styleEle = (XmlElement)DOMUtil.selectANode(root,xpath, view.NsResolver);
            if(styleEle != null){
                XmlNodeList styleNodeList = styleEle.ChildNodes;
                foreach(XmlNode styleNode in styleNodeList){
                    if(styleNode is XmlText){
                       XmlText textNode = (XmlText)styleNode;
                       String styleRule = textNode.Value;
                       int index = styleRule.IndexOf("H5 {");
                       if(index >= 0){
                            int colorIdx = styleRule.IndexOf("COLOR: ", index);
                            int closeIndex = styleRule.IndexOf("}", index);
                            // The colour must lie inside the H5 rule, before its first closing
                            // brace. With no brace, closeIndex is -1 and the rule is skipped.
                            if (colorIdx >= 0 && colorIdx < closeIndex) {
                                colorIdx += "COLOR: ".Length;
                                // Requires more than seven characters from the colour's start to
                                // the end of the text, so a value at the very end is not read.
                                if (colorIdx > 0 && colorIdx < styleRule.Length - 7) {
                                    borderColor = styleRule.Substring(colorIdx, 7);
                                    // Stops at the first text node that yields a colour.
                                    break;
                                }
                            }
                       }
                    }
                }
            }

            if(borderColor != null){
                 //replace parttern BORDER-RIGHT: 1pt solid;BORDER-TOP: 1pt solid;BORDER-LEFT: 1pt solid;BORDER-BOTTOM: 1pt solid;
                String xpath2 = "//style[@tableEditor]";
                XmlElement tableEditStyleEle = (XmlElement)DOMUtil.selectANode(root,xpath2, view.NsResolver);
                if(tableEditStyleEle != null){
                    XmlNodeList tableEditNodeList = tableEditStyleEle.ChildNodes;
                    foreach(XmlNode tableEditNode in tableEditNodeList){
                        if(tableEditNode is XmlText){
                           XmlText textNode2 = (XmlText)tableEditNode;
                           String styleRule2 = textNode2.Value;
                           int index2 = styleRule2.IndexOf("TABLE.msoUcTable TD {");
                           if(index2 >= 0){
                                // The TABLE.msoUcTable TD check only gates the edit. Replace acts
                                // on the whole text node, and it changes nothing unless the border
                                // sequence matches character for character, spacing included.
                                styleRule2 = styleRule2.Replace("BORDER-RIGHT: 1pt solid; BORDER-TOP: 1pt solid; BORDER-LEFT: 1pt solid; BORDER-BOTTOM: 1pt solid"
                                    , "BORDER-RIGHT: 1pt solid " + borderColor + "; BORDER-TOP: 1pt solid " + borderColor + "; BORDER-LEFT: 1pt solid " + borderColor + "; BORDER-BOTTOM: 1pt solid " + borderColor) ;
                                textNode2.Value = styleRule2;
                           }
                       }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false, changing nothing, when no CSS path is configured. Otherwise it reads the
        /// whole file as UTF-8 text and removes every style element in the view. It then appends
        /// one new style element holding that text to the parent of the last removed element. A
        /// missing file makes File.OpenRead throw.
        /// </summary>
        private static Boolean linkCSS(HttpContext httpContext,View view,XmlElement root) {
            String cssWebPath = ConfigUtil.LinkCSS();
            if (cssWebPath != null) {
                // Replace swaps every tilde in the path for the application path, so
                // "~/css/form.css" becomes the app path followed by "/css/form.css". MapPath then
                // turns the result into a file path.
                if (cssWebPath.StartsWith("~")) {
                    cssWebPath = cssWebPath.Replace("~", PathUtil.getAppPath(httpContext));
                }
                String cssFilePath =  httpContext.Request.MapPath(cssWebPath);
                FileStream fs = File.OpenRead(cssFilePath);
                Byte[] r = new Byte[fs.Length];
                fs.Read(r, 0, r.Length);
                fs.Close();
                
                String cssText = System.Text.Encoding.UTF8.GetString(r);

                XmlElement parent = null;
                XmlNodeList oldStyleNodes = DOMUtil.selectNodes(root, "//style", 0, view.NsResolver);
                foreach (XmlElement oldStyle in oldStyleNodes) {
                    parent = oldStyle.ParentNode as XmlElement;
                    oldStyle.ParentNode.RemoveChild(oldStyle);
                }
                // When the view has no style element, parent stays null and nothing is inserted.
                // True is still returned, so formatStyle runs none of its other passes.
                if (parent != null) {
                    XmlElement linkStyle = view.Doc.CreateElement("style");
                    linkStyle.SetAttribute("linkCSS", "true");
                    // Tag rules are moved into inline style attributes before the text is stored,
                    // so they no longer appear in the new style element.
                    if (ConfigUtil.UnoverridableStyles()) {
                        cssText = convertTagRule2AttributeStyle(root, cssText, "SELECT {", "select");
                        cssText = convertTagRule2AttributeStyle(root, cssText, "TABLE {", "table");
                        cssText = convertTagRule2AttributeStyle(root, cssText, "TD {", "td");
                        cssText = convertTagRule2AttributeStyle(root, cssText, "TH {", "th");
                        cssText = convertTagRule2AttributeStyle(root, cssText, "P {", "p");
                        cssText = convertTagRule2AttributeStyle(root, cssText, "H1 {", "h1");
                        cssText = convertTagRule2AttributeStyle(root, cssText, "H2 {", "h2");
                        cssText = convertTagRule2AttributeStyle(root, cssText, "H3 {", "h3");
                        cssText = convertTagRule2AttributeStyle(root, cssText, "H4 {", "h4");
                        cssText = convertTagRule2AttributeStyle(root, cssText, "H5 {", "h5");
                        cssText = convertTagRule2AttributeStyle(root, cssText, "H6 {", "h6");
                    }
                    linkStyle.InnerText = cssText;
                    parent.AppendChild(linkStyle);

                    // The old style elements are gone, so the new one is the only style element
                    // and receives the margin rule.
                    processMarginLeft(view, root);

                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// For a configured value of "20px", appends the text node ".xdoc { margin-left:20px; }" to
        /// the last style element in document order. Nothing happens when no value is configured or
        /// the view has no style element. Coming last, the rule follows earlier .xdoc rules of
        /// equal specificity and overrides them in the cascade.
        /// </summary>
        private static void processMarginLeft(View view, XmlElement root) {
            String marginLeft = ConfigUtil.FormViewMarginLeft();
            if (marginLeft != null) {
                String xpath = "//style";
                XmlNodeList xdocStyleNodeList = DOMUtil.selectNodes(root, xpath, 0, view.NsResolver);
                if (xdocStyleNodeList.Count > 0) {
                    XmlElement xdocStyleNode = (XmlElement)xdocStyleNodeList[xdocStyleNodeList.Count - 1];
                    XmlText xdocTextNode = view.Doc.CreateTextNode(".xdoc { margin-left:" + marginLeft + "; }");
                    xdocStyleNode.AppendChild(xdocTextNode);
                }
            }
        }

        /// <summary>
        /// Edits every text child of the first style element that carries a themeStyle attribute.
        /// BODY selectors become .xdoc. If unoverridable styles are configured, the TABLE, TD, TH,
        /// P and H1 to H6 rules then move into inline styles. Unlike in linkCSS, SELECT rules stay
        /// in the stylesheet.
        /// </summary>
        private static void formatThemeStyle(View view, XmlElement root) {
            String xpath = "//style[@themeStyle]";
            XmlElement styleEle = (XmlElement)DOMUtil.selectANode(root, xpath, view.NsResolver);
            if (styleEle != null) {
                XmlNodeList styleNodeList = styleEle.ChildNodes;
                foreach (XmlNode styleNode in styleNodeList) {
                    if (styleNode is XmlText) {
                        XmlText textNode = (XmlText)styleNode;
                        String styleRule = textNode.Value;
                        styleRule = formatBodyStyleRule(styleRule);
                        if (ConfigUtil.UnoverridableStyles()) {

                            styleRule = convertTagRule2AttributeStyle(root, styleRule, "TABLE {", "table");
                            styleRule = convertTagRule2AttributeStyle(root, styleRule, "TD {", "td");
                            styleRule = convertTagRule2AttributeStyle(root, styleRule, "TH {", "th");
                            styleRule = convertTagRule2AttributeStyle(root, styleRule, "P {", "p");
                            styleRule = convertTagRule2AttributeStyle(root, styleRule, "H1 {", "h1");
                            styleRule = convertTagRule2AttributeStyle(root, styleRule, "H2 {", "h2");
                            styleRule = convertTagRule2AttributeStyle(root, styleRule, "H3 {", "h3");
                            styleRule = convertTagRule2AttributeStyle(root, styleRule, "H4 {", "h4");
                            styleRule = convertTagRule2AttributeStyle(root, styleRule, "H5 {", "h5");
                            styleRule = convertTagRule2AttributeStyle(root, styleRule, "H6 {", "h6");
                        }
                        textNode.Value = styleRule;
                    }
                }
            }
        }

        /// <summary>
        /// Order matters here. BODY must become .xdoc before addTextStylesInheritedXDocStyle can
        /// copy that rule to text boxes, rich text boxes and date text. The TABLE body is copied
        /// into a new TD rule before both rules are moved inline.
        /// </summary>
        private static void formatLanguageStyle(View view, XmlElement root) {
            String xpath = "//style[@languageStyle='languageStyle']";
            XmlElement styleEle = (XmlElement)DOMUtil.selectANode(root, xpath, view.NsResolver);
            if (styleEle != null) {
                XmlNodeList styleNodeList = styleEle.ChildNodes;
                foreach (XmlNode styleNode in styleNodeList) {
                    if (styleNode is XmlText) {
                        XmlText textNode = (XmlText)styleNode;
                        String styleRule = textNode.Value;
                        int index = -1;
                        styleRule = formatBodyStyleRule(styleRule);
                        styleRule = addTextStylesInheritedXDocStyle(styleRule);
                        index = styleRule.IndexOf(".optionalPlaceholder");
                        // In the first .optionalPlaceholder rule, cursor declarations are inserted
                        // before the closing brace. The first "PADDING-LEFT: 20px;" found from
                        // that rule onward then becomes 3px. The insert lies after index, so index
                        // still points at the rule.
                        if(index >= 0){
                            int cIdx;
                            cIdx = styleRule.IndexOf("}", index);
                            if(cIdx > 0){
                                styleRule = styleRule.Insert(cIdx, ";cursor:pointer;cursor:hand;");
                            }
                            cIdx = styleRule.IndexOf("PADDING-LEFT: 20px;", index);
                            if (cIdx > 0) {
                                styleRule = StringUtil.replace(styleRule, cIdx, "PADDING-LEFT: 20px;".Length, "PADDING-LEFT: 3px;");
                            }
                        }
                        if (ConfigUtil.UnoverridableStyles()) {
                            styleRule = addTdStyleInheritedTableStyle(styleRule);
                            styleRule = convertTagRule2AttributeStyle(root, styleRule, "TABLE {", "table");
                            styleRule = convertTagRule2AttributeStyle(root, styleRule, "TD {", "td");
                            styleRule = convertTagRule2AttributeStyle(root, styleRule, "SELECT {", "select");
                        }
                        textNode.Value = styleRule;
                    }
                }
            }
        }

        /// <summary>
        /// Removes each rule whose selector is exactly start from the CSS text and prepends its
        /// declarations to the style attribute of every element named tagName, then returns the
        /// shortened text. Line breaks are stripped from the declarations and a closing semicolon
        /// is added, so "TD { COLOR: red }" adds "COLOR: red;".
        /// </summary>
        private static String convertTagRule2AttributeStyle(XmlElement root, String style, String start, String tagName) {

            int fromIndex = 0;
            int startIndex = style.IndexOf(start, fromIndex);
            while (startIndex >= 0) {
                // A match counts only if the text between the previous closing brace and the match
                // is blank, so "TD {" inside "TABLE.msoUcTable TD {" is skipped. Matches at
                // position 0 or 1 are accepted without this check.
                if (startIndex > 1) {//ensure the TH rule not conatin the TD rule,eg H1 {beyond TD {
                    Boolean rightRule = true;
                    int ruleEndIndex = style.LastIndexOf("}", startIndex);
                    if (ruleEndIndex > 0) {
                        String tmpStr = style.Substring(ruleEndIndex + 1, startIndex - ruleEndIndex - 1).Trim();
                        if (tmpStr.Length > 0) {
                            rightRule = false;
                        }
                    } else {
                        String tmpStr = style.Substring(0, startIndex).Trim();
                        if (tmpStr.Length > 0) {
                            rightRule = false;
                        }
                    }
                    if (!rightRule) {
                        fromIndex = startIndex + start.Length;
                        startIndex = style.IndexOf(start, fromIndex);
                        continue;
                    }
                }
                // If no closing brace follows the match, the loop ends and the remaining text is
                // returned as it is.
                int endIndex = style.IndexOf("}", startIndex);
                if (endIndex > startIndex) {
                    String styleValue = style.Substring(startIndex + start.Length, endIndex - startIndex - start.Length).Replace("\r\n", "").Replace("\n", "").Trim();
                    if (!styleValue.EndsWith(";")) {
                        styleValue = styleValue + ";";
                    }
                    style = StringUtil.replace(style, startIndex, endIndex - startIndex + 1, "");

                    // The query uses no namespace resolver and is case-sensitive, so only
                    // lower-case elements in no namespace match.
                    XmlNodeList selectTagList = root.SelectNodes("//" + tagName);
                    // With two TD rules, A then B, a td whose style is "orig" ends up with
                    // "B;A;orig". Later inline declarations win, so the element's own style
                    // overrides A, and A overrides B.
                    foreach (XmlElement selectTag in selectTagList) {
                        XmlAttribute styleAttr = selectTag.GetAttributeNode("style");
                        if (styleAttr != null) {
                            styleAttr.Value = styleValue + styleAttr.Value; //append rule to org style's front
                        } else {
                            selectTag.SetAttribute("style", styleValue);
                        }
                    }
                    fromIndex = endIndex;
                    // The text has shrunk, so the search restarts from the beginning; a removed
                    // rule cannot be found again.
                    startIndex = style.IndexOf(start);
                } else {
                    break;
                }
            }
            return style;
        }

        /// <summary>
        /// Edits the text children of the first controlStyle style element, where BODY becomes
        /// .xdoc. border:0px is inserted before the closing brace of the first .xdListItem rule and
        /// of the first ".xdDTText{" rule, which is written without a space. A print media rule is
        /// appended that hides date buttons, hidden buttons and optional placeholders.
        /// </summary>
        private static void formatControlStyle(View view, XmlElement root) {
            String xpath = "//style[@controlStyle='controlStyle']";
            XmlElement styleEle = (XmlElement)DOMUtil.selectANode(root, xpath, view.NsResolver);
            if (styleEle != null) {
                XmlNodeList styleNodeList = styleEle.ChildNodes;
                foreach (XmlNode styleNode in styleNodeList) {
                    if (styleNode is XmlText) {
                        XmlText textNode = (XmlText)styleNode;
                        String styleRule = textNode.Value;
                        int index = -1;
                        styleRule = formatBodyStyleRule(styleRule);
                        index = styleRule.IndexOf(".xdListItem");
                        if (index >= 0) {
                            int cIdx;
                            cIdx = styleRule.IndexOf("}", index);
                            if (cIdx > 0) {
                                // The leading semicolon ends a last declaration that lacked one,
                                // so the inserted declaration still parses.
                                styleRule = styleRule.Insert(cIdx, ";border:0px;");
                            }
                        }
                        index = styleRule.IndexOf(".xdDTText{");
                        if(index >= 0){
                            int cIdx = styleRule.IndexOf("}",index);
                             if (cIdx > 0) {
                                styleRule = styleRule.Insert(cIdx, ";border:0px;");
                            }
                        }

                        styleRule = styleRule + "@media print{ .xdDTButton {display:none;} .xdDTButtonRTL {display:none;} .hiddenButton{display:none;} .optionalPlaceholder{display:none;} }";
                        textNode.Value = styleRule;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces "BODY{" and "BODY {" with ".xdoc {", searching again after each replacement, so
        /// "BODY{ margin:0 }" becomes ".xdoc { margin:0 }". The match is case-sensitive, so
        /// lower-case body selectors stay as they are.
        /// </summary>
        private static String formatBodyStyleRule(String style) {
            int index = -1;
            int tdIndex = -1;
            index = style.IndexOf("BODY{");
            if (index < 0) {
                tdIndex = style.IndexOf("BODY {");
            }

            while (index >= 0 || tdIndex >= 0) {
                if (index >= 0) {
                    style = StringUtil.replace(style, index, "BODY{".Length, XDocRulePrefix);
                }
                if (tdIndex >= 0) {
                    style = StringUtil.replace(style, tdIndex, "BODY {".Length, XDocRulePrefix);
                }

                index = style.IndexOf("BODY{");
                if (index < 0) {
                    tdIndex = style.IndexOf("BODY {");
                }
            }
            return style;
        }

        /// <summary>
        /// Appends .xdTextBox, .xdRichTextBox and .xdDTText rules with the same declarations as the
        /// first .xdoc rule. For example, ".xdoc {FONT-SIZE: 10pt}" adds " .xdTextBox {FONT-SIZE:
        /// 10pt}" and the other two. Without such a rule, or without its closing brace, the text is
        /// returned unchanged.
        /// </summary>
        private static String addTextStylesInheritedXDocStyle(String style) {
            int index = style.IndexOf(XDocRulePrefix);
            if (index >= 0) {
                int closeIndex = style.IndexOf("}", index);
                if (closeIndex > 0) {
                    String xdocStyle = style.Substring(index + XDocRulePrefix.Length, closeIndex - index - XDocRulePrefix.Length);
                    style = style + " .xdTextBox {" + xdocStyle + "} .xdRichTextBox {" + xdocStyle + "} .xdDTText {" + xdocStyle + "}"; 
                }
            }
            return style;
        }

        /// <summary>
        /// Appends a TD rule that copies the declarations of the first "TABLE {" rule, so
        /// convertTagRule2AttributeStyle later applies them to td elements too. The text is
        /// unchanged when no such rule closes.
        /// </summary>
        private static String addTdStyleInheritedTableStyle(String style) {
            String prefix = "TABLE {";
            int index = style.IndexOf(prefix);
            if (index >= 0) {
                int closeIndex = style.IndexOf("}", index);
                if (closeIndex > 0) {
                    String xdocStyle = style.Substring(index + prefix.Length, closeIndex - index - prefix.Length);
                    style = style + " TD {" + xdocStyle + "}";
                }
            }
            return style;
        }
    }
}
