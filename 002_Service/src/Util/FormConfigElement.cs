/*
 * Contract for a config element that parses an XmlElement, runs against a Manifest and supplies
 * client code.
 */
using System.Xml;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for FormConfigElement.
	/// </summary>
	public interface FormConfigElement
	{
		void parse(XmlElement element);

		void run(BravoRo.Service.Entity.Manifest manifest);
        
        string getClientCode();
	}
}
