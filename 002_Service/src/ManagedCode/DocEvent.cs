/*
 * Wraps a semi-trust XDocument in the library's DocEvent type, so code expecting that type can
 * reach the document. The document is set once in the constructor and exposed read-only.
 */
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.Util;
using BravoRo.Service.ManagedCode;


namespace BravoRo.Service.ManagedCode
{
    public class DocEvent : Microsoft.Office.Interop.InfoPath.SemiTrust.DocEvent
    {
        private Microsoft.Office.Interop.InfoPath.SemiTrust.XDocument xDocument;
        public DocEvent(Microsoft.Office.Interop.InfoPath.SemiTrust.XDocument xDoc)
        {
            this.xDocument = xDoc;

        }

        public Microsoft.Office.Interop.InfoPath.SemiTrust.XDocument XDocument
        {
            get
            {
                return xDocument;
            }
        }


    }
}
