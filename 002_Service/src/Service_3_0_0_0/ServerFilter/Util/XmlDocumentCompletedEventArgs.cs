/*
 * Delegate type for handlers called with one Form and returning nothing.
 */
using BravoRo.Service.Entity;

namespace BravoRo.Service
{
	public delegate void XmlDocumentCompletedEventHanlder(Form form);

}
