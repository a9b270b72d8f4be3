/*
 * Inserts an optional section by resolving the context's container, then its parent, then
 * inserting at the Insert_First position.
 */
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	internal class XmlxOptionalInsertWorker
	{
		public static void xOptionalInsert(Form form, XmlToEditContext context)
		{
			XmlXmlToEditContainerWorker.parseContainer(context);

			XmlXmlToEditParentWorker.parseParent(context);
	
			XmlXmlToEditInsertWorker.insert(form, context, 
					XmlXmlToEditInsertWorker.Insert_First);
		}
	}
}
