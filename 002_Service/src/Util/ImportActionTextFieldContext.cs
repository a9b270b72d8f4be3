/*
 * Merges one field from an imported document into the same field of the form's main document. The
 * constructor looks up an import action that has concatenate settings, if there is one. doMerge
 * then drops blank merge nodes when so configured. It either appends the first merge value to the
 * first main node's value, or creates the attribute or element in the main document when the field
 * is missing there. Only the first node of each list is used.
 */
using System;
using System.Collections;
using System.Xml;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
  /// <summary>
  /// Summary description for ImportActionTextFieldContext.
  /// </summary>
  public class ImportActionTextFieldContext
  {
    Form _form;
    ImportAction _importAction;
    ArrayList _mainItemNodeList;
    ArrayList _mergeItemNodeList;
    NamespaceResolver _mainNsResolver;
    NamespaceResolver _mergeNsResolver;
    /// <summary>
    /// Must be assigned before doMerge to take effect. When null, the insert location is found by
    /// path in the form document.
    /// </summary>
    public XmlNode mainContextNode;
    public ArrayList MainItemNodeList
    {
      get
      {
        return _mainItemNodeList;
      }
    }
    public ArrayList MergeItemNodeList
    {
      get
      {
        return _mergeItemNodeList;
      }
    }

    /// <summary>
    /// Falls back to a null import action, meaning default concatenation, when the manifest has no
    /// import source or the matching action has no concatenate settings.
    /// </summary>
    public ImportActionTextFieldContext(Form form, XmlToEdit xmlToEdit, XmlNodeList mainItemNodeList,
      XmlNodeList mergeItemNodeList, NamespaceResolver mergeNsResolver)
    {
      if (form.Manifest.ImportParameters != null
        && form.Manifest.ImportParameters.ImportSource != null)
      {  
        ImportAction importAction = form.Manifest.ImportParameters.ImportSource.findImportAction(xmlToEdit);
        if (importAction != null && importAction.concatenate != null)
        {
          init(form, importAction, mainItemNodeList, mergeItemNodeList, mergeNsResolver);
          return;
        }
      }
      init(form, null, mainItemNodeList, mergeItemNodeList, mergeNsResolver); 
    }

    public ImportActionTextFieldContext(Form form, ImportAction importAction, XmlNodeList mainItemNodeList,
      XmlNodeList mergeItemNodeList, NamespaceResolver mergeNsResolver)
    {
      init(form, importAction, mainItemNodeList, mergeItemNodeList, mergeNsResolver);
    }

    private void init(Form form, ImportAction importAction, XmlNodeList mainItemNodeList,
      XmlNodeList mergeItemNodeList, NamespaceResolver mergeNsResolver)
    {
      _form = form;
      _importAction = importAction;
      // Held as ArrayLists so that filter can remove entries from the merge list.
      _mainItemNodeList = DOMUtil.toArrayList(mainItemNodeList);
      _mergeItemNodeList = DOMUtil.toArrayList(mergeItemNodeList);
      _mainNsResolver = form.XmlNsResolver;
      _mergeNsResolver = mergeNsResolver;
    }

    public void doMerge()
    {
      filter();
      merge();
    }

    /// <summary>
    /// Applies only when ignoreBlankFields is "1". Merge nodes whose text is empty or whitespace
    /// are removed in a second pass, since removing inside the foreach would break the enumeration.
    /// </summary>
    private void filter()
    {
      if (_importAction != null && _importAction.concatenate != null
        && _importAction.concatenate.ignoreBlankFields!=null
        && _importAction.concatenate.ignoreBlankFields.Equals("1"))
      {
        ArrayList removeList = new ArrayList();
        foreach(XmlNode node in _mergeItemNodeList)
        {
          if (node.InnerText.Trim().Length <= 0)
            removeList.Add(node);
        }
        foreach(XmlNode removeNode in removeList)
          _mergeItemNodeList.Remove(removeNode);
      }
    }

    /// <summary>
    /// Called from merge only when an import action exists. Without a separatorType, the values are
    /// joined with nothing.
    /// </summary>
    private string getSeparator()
    {
      if (_importAction.concatenate.separatorType != null)
      {
        return ImportActionUtil.getSeparatorValue(_importAction.concatenate.separator, _importAction.concatenate.separatorType);
      }
      else
      {
        return "";
      }
    }

    /// <summary>
    /// Returns an empty prefix when there is no action, when the prefix is blank, or when no
    /// prefixType is set. Otherwise the prefix can depend on the merge node.
    /// </summary>
    private string getPrefix(XmlNode mergeItemNode)
    {
      if (_importAction != null
        && _importAction.concatenate.prefix != null
        && _importAction.concatenate.prefix.Trim().Length > 0
        && _importAction.concatenate.prefixType != null)
      {
        return ImportActionUtil.getPrefixValue(_importAction.concatenate.prefix, _importAction.concatenate.prefixType, mergeItemNode, _mergeNsResolver);
      }
      else
      {
        return "";
      }
    }

    private void merge()
    {
      if (_mainItemNodeList.Count > 0 && _mergeItemNodeList.Count > 0)
      {
        XmlNode mainNode = _mainItemNodeList[0] as XmlNode;
        XmlNode mergeNode = _mergeItemNodeList[0] as XmlNode;
        if (_importAction != null)
        {
          string separator = getSeparator();
          string prefix = getPrefix(mergeNode);
          string mainValue = DOMUtil.getNodeValue(mainNode);
          // The separator is added only when the main value is non-empty. With separator ", " and
          // prefix "x:", main "A" and merge "B" give "A, x:B", while an empty main value gives
          // "x:B".
          if (mainValue.Length > 0)
          {
            mainValue = mainValue + separator + prefix + DOMUtil.getNodeValue(mergeNode);
          }
          else
          {
            mainValue = prefix + DOMUtil.getNodeValue(mergeNode);
          }
          DOMUtil.setNodeValue(mainNode, mainValue);
        }
        else
        {
          // Without an import action the default separator is always inserted, even when the main
          // value is empty.
          string mainValue = DOMUtil.getNodeValue(mainNode);
          mainValue = mainValue + ImportActionUtil.DefaultSeparator + DOMUtil.getNodeValue(mergeNode);
          DOMUtil.setNodeValue(mainNode, mainValue);
        }
      }
      // When the main document has no matching node, the first merge node is copied into it. The
      // action's isAttribute flag decides between attribute and element, or the node's own type
      // when there is no action.
      if (_mainItemNodeList.Count <= 0 && _mergeItemNodeList.Count > 0)
      {
        if (_importAction != null ? _importAction.concatenate.isAttribute : _mergeItemNodeList[0] is XmlAttribute)
        {
          XmlAttribute attrMergeNode = _mergeItemNodeList[0] as XmlAttribute;
          if (this.mainContextNode != null)
          {
            XmlElement oweElement = mainContextNode as XmlElement;
            oweElement.SetAttribute(attrMergeNode.LocalName, attrMergeNode.NamespaceURI,
              getPrefix(attrMergeNode) + attrMergeNode.Value);
          }
          else
          {
            // The attribute's owner element is located in the form document by the same path; if
            // it is absent, nothing is added.
            string ownerElementSXPath = DOMUtil.getElementPath(attrMergeNode.OwnerElement);
            XmlElement oweElement = DOMUtil.selectANode(_form.XmlDoc, ownerElementSXPath, _form.XmlNsResolver) as XmlElement;
            if (oweElement != null)
              oweElement.SetAttribute(attrMergeNode.LocalName, attrMergeNode.NamespaceURI,
                getPrefix(attrMergeNode) + attrMergeNode.Value);
          }
        }
        else
        {
          XmlElement elementMergeNode = _mergeItemNodeList[0] as XmlElement;
          XmlElement insertPointElement = null;
          if (this.mainContextNode != null)
          {
            insertPointElement = mainContextNode as XmlElement;
          }
          else
          {
            string elementPath = DOMUtil.getElementPath(elementMergeNode);
            XmlElement existingElement = DOMUtil.selectANode(_form.XmlDoc, elementPath, _form.XmlNsResolver) as XmlElement;
            // When the element already exists at its path, insertPointElement stays null and
            // nothing is inserted. Otherwise the parent path (the text before the last "/")
            // becomes the insert point.
            if (existingElement == null)
            {
              string parentPath = elementPath.Substring(0, (elementPath.LastIndexOf("/")));            
              insertPointElement = DOMUtil.selectANode(_form.XmlDoc, parentPath, _form.XmlNsResolver) as XmlElement;
            }
          }
          if (insertPointElement != null)
          {
            // The clone's value is reset to the prefix plus the source value.
            XmlElement newElement = CloneUtil.cloneElement(_form.XmlDoc, elementMergeNode);
            DOMUtil.setNodeValue(newElement, getPrefix(elementMergeNode) + DOMUtil.getNodeValue(elementMergeNode));
            bool notFound = true;
            // The new element goes before the first child element that the schema allows it to
            // precede, which keeps schema order. If no child qualifies, it is appended only when
            // the schema permits; otherwise it is dropped.
            foreach(XmlNode childNode in insertPointElement.ChildNodes)
            {
              if (childNode is XmlElement 
                && SchemaUtil.canInsertBefore(_form, insertPointElement, newElement, childNode as XmlElement))
              {
                insertPointElement.InsertBefore(newElement, childNode);
                notFound = false;
                break;
              }
            }
            if (notFound && SchemaUtil.canAppendChild(_form, insertPointElement, newElement))
            {
              insertPointElement.AppendChild(newElement);
            }
          }  
        }
      }    
    }

  }
}
