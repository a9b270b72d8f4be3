/*
 * Inserts a new collection item before the current one. The container, parent and item nodes are
 * resolved into the shared context in that order, and then the shared insert worker runs in
 * Insert_Before mode.
 */
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using System.Web.SessionState;
using System.Xml.XPath;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.Manager;

namespace BravoRo.Service.Worker
{
    class XmlxCollectionInsertBeforeWorker
    {

        public static void xCollectionInsertBefore(Form form, XmlToEditContext context)
        {
            // 解析容器节点
            XmlXmlToEditContainerWorker.parseContainer(context);
            XmlXmlToEditParentWorker.parseParent(context);
            XmlXmlToEditItemWorker.parseItem(context);


            // 插入节点
            XmlXmlToEditInsertWorker.insert(form, context, XmlXmlToEditInsertWorker.Insert_Before);
        }
    }
}
