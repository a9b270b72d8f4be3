/*
 * Rewrites button-like elements in a view's XML document so that, once rendered, they call
 * client-side ObtaLio_ script handlers. formatButton walks every input and button element and
 * keeps those whose prefixed xctname is Button or PictureButton. From each one's prefixed action
 * attribute it picks an onclick handler and gives it a position-based id. When an element has no
 * action, it also gets a generic handler and is attached to the matching RuleButton entries in
 * view.RuleButtonList. Every kept element then has its inline background image rewritten by
 * formatBackgroundImage and gets mouse-down and focus handlers; button elements also get their
 * inner img sources resolved.
 */
using System;
using System.Web;
using System.Xml;
using System.Collections;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker    
{
    /// <summary>
    /// XSNViewFormatButtonWorker
    /// </summary>
    class XSNViewFormatButtonWorker
    {
        #region public methods

        /// <summary>
        /// formatButton
        /// </summary>
        /// <param name="httpContext"></param>
        /// <param name="manifest"></param>
        /// <param name="view"></param>
        public static void formatButton(HttpContext httpContext, Manifest manifest, View view)
        {
            XmlElement viewNode = view.Doc.DocumentElement;

            // XPath union matching input and button elements at any depth; from here on both tag
            // kinds are handled the same way.
            string strExpr = "//input | //button";

            // Names are built with the view's own xd prefix, so GetAttribute finds them whatever
            // prefix the view document declares for that namespace.
            string xctname = NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_xctname);
            string xaction = NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_action);
            string xctrlId = NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_CtrlId);


            // The list is walked by index because the index i becomes part of each generated HTML
            // id.
            XmlNodeList buttonList = DOMUtil.selectNodes(viewNode, strExpr, 0, view.NsResolver);
            for (int i = 0; i < buttonList.Count; i++)
            {
                XmlElement buttonElement = (XmlElement)buttonList[i];

                // GetAttribute returns an empty string for a missing attribute, so elements
                // without the prefixed xctname are skipped.
                string xctnameValue = buttonElement.GetAttribute(xctname);
                if (xctnameValue.Length > 0)
                {
                    // view1.xsf 
                    // xd:xctname = "Button" xd:CtrlId="CTRL8" xd:action = "Query"
                    // xd:xctname = "PictureButton" xd:CtrlId="CTRL4" xd:action = "Refresh"  
                    // xd:xctname = "PictureButton" xd:CtrlId="CTRL1031" xd:action = "New"
                    if (xctnameValue.Equals("Button") || xctnameValue.Equals("PictureButton"))
                    {
                        string action = buttonElement.GetAttribute(xaction);
                        // Equals is case-sensitive. An action of "Query" satisfies none of these
                        // tests, and because it is not empty it also skips the no-action branch
                        // below.
                        if (action.Length > 0 && action.Equals("query"))
                        {
                            buttonElement.SetAttribute("onclick", "javascript:ObtaLio_DoQuery(this);");
                            // The id is "ObtaLio_Control" plus the element's position in the
                            // selected list; for example, the fourth match gets
                            // "ObtaLio_Control3". Ids are therefore distinct within one call.
                            buttonElement.SetAttribute(JetConstant.HTML_id, "ObtaLio_Control" + i);
                        }

                        if (action.Length > 0 && action.Equals("refresh"))
                        {
                            buttonElement.SetAttribute("onclick", "javascript:ObtaLio_DoRefresh(this);");
                            buttonElement.SetAttribute(JetConstant.HTML_id, "ObtaLio_Control" + i);
                        }

                        if (action.Length > 0 && action.Equals("new"))
                        {
                            buttonElement.SetAttribute("onclick", "javascript:ObtaLio_DoNew(this);");
                            buttonElement.SetAttribute(JetConstant.HTML_id, "ObtaLio_Control" + i);
                        }

                        // A submit action is handled only when manifest.Submit is set; otherwise
                        // the element gets no submit handler and no id here.
                        if (action.Length > 0 && action.Equals("submit" ) && manifest.Submit != null)
                        {
                            // A configured host adapter selects host submission instead of the
                            // ordinary submit handler.
                            if (manifest.Submit.SubmitToHostAdapter != null)
                            {
                                buttonElement.SetAttribute("onclick", "javascript:ObtaLio_SubmitToHost(this);");
                            }
                            else
                            {
                                buttonElement.SetAttribute("onclick", "javascript:ObtaLio_DoSubmit(this);");
                            }
                            buttonElement.SetAttribute(JetConstant.HTML_id, "ObtaLio_Control" + i);
                        }

                        // InfoPath Button Control
                        if (action.Length == 0)
                        {
                            
                            // An element with no action still gets an id and the generic
                            // ObtaLio_DoButton handler; its prefixed CtrlId is then used to tie it
                            // to rule buttons.
                            buttonElement.SetAttribute(JetConstant.HTML_id, "ObtaLio_Control" + i);

                            // ruleButtonName
                            string ruleButtonName = buttonElement.GetAttribute(xctrlId);

                            buttonElement.SetAttribute("onclick", "javascript:ObtaLio_DoButton(this);");

                            if (ruleButtonName != null && ruleButtonName.Length > 0)
                            {
                                // Every RuleButton whose ButtonName equals the CtrlId receives
                                // this element, and its HtmlButtonList is created on first use.
                                // Several HTML elements can therefore collect under one rule
                                // button, and duplicate names in the list each get the element.
                                foreach (RuleButton ruleButton in view.RuleButtonList)
                                {
                                    if (ruleButtonName.Equals(ruleButton.ButtonName))
                                    {
                                        if (ruleButton.HtmlButtonList == null)
                                        {
                                            ruleButton.HtmlButtonList = new ArrayList();
                                        }

                                        ruleButton.HtmlButtonList.Add(buttonElement);
                                    }
                                }
                            }
                        }

                        // Runs for every Button or PictureButton, whatever its action.
                        formatBackgroundImage(httpContext, manifest, buttonElement);

                        // SetAttribute overwrites any onmousedown or onfocus value the element
                        // already had.
                        buttonElement.SetAttribute("onmousedown", "javascript:ObtaLio_OnButtonMouseDown(event, this);");
                        buttonElement.SetAttribute("onfocus", "javascript:ObtaLio_OnButtonFocus(event, this);");

                        // <button> 中的 <img>
                        if (buttonElement.Name.ToLower().Equals("button"))
                        {
                            // SelectSingleNode("img") looks only at a direct child named img, not
                            // at deeper descendants.
                            XmlElement imgElement = (XmlElement)buttonElement.SelectSingleNode("img");
                            if (imgElement != null)
                            {
                                string src = imgElement.GetAttribute("src");
                                if (src == null || src.Length <= 0 ||
                                    src.IndexOf("res://infopath.exe") >= 0)
                                {
                                    imgElement.SetAttribute("src", manifest.ImageUri.PictureButtonPlaceholder);
                                }

                                // The hover source lives in the xd prefix. When it is present, its
                                // value is resolved to a resource URL and the enclosing button
                                // gets mouse-over and mouse-out handlers that use it.
                                XmlAttribute hoverSrcAttr = imgElement.GetAttributeNode(NamespaceUtil.toFullName(view.XdPrefix, "HoverSRC"));
                                if (hoverSrcAttr != null && hoverSrcAttr.Value != null && hoverSrcAttr.Value.Length > 0)
                                {
                                    hoverSrcAttr.Value = PathUtil.getResourceFileUrl(view.Manifest, hoverSrcAttr.Value);
                                    buttonElement.SetAttribute("onmouseover", "ObtaLio_OnPictureButtonMouseOver(this);");
                                    buttonElement.SetAttribute("onmouseout", "ObtaLio_OnPictureButtonMouseOut(this);");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the first "BACKGROUND-IMAGE: url(...)" path in the inline style to point at the
        /// configured static resource root, or at a PathUtil resource URL when no root is
        /// configured. The search is case-sensitive and needs exactly one space after the colon.
        /// Example: style "BACKGROUND-IMAGE: url(a.png); WIDTH: 10px" with root "/res/" becomes
        /// "BACKGROUND-IMAGE: url(/res/a.png); WIDTH: 10px".
        /// </summary>
        private static void formatBackgroundImage(HttpContext httpContext, Manifest manifest, XmlElement buttonElement)
        {
            string styleAttr = buttonElement.GetAttribute("style");
            if (styleAttr != null && styleAttr.Length > 0)
            {
                int beginPos = styleAttr.IndexOf("BACKGROUND-IMAGE: url(");
                if (beginPos >= 0)
                {
                    // Moves beginPos past the prefix to the first character of the path; endPos is
                    // then the first ")" after it.
                    beginPos = beginPos + "BACKGROUND-IMAGE: url(".Length;
                    int endPos = styleAttr.IndexOf(")", beginPos);
                    // If no ")" follows, IndexOf returns -1 and the style is left unchanged.
                    if (endPos > 0)
                    {
                        string realPath = styleAttr.Substring(beginPos, endPos - beginPos);
                        string absPath = null;
                        
                        string staticResourcePath = ConfigUtil.StaticResourcePath(httpContext);
                        if (staticResourcePath != null)
                        {
                            // Plain concatenation with no separator added, so the root and the
                            // path must join correctly as they stand.
                            absPath = staticResourcePath + realPath;
                        }
                        else
                        {
                            absPath = PathUtil.getResourceFileUrl(manifest, realPath);
                        }

                        // Replace swaps every occurrence of the same url(...) text, not only the
                        // one that was found.
                        styleAttr = styleAttr.Replace("BACKGROUND-IMAGE: url(" + realPath + ")", "BACKGROUND-IMAGE: url(" + absPath + ")");
                        buttonElement.SetAttribute("style", styleAttr);

                    }
                }
            }
        }
        #endregion
    }
}
