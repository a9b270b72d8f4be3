/*
 * Replaces an XmlToEdit item by parsing the container, then the item, then the parent into the
 * context, and only then running the replace on the form.
 */
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    class XmlxReplaceReplaceWorker
    {
		//______________________________________________________________________

		public static void xReplaceReplace(Form form, XmlToEditContext context) {
			
			XmlXmlToEditContainerWorker.parseContainer(context);
			XmlXmlToEditItemWorker.parseItem(context);
			XmlXmlToEditParentWorker.parseParent(context);
			
			XmlXmlToEditReplaceWorker.replace(form, context);
	    }
    }
}
