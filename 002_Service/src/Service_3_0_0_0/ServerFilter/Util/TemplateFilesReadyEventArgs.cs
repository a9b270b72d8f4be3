/*
 * Delegate type for handlers that receive a Manifest and return nothing.
 */
using BravoRo.Service.Entity;

namespace BravoRo.Service
{
	public delegate void TemplateFilesReadyEventHandler(Manifest manifest);

}
