/*
 * Copies XML elements from one document into another by rebuilding them with the target document's
 * factory methods, since nodes from another document cannot be appended directly. cloneElement and
 * cloneNsElement recurse through child elements. They copy text only for elements that have no
 * child elements, so mixed content loses its text. copyChildren empties a target element first and
 * refills it from a source element.
 */
using System;
using System.Xml;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
  /// <summary>
  /// Summary description for CloneUtil.
  /// </summary>
  internal class CloneUtil
  {
    /// <summary>
    /// Existing children of targetElement are removed first, so the result mirrors the source.
    /// Unlike cloneElement, direct text children are copied here even when elements are also
    /// present, while other node types such as comments are dropped.
    /// </summary>
    public static void copyChildren(XmlDocument targetDoc, XmlElement targetElement, XmlElement sourceElement)
    {
      DOMUtil.removeChildNodes(targetElement);
      foreach(XmlNode childNode in sourceElement.ChildNodes)
      {
        if (childNode is XmlElement)
        {
          XmlElement sourceChildElement = childNode as XmlElement;
          XmlElement cloneChildElement = cloneElement(targetDoc, sourceChildElement);
          targetElement.AppendChild(cloneChildElement);
        }
        else if (childNode is XmlText)
        {
          XmlText textNode = childNode as XmlText;
          XmlText newTextNode = targetDoc.CreateTextNode(textNode.Value);
          targetElement.AppendChild(newTextNode);
        }
      }
    }

    /// <summary>
    /// Create a copy of the element in the target document.
    /// </summary>
    public static XmlElement cloneElement(XmlDocument targetDoc, XmlElement element)
    {
      XmlElement newElement = targetDoc.CreateElement(element.Name, element.NamespaceURI);
      foreach(XmlAttribute attribute in element.Attributes)
      {
        XmlAttribute newAttribute = targetDoc.CreateAttribute(attribute.Name, attribute.NamespaceURI);
        newAttribute.Value = attribute.Value;
        newElement.SetAttributeNode(newAttribute);
        // An attribute with the "xsi" prefix also adds an xmlns:xsi declaration to the new
        // element, so the prefix stays bound in the target document.
        string prefix = attribute.Prefix;
        if (prefix != null && prefix.Equals("xsi"))
        {  
          XmlAttribute xmlns = targetDoc.CreateAttribute("xmlns:xsi", JetConstant.URI_XMLNS);
          xmlns.Value = JetConstant.URI_XSI;
          newElement.SetAttributeNode(xmlns); 
        }
      }
      
      bool elementFound = false;            
      foreach(XmlNode childNode in element.ChildNodes)
      {
        if (childNode is XmlElement)
        {
          newElement.AppendChild(cloneElement(targetDoc, (XmlElement) childNode));
          elementFound = true;
        }
        // Processing instructions keep their order among the cloned child elements. Comments,
        // CDATA and whitespace nodes are not copied.
        if (childNode is XmlProcessingInstruction)
        {
          XmlProcessingInstruction pi = (XmlProcessingInstruction) childNode;          
          XmlProcessingInstruction newPi = targetDoc.CreateProcessingInstruction(pi.Target, pi.Data);
          newElement.AppendChild(newPi);
        }
      }
      // Text is copied only when no child element exists, so <a>x<b/>y</a> comes back as
      // <a><b/></a>.
      if (!elementFound)
      {
        foreach(XmlNode childNode in element.ChildNodes)
        {
          if (childNode is XmlText)
          {
            XmlText textNode = (XmlText) childNode;
            XmlText newTextNode = targetDoc.CreateTextNode(textNode.Value);
            newElement.AppendChild(newTextNode);
          }
        }
      }              
      return newElement;
    }

    /// <summary>
    /// Create a copy of the element in the target document, in the given namespace.
    /// </summary>
    public static XmlElement cloneNsElement(XmlDocument targetDoc, XmlElement element, string prefix, string ns)
    {
      // Each cloned element, descendants included, is moved into the given prefix and namespace
      // while keeping its local name. Attributes keep their own names and namespaces, and
      // processing instructions are not copied.
      XmlElement newElement = targetDoc.CreateElement(prefix, element.LocalName, ns);
      foreach(XmlAttribute attribute in element.Attributes)
      {
        XmlAttribute newAttribute = targetDoc.CreateAttribute(attribute.Name, attribute.NamespaceURI);
        newAttribute.Value = attribute.Value;
        newElement.SetAttributeNode(newAttribute);
      }            
      bool elementFound = false;
      foreach(XmlNode childNode in element.ChildNodes)
      {
        if (childNode is XmlElement)
        {
          newElement.AppendChild(cloneNsElement(targetDoc, (XmlElement) childNode, prefix, ns));
          elementFound = true;
        }
      }
      if (!elementFound)
      {
        foreach(XmlNode childNode in element.ChildNodes)
        {
          if (childNode is XmlText)
          {
            XmlText textNode = (XmlText) childNode;
            XmlText newTextNode = targetDoc.CreateTextNode(textNode.Value);
            newElement.AppendChild(newTextNode);
          }
        }
      }              
      return newElement;
    }
  }
}
