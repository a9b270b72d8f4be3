/*
 * Performs an insert-after edit: the container, parent and item parsers fill the edit context in
 * that order, and the insert worker then inserts after that item.
 */
using BravoRo.Service.Entity;
using App = Microsoft.Office.Interop.InfoPath.SemiTrust;

namespace BravoRo.Service.Worker
{
    class XmlxCollectionInsertAfterWorker
    {
        public static void xCollectionInsertAfter(Form form, XmlToEditContext context)
        {
            Worker.XmlXmlToEditContainerWorker.parseContainer(context);
            Worker.XmlXmlToEditParentWorker.parseParent(context);
            Worker.XmlXmlToEditItemWorker.parseItem(context);
            Worker.XmlXmlToEditInsertWorker.insert(form, context, Worker.XmlXmlToEditInsertWorker.Insert_After);
        }
    }
}
