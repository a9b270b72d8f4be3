using System.Xml;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
    /// <summary>
    /// Summary description for ICustomExtFunction.
    /// </summary>
    public interface ICustomExtFunction
    {
        /// <summary>
        /// One implementation can serve several functions; functionName tells which one is called.
        /// </summary>
        object RunCustomExtFunction(Form form,string functionName,XmlNode node);
    }
}
