/*
 * Delegate type taking only a Form, the same signature as XmlDocumentCompletedEventHanlder.
 */
using BravoRo.Service.Entity;

namespace BravoRo.Service
{
	public delegate void XmlDocumentReadyEventHandler(Form form);

}
