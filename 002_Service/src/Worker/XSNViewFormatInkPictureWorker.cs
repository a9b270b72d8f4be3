/*
 * Converts ink-picture objects in a view's HTML into img elements. It handles each object element
 * with the given classid whose style has a positive width and height. The element is renamed to
 * img, moved into a new div appended to its parent, and given a light border and a size 2px larger
 * than its style. If it has a background picture, a background img goes first in the div, and the
 * ink image is pulled left over it with a negative margin. Objects without a usable size are left
 * unchanged.
 */
namespace BravoRo.Service.Worker
{
  using System;
  using System.Xml;

  using BravoRo.Service.Entity;
  using BravoRo.Service.Util;

  class XSNViewFormatInkPictureWorker
  {
    private static char[] SplitStyleChars = {';'};
    private static char[] SplitRuleChars = {':'};

    public static void formatInkPicture(View view)
    {
      String xdpPrefix = view.XdPrefix;
      String backgroundPictrueName = NamespaceUtil.toFullName(xdpPrefix, "backgroundPicture");

      XmlElement root = view.Doc.DocumentElement;
      XmlNodeList inkPictures = root.SelectNodes("//object[@classid='clsid:04a1e553-fe36-4fde-865e-344194e69424']");
      foreach (XmlElement inkPicture in inkPictures)
      {
        String style = inkPicture.GetAttribute("style");

        int[] styleSize = parseStyleSize(style);
        if (styleSize != null)
        {
          // Renaming returns a new element, so the code below works on that element and its
          // parent.
          XmlElement ink = DOMUtil.renameElementName(inkPicture, "img");

          XmlElement spanElement = (XmlElement)ink.ParentNode;

          spanElement.RemoveChild(ink);

          XmlElement div = view.Doc.CreateElement("div");
          spanElement.AppendChild(div);

          bool hasBackground = false;

          String bgUrl = ink.GetAttribute(backgroundPictrueName);
          if (bgUrl != null && bgUrl.Length > 0)
          {
            XmlElement backgroundElement = view.Doc.CreateElement("img");
            backgroundElement.SetAttribute("isBackground", "true");
            backgroundElement.SetAttribute("src", bgUrl);

            if (style != null && style.Length > 0)
            {
              // The background keeps the exact style size, with small vertical margins.
              backgroundElement.SetAttribute("style", "width:" + styleSize[0] + "px" + ";height:" + styleSize[1] + "px" + ";margin-top:-2px" + ";margin-bottom:3px" + ";");
            }

            div.AppendChild(backgroundElement);

            hasBackground = true;
          }

          // Example: style "width:100px;height:50px" gives 102 by 52, room for the 1px border on
          // each side, and margin-left:-102px when a background exists, so the ink overlays it.
          int width = styleSize[0] + 2;
          int height = ((int)styleSize[1]) + 2;

          String style1 = ";border:#dcdcdc 1px solid;background-color:transparent;width:" + width + "px" + ";height:" + height + "px" + ";";
          if (hasBackground)
          {
            style1 += "margin-left:-" + width + "px" + ";";
          }

          ink.SetAttribute("style", style1);
          ink.RemoveAttribute("class");
          ink.SetAttribute("alt", "Click here to edit ink picture");

          div.AppendChild(ink);
        }
      }
    }

    private static int[] parseStyleSize(String style)
    {
      int width = -1;
      int height = -1;

      // Rules are separated by semicolons and split on colons; a rule without exactly one colon is
      // ignored, names and values are lowercased and px removed, and a failed parse sets that
      // dimension to 0.
      String[] rules = style.Split(SplitStyleChars);
      foreach (String rule in rules)
      {
        String[] ruleNV = rule.Split(SplitRuleChars);
        if (ruleNV.Length == 2)
        {
          String name = ruleNV[0].Trim().ToLower();
          String value = ruleNV[1].Trim().ToLower().Replace("px", "");
          if (name.Equals("width"))
          {
            int.TryParse(value, out width);
          }
          if (name.Equals("height"))
          {
            int.TryParse(value, out height);
          }
        }
      }

      // Both sizes must be positive, otherwise null tells the caller to skip the element; a
      // missing dimension stays at -1.
      if (width > 0 && height > 0)
      {
        int[] results = {width, height};
        return results;
      }

      return null;
    }
  }
}
