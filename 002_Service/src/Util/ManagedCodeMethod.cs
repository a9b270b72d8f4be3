/*
 * Holds a reflected MethodInfo together with an InfoPath event handler attribute as plain
 * read/write properties with no validation, so either may be null.
 */
namespace BravoRo.Service.Util
{
    using Microsoft.Office.Interop.InfoPath.SemiTrust;
    using System.Reflection;

    internal class ManagedCodeMethod
    {
        private InfoPathEventHandlerAttribute eventAttr;
        private MethodInfo method;

        public InfoPathEventHandlerAttribute EventAttr
        {
            get { return this.eventAttr; }
            set { this.eventAttr = value; }
        }
        public MethodInfo Method
        {
            get { return this.method; }
            set { this.method = value; }
        }
    }
}
