/*
 * Holds the name and key attributes read from one XML configuration element; GetAttribute yields
 * an empty string for an absent attribute, and both values can be replaced later through the
 * properties.
 */
using System.Xml;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for FormConfigCustomWebServiceUrl.
	/// </summary>
	public class FormConfigCustomWebServiceUrl
	{
    private string name;
    private string key;

    public FormConfigCustomWebServiceUrl(XmlElement element)
    {
      name = element.GetAttribute("name");
      key = element.GetAttribute("key");
    }

    public string Name
    {
      get
      {
        return name;
      }
      set
      {
        name = value;
      }
    }

    public string Key
    {
      get
      {
        return key;
      }
      set
      {
        key = value;
      }
    }
	}
}
