/*
 * Finds the node that an XmlToEdit item path points to. It evaluates the item XPath against the
 * context document and picks the match found through the context id list. That node is stored on
 * the context, and the total match count is returned. A missing path, no match, or no match in the
 * context each throws an ObtaLioException with its own code.
 */
namespace BravoRo.Service.Worker
{
  using System;
  using System.Xml;
  using System.Collections;

  using BravoRo.Service.Entity;
  using BravoRo.Service.Util;

  class XmlXmlToEditItemWorker
  {
    public static int parseItem(XmlToEditContext context)
    {
      XmlToEdit xmlToEdit = context.XmlToEdit;

      String item = xmlToEdit.Item;
      if (item == null || item.Length <= 0)
      {
        throw new ObtaLioException("no item", "XXEI01");
      }

      XmlElement root = context.Doc.DocumentElement;

      XmlNodeList itemList = DOMUtil.selectNodes(root, item, 0, context.NsResolver);

      if (itemList.Count <= 0)
      {
        throw new ObtaLioException("no item", "XXEI02");
      }

      ArrayList contextIdList = context.ContextIdList;

      XmlNode itemNode = XmlToEditUtil.findNodeByContextId(itemList, contextIdList);
      if (itemNode == null)
      {
        throw new ObtaLioException("item not in context", "XXEI03");
      }

      context.ItemNode = itemNode;

      return itemList.Count;
    }
  }
}
