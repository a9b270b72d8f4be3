/*
 * Carries the context of an InfoPath document action to script handlers: the XDocument and the
 * node that raised the action, both fixed at construction, plus a ReturnStatus that the handler
 * may set. ReturnStatus starts as false, the bool default, until a handler changes it.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.Office.Interop.InfoPath.SemiTrust;

namespace BravoRo.Service.ManagedCode
{
    public class DocActionEvent : Microsoft.Office.Interop.InfoPath.SemiTrust.DocActionEvent
    {
        private XDocument xDocument;
        private bool returnStatus;
        private IXMLDOMNode source;


        public DocActionEvent(XDocument xDoc, IXMLDOMNode sourceNode)
        {
            xDocument = xDoc;
            source = sourceNode;
        }

        public XDocument XDocument
        {
            get
            {
                return xDocument;
            }
        }

        public bool ReturnStatus
        {
            get
            {
                return returnStatus;
            }
            set
            {
                returnStatus = value;
            }
        }

        public IXMLDOMNode Source
        {
            get
            {
                return source;
            }

        }
    }
}
