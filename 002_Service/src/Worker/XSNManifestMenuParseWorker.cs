/*
 * Builds each view's context menu from the manifest's structural-editing menu area. For every
 * view, parseMemu collects the view's menu and button elements through the recursive
 * parseMenuElement and tryParseButtonElement. It then adds switch-view buttons, separators and the
 * optional disable-error-formatting and printable-version items, as ConfigUtil allows. A button is
 * kept only when addButton2MenuList finds its xmlToEdit name in manifest.XmlToEditList, so
 * parseXmlToEdit must fill that list first. Item ids are dotted position strings such as "1." or
 * "1.0.", given in the order items are actually added.
 */
namespace BravoRo.Service.Worker
{
    using System;
    using System.Collections;
    using System.Text;
    using System.Xml;
    using BravoRo.Service;
    using BravoRo.Service.Entity;
    using BravoRo.Service.Util;

    internal class XSNManifestMenuParseWorker
    {
        /// <summary>
        /// Replaces every view's ContextMenu with a new root menu whose Id is the context-menu id
        /// plus a dot. Worked order for a view with two parsed items and three visible views,
        /// nothing hidden: parsed items 0. and 1., separator 2., switch-view buttons 3. to 5.,
        /// separator 6., then disable-error-formatting 7. and printable version 8.
        /// </summary>
        public static void parseMemu(Manifest manifest)
        {
            XmlElement manifestRoot = manifest.Doc.DocumentElement;
            string prefix = manifest.XsfPrefix;
            ArrayList viewList = manifest.ViewList;
            
            View view;
            Menu menu;

            foreach(View viewTmp in viewList)
            {
                view = (View)viewTmp;

                menu = new Menu();
                menu.Type = JetConstant.MNU_MENU;
                menu.Id = JetConstant.CONTEXT_MENU_ID + ".";

                ArrayList subMenuList = new ArrayList();
                
                // Selects the menuArea named msoStructuralEditingContextMenu under the view
                // element whose name attribute equals view.Name; a view without one simply gets no
                // parsed items.
                StringBuilder xpath = new StringBuilder();
                xpath.Append("//");
                xpath.Append(NamespaceUtil.toFullName(prefix, "view"));
                xpath.Append("[@name='"+ view.Name + "']");
                xpath.Append("/");
                xpath.Append(NamespaceUtil.toFullName(prefix, "menuArea"));
                xpath.Append("[@name='msoStructuralEditingContextMenu']");
                
                XmlElement menuAreaElement = (XmlElement)DOMUtil.selectANode(manifestRoot,
                        xpath.ToString(), manifest.NsResolver);

                if (menuAreaElement != null)
                {
                    // menuIdIndex counts only items actually added, so ids stay contiguous when a
                    // button is dropped or skipped for a readonly view.
                    int menuIdIndex = 0;
                    foreach(XmlNode menuNode in menuAreaElement.ChildNodes)
                    {
                        if (menuNode is XmlElement)
                        {
                            XmlElement menuElement = (XmlElement)menuNode;
                            if (menuElement.Name.Equals(NamespaceUtil.toFullName(prefix, "menu")))
                            {
                                // A submenu always advances the index, because parseMenuElement
                                // adds the menu entry itself even if none of its children survive.
                                parseMenuElement(manifest, menuElement, subMenuList,
                                         menuIdIndex + ".");

                                menuIdIndex++;
                            }
                            else if (menuElement.Name.Equals(NamespaceUtil.toFullName(prefix, "button")))
                            {
                                // readonly views only get readonly buttons
                                if (!view.IsReadonly ||
                                    (view.IsReadonly && MenuUtil.isReadonlyMenuButton(menuElement) ) )
                                {
                                    // tryParseButtonElement returns false when the button was
                                    // dropped, and then the index is not advanced.
                                    if (tryParseButtonElement(manifest, menuElement,
                                        subMenuList, menuIdIndex + "."))
                                    {
                                        menuIdIndex++;
                                    }
                                }
                            }
                        }
                    }
                }

                // A separator splits the parsed items from the switch-view buttons; its id is the
                // current list count, so it continues the numbering.
                if (subMenuList.Count > 0)
                {
                    Menu separatorMenu = new Menu();
                    separatorMenu.Type = JetConstant.MNU_SEPARATOR;
                    separatorMenu.Action = JetConstant.MNU_ACT_NONE;
                    separatorMenu.Id = subMenuList.Count + ".";
                    subMenuList.Add(separatorMenu);
                }

                if (!ConfigUtil.HideSwitchViewMenus())
                {
                    // Switch-view ids start at the current count, e.g. 3 when two parsed items and
                    // a separator come before them.
                    int begIndex = subMenuList.Count;
                    ArrayList viewListTmp = new ArrayList();

                    // Only views with ShowMenuItem set get a switch-view button, and the view
                    // whose menu is being built is included when its flag is set.
                    foreach (View viewTmp1 in viewList)
                    {
                        if (viewTmp1.ShowMenuItem)
                        {
                            viewListTmp.Add(viewTmp1);
                        }
                    }
                    
                    for (int i = 0; i < viewListTmp.Count; i++)
                    {
                        View viewTmp1 = (View)viewListTmp[i];

                        Menu menuTmp = new Menu();
                        menuTmp.Type = JetConstant.MNU_BUTTON;
                        menuTmp.Caption = viewTmp1.Caption;
                        menuTmp.Id = (i + begIndex) + ".";
                        menuTmp.Action = JetConstant.MNU_ACT_SWITCHVIEW;
                        menuTmp.Component = viewTmp1.Id;
                        menuTmp.XmlToEdit = "";
                        subMenuList.Add(menuTmp);
                    }
                }

                // Ensures one separator before the optional items without doubling an existing
                // one; an empty list is left alone so the menu does not start with a separator.
                if(subMenuList.Count > 0)
                {
                    Menu lastMenu =  (Menu)subMenuList[subMenuList.Count-1];
                    if(!lastMenu.Type.Equals(JetConstant.MNU_SEPARATOR))
                    {
                        Menu separatorMenu = new Menu();
                        separatorMenu.Type = JetConstant.MNU_SEPARATOR;
                        separatorMenu.Action = JetConstant.MNU_ACT_NONE;
                        separatorMenu.Id = subMenuList.Count + ".";
                        subMenuList.Add(separatorMenu);
                    }
                }

                // 添加可选项 "禁止错误格式化"
                if (!ConfigUtil.HideDEFMenu())
                {
                    Menu disableErrFormatMenu = new Menu();
                    disableErrFormatMenu.Type = JetConstant.MNU_BUTTON;
                    disableErrFormatMenu.Caption = "Disable Error Formatting";
                    disableErrFormatMenu.Id = subMenuList.Count + ".";
                    disableErrFormatMenu.Action = JetConstant.MNU_ACT_NOERRORFORMATTING;
                    disableErrFormatMenu.Component = "";
                    disableErrFormatMenu.XmlToEdit = "";
                    subMenuList.Add(disableErrFormatMenu);
                }

                // 添加可选项 "打印友好版本"
                if (!ConfigUtil.HidePrintableVersionMenu())
                {
                    Menu printVerMenu = new Menu();
                    printVerMenu.Type = JetConstant.MNU_BUTTON;
                    printVerMenu.Caption = ConfigUtil.PrintableVersionMenuText();
                    printVerMenu.Id = subMenuList.Count + ".";
                    printVerMenu.Action = JetConstant.MNU_ACT_PRINTABLEVERSION;
                    printVerMenu.Component = "";
                    printVerMenu.XmlToEdit = "";
                    subMenuList.Add(printVerMenu);
                }

                // Drops a trailing separator, which remains when both optional items are hidden;
                // an empty list stays empty.
                if (subMenuList.Count > 0)
                {
                    Menu lastMenu = (Menu)subMenuList[subMenuList.Count - 1];
                    if (lastMenu.Type.Equals(JetConstant.MNU_SEPARATOR))
                    {
                        subMenuList.Remove(lastMenu);
                    }
                }

                menu.SubMenuList = subMenuList;
                view.ContextMenu = menu;
            }
        }

        /// <summary>
        /// Adds a submenu entry with the given id to menuList before parsing its children, then
        /// recurses over nested menu and button elements with ids extended from its own, e.g.
        /// children of 1. get 1.0., 1.1. and so on. A missing or empty caption throws XMPW01. Other
        /// child elements are ignored.
        /// </summary>
        private static void parseMenuElement(Manifest manifest, XmlElement menuElement,
            ArrayList menuList, string id)
        {
            string prefix = manifest.XsfPrefix;

            string caption = menuElement.GetAttribute("caption");
            if (caption.Length <= 0)
            {
                throw new ObtaLioException("menu no caption", "XMPW01");
            }

            Menu menu = new Menu();
            menu.Type = JetConstant.MNU_MENU;
            menu.Caption = caption;
            menu.Id = id;
            menuList.Add(menu);

            ArrayList subMenuList = new ArrayList();
            int subMenuIdIndex = 0;
            foreach(XmlNode subMenuNode in menuElement.ChildNodes)
            {
                if (subMenuNode is XmlElement)
                {
                    XmlElement subMenuElement = (XmlElement)subMenuNode;
                    if (subMenuElement.Name.Equals(NamespaceUtil.toFullName(prefix, "menu")))
                    {
                        parseMenuElement(manifest, subMenuElement, subMenuList,
                                            id + subMenuIdIndex + ".");

                        subMenuIdIndex++;
                    }
                    else if (subMenuElement.Name.Equals(NamespaceUtil.toFullName(prefix, "button")))
                    {
                        if (tryParseButtonElement(manifest, subMenuElement, subMenuList,
                                             id + subMenuIdIndex + "."))
                        {
                            subMenuIdIndex++;
                        }
                    }
                }
            }

            // The menu object was already added to menuList, so assigning its children afterwards
            // still reaches the list entry.
            menu.SubMenuList = subMenuList;
        }

        /// <summary>
        /// Checks the caption, xmlToEdit and action attributes, throwing XMPW02 to XMPW04 when one
        /// is empty and XMPW05 when the action does not split into exactly two tokens. The first
        /// token becomes Component and the second the action. addButton2MenuList then decides
        /// whether the button is kept.
        /// </summary>
        private static bool tryParseButtonElement(Manifest manifest, XmlElement buttonElement,
                        ArrayList menuList, string id)
        {
            string caption = buttonElement.GetAttribute("caption");
            if (caption.Length <= 0)
            {
                throw new ObtaLioException("button no caption", "XMPW02");
            }

            string xmlToEditName = buttonElement.GetAttribute("xmlToEdit");
            if (xmlToEditName.Length <= 0)
            {
                throw new ObtaLioException("button no xmlToEdit", "XMPW03");
            }
            
            string action = buttonElement.GetAttribute("action");
            if (action.Length <= 0)
            {
                throw new ObtaLioException("button no action", "XMPW04");
            }
            
            StringTokenizer st = new StringTokenizer(action, "::");
            if (st.Count != 2)
            {
                throw new ObtaLioException("button action invalid format", "XMPW05");
            }

            string comp = st.NextToken();
            action = st.NextToken();

            Menu button = new Menu();
            button.Type = JetConstant.MNU_BUTTON;
            button.Action = action;
            button.Caption = caption;
            button.Component = comp;
            button.XmlToEdit = xmlToEditName;
            button.Id = id;

            // Delete &s from "File attachment menu"
            if (button.Component.Equals(JetConstant.CMP_xFileAttachment))
            {
                button.Caption = button.Caption.Replace("&", "");
            }

            return addButton2MenuList(manifest, menuList, button);
        }

        /// <summary>
        /// Looks up the first XmlToEditList entry whose Name equals the button's XmlToEdit and
        /// copies its Item to the button; with no match the button is discarded and false returned.
        /// A button is also discarded when an entry already in the same list has the same Action,
        /// Component and XmlToEditItem and the matched entry has a non-empty ViewContext.
        /// Duplicates are checked only within one menu level.
        /// </summary>
        private static bool addButton2MenuList(Manifest manifest, 
                            ArrayList menuList, Menu button)
        {
            XmlToEdit xmlToEdit = null;
            ArrayList xmlToEditList = manifest.XmlToEditList;
            XmlToEdit xmlToEditTmp;
            for (int i = 0; i < xmlToEditList.Count; i++)
            {
                xmlToEditTmp = (XmlToEdit)xmlToEditList[i];

                if (xmlToEditTmp.Name.Equals(button.XmlToEdit))
                {
                    button.XmlToEditItem = xmlToEditTmp.Item;
                    xmlToEdit = xmlToEditTmp;
                    break;
                }
            }
            
            if (xmlToEdit == null)
            {
                return false;
            }


            //Find Menu Button
            foreach (Menu menuButton in menuList)
            {
                if (menuButton.Action != null && menuButton.Component != null &&
                    menuButton.XmlToEditItem != null
                    &&
                    menuButton.Action.Equals(button.Action) &&
                    menuButton.Component.Equals(button.Component) &&
                    menuButton.XmlToEditItem.Equals(button.XmlToEditItem)
                    &&
                    xmlToEdit.ViewContext != null &&
                    xmlToEdit.ViewContext.Length > 0 )
                {
                    return false;
                }
            }

            menuList.Add(button);
        
            return true;
        }
    }
}
