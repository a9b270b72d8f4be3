/*
 * Builds an HTML context menu for each view in a manifest and stores the serialized markup on the
 * view. The public buildMenu creates a separate XmlDocument with a root div for each view. It
 * passes the view's list index as a suffix that is appended to every generated id, so the same
 * menu can appear in several views without id clashes. The private buildMenu emits one hidden,
 * absolutely positioned table per menu level and fills it with button, submenu and separator rows.
 * Rows call client-side script functions by name for click and hover.
 */
using System;
using System.Web;
using BravoRo.Service.Entity;
using System.Xml;
using BravoRo.Service.Util;
using System.Collections;

namespace BravoRo.Service.Worker
{
    class XSNManifestMenuBuildWorker
    {
        /// <summary>
        /// Inline CSS width for the check and arrow cells that flank each item's text.
        /// </summary>
        public static String MarginSize = "width:18px;";
        /// <summary>
        /// Inline CSS width for the caption cell, prefixed to its font style.
        /// </summary>
        public static String TextSize = "width:220px;";
        public static void buildMenu(Manifest manifest)
        {
            ArrayList list = manifest.ViewList;
            for (int i = 0; i < list.Count; i++)
            {
                View view = (View)list[i];
                Menu menu=view.ContextMenu;
                // A fresh document per view keeps each view's markup independent, because OuterXml
                // below serializes everything under this one root.
                XmlDocument tempDoc = new XmlDocument();
                XmlElement menuElement=tempDoc.CreateElement("div");
                menuElement.SetAttribute(JetConstant.HTML_id, JetConstant.MenuId);
                menuElement.SetAttribute("oncontextmenu","ObtaLio_DisableContextMenu(event);");
                tempDoc.AppendChild(menuElement);
                // The suffix is the index as a string. For the view at index 2, a menu with Id
                // "m1" yields table id "m1group2" and rows "…menu2".
                buildMenu(manifest, menu, tempDoc, menuElement,i+"");
                view.ContextMenuHtml = tempDoc.OuterXml;
            }
        }
        /// <summary>
        /// Appends one table for this menu level to the root div, with one row per recognized child
        /// entry. Nested menus recurse with the same root and suffix.
        /// </summary>
        private static void buildMenu(Manifest manifest, Menu menu, XmlDocument tempDoc, XmlElement menuElement,String id)
        {
            XmlElement tableElement = tempDoc.CreateElement("table");
            tableElement.SetAttribute(JetConstant.HTML_id, menu.Id + "group" + id);
            tableElement.SetAttribute("style", "Font-FAMILY:'Tahoma','Verdana','Arial'; FONT-SIZE: 9pt;padding:1px 1px 1px 1px;BORDER:1px solid #8A867A; DISPLAY: none; Z-INDEX: 99; LEFT: 100px;POSITION: absolute; TOP: 100px; BACKGROUND-COLOR: #FFFFFF;white-space:nowrap;");
            tableElement.SetAttribute("xdoc_menu","yes");
            tableElement.SetAttribute("cellspacing", "0");
            tableElement.SetAttribute("cellpadding", "0");
            menuElement.AppendChild(tableElement);

            // Each table starts and ends with an empty row spanning all three columns, and item
            // rows always have exactly three cells. If SubMenuList is null, the table holds only
            // these two empty rows.
            XmlElement tempTR = tempDoc.CreateElement("tr");
            tableElement.AppendChild(tempTR);
            XmlElement tempTD = tempDoc.CreateElement("td");
            tempTD.SetAttribute("colspan", "3");
            tempTR.AppendChild(tempTD);


            ArrayList subMenus = menu.SubMenuList;
            if (subMenus != null)
            {
                foreach (Menu tempMenu in subMenus)
                {
                    // Entries whose Type matches none of the three constants add no row.
                    if (tempMenu.Type.Equals(JetConstant.MNU_BUTTON))
                    {
                        buildButton(manifest, tempMenu, tempDoc, tableElement, id);

                    }
                    else if (tempMenu.Type.Equals(JetConstant.MNU_MENU))
                    {
                        buildButton(manifest, tempMenu, tempDoc, tableElement, id);
                        if (tempMenu.SubMenuList != null && tempMenu.SubMenuList.Count > 0)
                        {
                            // The nested table goes into menuElement, not into this row, so all
                            // levels end up as sibling tables under the root div. The row id
                            // "Xmenu<suffix>" and the table id "Xgroup<suffix>" share the
                            // submenu's Id.
                            buildMenu(manifest, tempMenu, tempDoc, menuElement, id);
                        }

                    }
                    else if (tempMenu.Type.Equals(JetConstant.MNU_SEPARATOR))
                    {
                        buildSeparator(manifest, tempMenu, tempDoc, tableElement, id);
                    }
                }
            }
            XmlElement endTR = tempDoc.CreateElement("tr");
            tableElement.AppendChild(endTR);
            XmlElement endTD = tempDoc.CreateElement("td");
            endTD.SetAttribute("colspan", "3");
            endTR.AppendChild(endTD);
        }
        //seprator
        private static void buildSeparator(Manifest manifest,Menu separator,XmlDocument tempDoc, XmlElement tableElement,String id)
        {
            XmlElement aTR = tempDoc.CreateElement("tr");
            aTR.SetAttribute(JetConstant.HTML_id, separator.Id + "menu"+id);          
            // Separators get the no-action constant and no event handlers, so they are inert rows.
            aTR.SetAttribute("action", JetConstant.MNU_ACT_NONE);

            tableElement.AppendChild(aTR);

            XmlElement leftTD = tempDoc.CreateElement("td");        
            // All three separator cells take their styles from manifest.ImageUri rather than from
            // the fixed strings used for buttons.
            leftTD.SetAttribute("style",manifest.ImageUri.MenuSepLeft);

            aTR.AppendChild(leftTD);

            XmlElement midTD = tempDoc.CreateElement("td");
            midTD.SetAttribute("style",manifest.ImageUri.MenuSepMiddle);

            aTR.AppendChild(midTD);

            XmlElement rightTD = tempDoc.CreateElement("td");
            rightTD.SetAttribute("style", manifest.ImageUri.MenuSepRight);

            aTR.AppendChild(rightTD);
        }

        private static void buildButton(Manifest manifest, Menu button, XmlDocument tempDoc, XmlElement tableElement,String id)
        {
            XmlElement aTR = tempDoc.CreateElement("tr");
            aTR.SetAttribute(JetConstant.HTML_id, button.Id + "menu"+id);
            aTR.SetAttribute("onclick", "ObtaLio_OnMenuClick(event,this);");
            aTR.SetAttribute("onmouseover", "ObtaLio_MenuOver(event,this);");
            aTR.SetAttribute("onmouseout", "ObtaLio_MenuOut(event,this);");

            // A row with children is marked "group". Only leaf rows carry the xmlToEdit, component
            // and action attributes used by the click handler. A MNU_MENU entry with an empty list
            // therefore becomes an "item" but still gets the arrow image below.
            if (button.SubMenuList != null && button.SubMenuList.Count > 0)
            {
                aTR.SetAttribute("type", "group");
            }
            else
            {
                aTR.SetAttribute("type", "item");
                aTR.SetAttribute("xmlToEdit", button.XmlToEdit);
                aTR.SetAttribute("component", button.Component);
                aTR.SetAttribute("action", button.Action);
            }
            aTR.SetAttribute("style", "border:1px solid #FFFFFF;padding:1px 1px 1px 1px;DISPLAY: block; CURSOR: default;white-space:nowrap;");
            aTR.SetAttribute("xdoc_menu", "yes");
            tableElement.AppendChild(aTR);

            XmlElement checkTD = tempDoc.CreateElement("td");
            checkTD.SetAttribute(JetConstant.HTML_id, button.Id + "check"+id);
            checkTD.SetAttribute("style", MarginSize);
            checkTD.SetAttribute("xdoc_menu", "yes");
            aTR.AppendChild(checkTD);
            // The check image appears only when Component equals the view-index suffix. For
            // example, Component "0" is checked only in the first view's menu.
            if (button.Component!=null&&button.Component.Equals(id))
            {
                XmlElement checkDiv = tempDoc.CreateElement("div");
                checkDiv.SetAttribute("align", "center");
                checkTD.AppendChild(checkDiv);
                XmlElement imageElement = tempDoc.CreateElement("img");
                imageElement.SetAttribute("src", manifest.ImageUri.MenuCheck);
                checkDiv.AppendChild(imageElement);
            }


            XmlElement textTD = tempDoc.CreateElement("td");
            textTD.SetAttribute(JetConstant.HTML_id, button.Id + "text"+id);
            // InnerText stores the caption as text, so markup characters in it are escaped when
            // serialized rather than parsed as elements.
            textTD.InnerText = button.Caption;
            textTD.SetAttribute("style", TextSize + "Font-FAMILY:'Tahoma','Verdana','Arial'; FONT-SIZE: 9pt;");
            textTD.SetAttribute("xdoc_menu", "yes");
            aTR.AppendChild(textTD);

            XmlElement arrowTD = tempDoc.CreateElement("td");
            arrowTD.SetAttribute(JetConstant.HTML_id, button.Id + "arrow"+id);
            arrowTD.SetAttribute("style", MarginSize);
            arrowTD.SetAttribute("align", "right");
            arrowTD.SetAttribute("xdoc_menu", "yes");
            aTR.AppendChild(arrowTD);
            // The arrow depends on the entry's Type alone, not on whether it actually has
            // children.
            if (button.Type.Equals(JetConstant.MNU_MENU))
            {
                XmlElement imageElement = tempDoc.CreateElement("img");
                imageElement.SetAttribute("src", manifest.ImageUri.MenuGroup);
                arrowTD.AppendChild(imageElement);
            }
        }
    }
}
