/*
 * A plain holder pairing a match path string with a reflected MethodInfo; its properties only read
 * and write the two backing fields.
 */
using System.Xml.XPath;
using System.Web;
using System.Web.UI.WebControls;
using System.Drawing.Text;
using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Reflection;
using System.Security.Principal;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util {
    /// <summary>
    /// proxy code method
    /// </summary>
    internal class ProxyCodeMethod
    {
        private string matchPath;
        private MethodInfo method;

        public string MatchPath
        {
            get { return matchPath; }
            set { matchPath = value; }
        }

        public MethodInfo Method
        {
            get { return method; }
            set { method = value; }
        }
    }

}
