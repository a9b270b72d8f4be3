/*
 * Rewrites a view's HTML so placeholder elements act as clickable buttons, and wires configured
 * xmlToEdit buttons to the same click handler. Each element with class optionalPlaceholder gets a
 * numbered id, click, key, context-menu, mouse-down and focus handlers, and two images: a
 * transparent spacer and an arrow chosen from its xd action attribute. Each configured button
 * found in the view by control id then gets xmlToEdit and action attributes plus the click
 * handler.
 */
using System;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{

    internal class XSNViewFormatPlaceholderButtonWorker
    {
        public static void formatPlaceholderButton(View view)
        {

            string xdPrefix = view.XdPrefix;
            // 1. handle optionalPlaceholder 
            string actionName = NamespaceUtil.toFullName(xdPrefix, JetConstant.XD_action);
            XmlElement docElement = view.Doc.DocumentElement;
            // The class attribute must match exactly, so an element carrying several classes is
            // not picked up.
            string xpath="//*[@class='optionalPlaceholder']";
            XmlNodeList placeholderNodes = DOMUtil.selectNodes(docElement, xpath, 0, view.NsResolver);
            int counter = 0;
            foreach (XmlElement placeholder in placeholderNodes)
            {
                // The counter gives each placeholder a distinct id: prefix plus 0 for the first
                // match, prefix plus 1 for the next.
                placeholder.SetAttribute(JetConstant.HTML_id, JetConstant.ObtaLioPlaceholder+counter);
                counter++;
                DOMUtil.setEventAttribute(placeholder,"onclick", "ObtaLio_OnPlaceholderClick(event,this);");
                DOMUtil.setEventAttribute(placeholder, "onkeydown", "ObtaLio_OnPlaceholderKeydown(event,this);");
                DOMUtil.setEventAttribute(placeholder, "oncontextmenu", "ObtaLio_DisableContextMenu(event);");
                XmlElement imgSpace = view.Doc.CreateElement("img");
                imgSpace.SetAttribute("src", view.Manifest.ImageUri.Transparent);
                XmlElement imgArrow = view.Doc.CreateElement("img");
                string config = placeholder.GetAttribute(actionName);
                // No action attribute means the optional arrow. A collection or text-list action
                // uses the collection arrow, and any other action leaves the arrow without a src.
                if(config.Length>0)
                {
                    if (config.StartsWith(JetConstant.CMP_xOptional))
                    {
                        imgArrow.SetAttribute("src", view.Manifest.ImageUri.OptionalArrow);
                    }
                    else if (config.StartsWith(JetConstant.CMP_xCollection))
                    {
                        imgArrow.SetAttribute("src", view.Manifest.ImageUri.CollectionArrow);
                    }
                    else if (config.StartsWith(JetConstant.CMP_xTextList))
                    {
                        imgArrow.SetAttribute("src", view.Manifest.ImageUri.CollectionArrow);
                    }
                }
                else
                {
                    imgArrow.SetAttribute("src", view.Manifest.ImageUri.OptionalArrow);
                }
                XmlNodeList childNodes = placeholder.ChildNodes;
                if (childNodes.Count > 0)
                {
                    // With existing content, the order becomes arrow, spacer, then the old first
                    // child. An empty placeholder gets spacer, then arrow.
                    XmlNode firstNode = childNodes[0];
                    placeholder.InsertBefore(imgArrow, firstNode);
                    placeholder.InsertBefore(imgSpace, firstNode);
                }
                else
                {
                    placeholder.AppendChild(imgSpace);
                    placeholder.AppendChild(imgArrow);
                }
               
               
                // These are set directly, replacing any existing values, unlike the handlers
                // above, which go through setEventAttribute.
                placeholder.SetAttribute("onmousedown", "javascript:ObtaLio_OnButtonMouseDown(event, this);");
				placeholder.SetAttribute("onfocus", "javascript:ObtaLio_OnButtonFocus(event, this);");

            }
           
            if ( view.Manifest.FormConfiguration.XmlToEditButtonList != null )
            {
                foreach ( XmlToEditButton xteButton in view.Manifest.FormConfiguration.XmlToEditButtonList )
                {
                    string explicitXPath = "//*[@" + NamespaceUtil.toFullName ( xdPrefix, JetConstant.XD_CtrlId ) + "='" + xteButton.Id + "']";
                    XmlElement button = ( XmlElement )( object ) docElement.SelectSingleNode ( explicitXPath, view.NsResolver );
                    if ( button != null )
                    {
                        // Attributes are set in the xd namespace by URI, overwriting existing
                        // ones. Buttons not found in the view are skipped.
                        button.SetAttribute ( JetConstant.XD_xmlToEdit, JetConstant.URI_XD, xteButton.XmlToEdit );
                        button.SetAttribute ( JetConstant.XD_action, JetConstant.URI_XD, xteButton.Action );
                        button.SetAttribute ( "onclick", "ObtaLio_OnPlaceholderClick(event,this);" ); 
                    }
                }
            }
        }
    }
}
