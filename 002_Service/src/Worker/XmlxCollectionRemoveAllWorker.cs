/*
 * Runs two steps on one XmlToEditContext: parseContainer first, then removeAll with the form. That
 * order lets removeAll see what parseContainer writes into the context.
 */
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.Manager;

using BravoRo.Service.XPath;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Summary description for XmlxCollectionRemoveAllWorker.
	/// </summary>
	internal class XmlxCollectionRemoveAllWorker
	{
		public static void xCollectionRemoveAll(Form form,
			XmlToEditContext context)
		{
			XmlXmlToEditContainerWorker.parseContainer(context);
            XmlXmlToEditRemoveWorker.removeAll(form, context);
		}
	}
}
