/*
 * Handles a removal for an XmlToEditContext by running three workers in order on the same context:
 * container parsing, item parsing, then removal.
 */
using System.Xml.XPath;
using BravoRo.Service.Util;
using MSouce = Microsoft.Office.Interop;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
    internal class XmlxCollectionRemoveWorker
    {
       public static void xCollectionRemove(Form form, XmlToEditContext context)
        {
            XmlXmlToEditContainerWorker.parseContainer(context);
            XmlXmlToEditItemWorker.parseItem(context);
            XmlXmlToEditRemoveWorker.remove(form, context);
        }
    
    }
}
