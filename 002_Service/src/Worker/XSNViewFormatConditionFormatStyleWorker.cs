namespace BravoRo.Service.Worker
{
  using System;
  using System.Collections;
  using System.Xml;

  using BravoRo.Service.Entity;
  using BravoRo.Service.Util;

  /// <summary>
  /// Styles computed by the view: xsl:attribute name="style", whose xsl:choose/xsl:when hold the conditional formatting.
  /// </summary>
  class XSNViewFormatConditionFormatStyleWorker
  {
    public static void formatConditionFormatStyle(View view)
    {
      XmlElement root = view.Doc.DocumentElement;

      String xpath = "//" + NamespaceUtil.toFullName(view.XslPrefix, "attribute") + "[@name='style']";
      // The leading ".//" keeps the search inside the current xsl:attribute, so each style
      // collects only its own xsl:when tests.
      String whenXPath = ".//" + NamespaceUtil.toFullName(view.XslPrefix, "when");

      XmlNodeList nodeList = DOMUtil.selectNodes(root, xpath, 0, view.NsResolver);
      foreach (XmlElement styleAttribute in nodeList)
      {
        // a change of a node in a test must render the view again
        // (an xsl:attribute inside xsl:when is XSNViewFormatConditionFormatAttributeWorker's)
        XmlNodeList whenList = DOMUtil.selectNodes(styleAttribute, whenXPath, 0, view.NsResolver);
        foreach (XmlElement whenElement in whenList)
        {
          String testExpr = whenElement.GetAttribute("test");
          if (testExpr.Length > 0)
          {
            // The list is created on first use and lives on the manifest, so it collects the tests
            // of every view. Duplicate tests are kept.
            if (view.Manifest.ConditionFormatTestList == null)
            {
              view.Manifest.ConditionFormatTestList = new ArrayList();
            }
            view.Manifest.ConditionFormatTestList.Add(testExpr);
          }
        }

        // the computed style replaces the literal one, which earlier workers may have
        // extended (e.g. fonts inlined by XSNViewFormatSpanWorker): keep it in front
        XmlElement htmlElement = findParentHTMLElement(styleAttribute);
        if (htmlElement != null)
        {
          String literalStyle = htmlElement.GetAttribute("style");
          if (literalStyle.Length > 0)
          {
            // The literal style is prepended with a separating ';'. The computed declarations then
            // come later, and per CSS they override the literal ones. For example, "color:red"
            // followed by a computed "color:blue" renders blue.
            styleAttribute.PrependChild(view.Doc.CreateTextNode(literalStyle + ";"));
          }
        }
      }
    }

    /// <summary>
    /// The HTML element an xsl:attribute sets its attribute on: its nearest ancestor outside the XSL namespace.
    /// </summary>
    public static XmlElement findParentHTMLElement(XmlElement xslAttribute)
    {
      // The walk starts at the parent and passes over enclosing XSL elements such as xsl:when and
      // xsl:choose. It returns null when every ancestor is in the XSL namespace.
      XmlElement element = xslAttribute.ParentNode as XmlElement;
      while (element != null)
      {
        if (!element.NamespaceURI.Equals(JetConstant.URI_XSL))
        {
          return element;
        }
        element = element.ParentNode as XmlElement;
      }
      return null;
    }
  }
}
