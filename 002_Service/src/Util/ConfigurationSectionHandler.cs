/*
 * Reads a configuration section as name/value pairs by delegating to NameValueSectionHandler and
 * returning its NameValueCollection.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Xml;

namespace BravoRo.Service.Util
{
	public class ConfigurationSectionHandler: IConfigurationSectionHandler
	{
		public ConfigurationSectionHandler()
		{

		}
		/// <summary>
		/// Passing parent through lets the collection build on the parent configuration's values.
		/// </summary>
		public object Create(
			object parent,
			object configContext,
			XmlNode section)
		{
			NameValueSectionHandler handler =  new NameValueSectionHandler();
			NameValueCollection rs = (NameValueCollection) handler.Create(parent, configContext, section);
			return rs;
		}
	}
}
