/*
 * Removes an optional section: the container and then the target item are resolved into the
 * context, and the shared remove worker deletes it.
 */
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using System.Xml.XPath;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    class XmlxOptionalRemoveWorker
    {
        public static void xOptionalRemove(Form form, XmlToEditContext context)
        {
            // 解析容器节点
            XmlXmlToEditContainerWorker.parseContainer(context);
            // 目标节点
            XmlXmlToEditItemWorker.parseItem(context);

            XmlXmlToEditRemoveWorker.remove(form, context);
        }
    }
}
