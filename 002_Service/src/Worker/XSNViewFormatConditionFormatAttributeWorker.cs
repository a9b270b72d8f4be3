/*
 * Rewrites conditional attributes in a view's XSL by visiting every xsl:attribute under
 * xsl:choose/xsl:when. A contentEditable attribute whose value is false becomes readonly=true, and
 * the static contentEditable on the enclosing HTML element is removed. For any contentEditable,
 * that element also gets a binding of "." when it has none. Every visited attribute's when test is
 * added to the manifest's condition-format test list.
 */
namespace BravoRo.Service.Worker
{
  using System;
  using System.Collections;
  using System.Text;
  using System.Xml;

  using BravoRo.Service.Entity;
  using BravoRo.Service.Util;

  class XSNViewFormatConditionFormatAttributeWorker
  {
    public static void formatConditionFormatAttribute(View view)
    {
      XmlElement root = view.Doc.DocumentElement;

      String xdpPrefix = view.XdPrefix;
      String bindingName = NamespaceUtil.toFullName(xdpPrefix, JetConstant.XD_binding);

      StringBuilder xpath = new StringBuilder();
      xpath.Append("//");
      xpath.Append(NamespaceUtil.toFullName(view.XslPrefix, "choose"));
      xpath.Append("/");
      xpath.Append(NamespaceUtil.toFullName(view.XslPrefix, "when"));
      xpath.Append("/");
      xpath.Append(NamespaceUtil.toFullName(view.XslPrefix, "attribute"));

      XmlNodeList nodeList = DOMUtil.selectNodes(root, xpath.ToString(), 0, view.NsResolver);
     
      foreach (XmlElement conditionalAttribute in nodeList)
      {
        String attrName = conditionalAttribute.GetAttribute("name");
        if (attrName != null && attrName.Equals("contentEditable"))
        {
          bool bRemoveContentEditable = false;
          // Example: <xsl:attribute name="contentEditable">false</xsl:attribute> becomes
          // name="readonly" with text true; a value of true is left unchanged but still gets the
          // binding below.
          if (conditionalAttribute != null
              && conditionalAttribute.InnerText != null
              && conditionalAttribute.InnerText.Trim().Equals("false"))
          {
            XmlAttribute nameAttr = conditionalAttribute.GetAttributeNode("name");
            nameAttr.Value = "readonly";
            DOMUtil.setNodeValue(conditionalAttribute, "true");
            bRemoveContentEditable = true;
          }

          XmlElement htmlElement = XSNViewFormatConditionFormatStyleWorker.findParentHTMLElement(conditionalAttribute);
          if (htmlElement != null)
          {
            String bindingValue = htmlElement.GetAttribute(bindingName);
            // GetAttribute returns an empty string for a missing attribute, so the length test is
            // what catches it.
            if (bindingValue == null || bindingValue.Length <= 0)
            {
              htmlElement.SetAttribute(bindingName, JetConstant.URI_XD, ".");
            }

            if (bRemoveContentEditable)
            {
              htmlElement.RemoveAttribute("contentEditable");
            }
          }
        }

        addConditionFormatTest(view, conditionalAttribute);
      }
    }

    private static  void addConditionFormatTest(View view, XmlElement attrElement)
    {
      // Created on first use; tests from every call accumulate in this list.
      if (view.Manifest.ConditionFormatTestList == null)
      {
        view.Manifest.ConditionFormatTestList = new ArrayList();
      }

      // The XPath matched attributes directly under xsl:when, so the parent is that when element;
      // empty tests are skipped.
      XmlElement whenElement = (XmlElement)attrElement.ParentNode;

      String testExpr = whenElement.GetAttribute("test");
      if (testExpr.Length > 0)
      {
        view.Manifest.ConditionFormatTestList.Add(testExpr);
      }
    }
  }
}
