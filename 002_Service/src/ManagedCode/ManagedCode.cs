/*
 * Adapts System.Xml objects and form state to the InfoPath SemiTrust interfaces that form code
 * calls. XMLNotation wraps an XmlNotation and answers publicId and systemId itself. It forwards
 * every other DOM member to an inner XMLNode built from the same form, notation and namespace
 * manager, and Update swaps the wrapped notation and rebuilds that inner node. XMLImplementation
 * forwards hasFeature to an XmlImplementation. UI turns Alert into a message queued on the form
 * and answers every other call with no effect or a fixed result. Error is a settable record of one
 * error's node, messages, code and type.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using InfoPath = Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.XPath;

namespace BravoRo.Service.ManagedCode
{
    /// <summary>
    /// Equality and hashing go through the wrapped XmlNode, so two wrappers built over the same
    /// XmlNotation compare equal and hash alike.
    /// </summary>
    public class XMLNotation : IDOMNode, InfoPath.DOMNode, InfoPath.IXMLDOMNotation
    {
        private Form form;
        private XmlNotation xmlNotation;
        private XmlNamespaceManager nsResolver;
        /// <summary>
        /// Inner wrapper that receives all forwarded DOM calls; it must match xmlNotation and
        /// nsResolver, which is why both the constructor and Update rebuild it right after setting
        /// them.
        /// </summary>
        private XMLNode node;

        public XMLNotation(Form frm, XmlNotation notation, XmlNamespaceManager resolver)
        {
            form=frm;
            xmlNotation=notation;
            nsResolver=resolver;
            node=new XMLNode(form, xmlNotation, resolver);
        }
        /// <summary>
        /// The cast runs before any field is assigned, so passing a node that is not an XmlNotation
        /// throws InvalidCastException and leaves the wrapper unchanged; on success, the new inner
        /// XMLNode is built from the new notation and resolver.
        /// </summary>
        public void Update(XmlNode xmlNode,XmlNamespaceManager resolver)
        {
            this.xmlNotation=(XmlNotation)xmlNode;
            this.nsResolver=resolver;
            node=new XMLNode(form, xmlNotation, resolver);
        }

        public XmlNode XmlNode
        {
            get
            {
                return xmlNotation;
            }
        }

        /// <summary>
        /// Returns null for a null notation instead of a wrapper, letting callers wrap optional
        /// nodes directly; the constructor itself does no such check.
        /// </summary>
        public static XMLNotation createXMLNotation(Form frm, XmlNotation notation, XmlNamespaceManager resolver)
        {
            if(notation!=null)
            {
                XMLNotation xmlNotation=new XMLNotation(frm, notation, resolver);
                return xmlNotation;
            } 
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Read straight from the XmlNotation, not through the inner node, and returned as object;
        /// systemId below works the same way.
        /// </summary>
        public object publicId
        {
            get
            {
                return xmlNotation.PublicId;
            }
        }

        public object systemId
        {
            get
            {
                return xmlNotation.SystemId;
            }
        }

        #region delegate to node
        /// <summary>
        /// Every member in this region forwards to the inner XMLNode, so results and exceptions
        /// come from it unchanged.
        /// </summary>
        public InfoPath.IXMLDOMNode selectSingleNode(string queryString)
        {
            return node.selectSingleNode(queryString);
        }

        public InfoPath.IXMLDOMNode cloneNode(bool deep)
        {
            return node.cloneNode(deep);
        }

        public InfoPath.IXMLDOMNode appendChild(InfoPath.IXMLDOMNode newChild)
        {
            return node.appendChild(newChild);
        }

        public InfoPath.IXMLDOMNode removeChild(InfoPath.IXMLDOMNode childNode)
        {
            return node.removeChild(childNode);
        }

        public string text
        {
            get
            {
                return node.text;
            }
            set
            {
                node.text=value;
            }
        }

        public string xml
        {
            get
            {
                return node.xml;
            }
        }

        public string nodeName
        {
            get
            {
                return node.nodeName;
            }
        }

        public string prefix
        {
            get
            {
                return node.prefix;
            }
        }

        public object nodeValue
        {
            get
            {
                return node.nodeValue;
            }
            // value+"" turns any object into a string: null becomes an empty string and other
            // values use ToString, so assigning the integer 5 stores "5".
            set
            {
                node.nodeValue=value+"";
            }
        }

        public InfoPath.IXMLDOMDocument ownerDocument
        {
            get
            {
                return node.ownerDocument;
            }
        }

        public string baseName
        {
            get
            {
                return node.baseName;
            }
        }

        public string namespaceURI
        {
            get
            {
                return node.namespaceURI;
            }
        }

        public InfoPath.IXMLDOMNamedNodeMap attributes
        {
            get
            {
                return node.attributes;
            }
        }

        public InfoPath.DOMNodeList childNodes
        {
            get
            {
                return node.childNodes;
            }
        }

        public InfoPath.IXMLDOMNode firstChild
        {
            get
            {
                return node.firstChild;
            }
        }

        public bool hasChildNodes()
        {
            return node.hasChildNodes();
        }

        public InfoPath.IXMLDOMNode lastChild
        {
            get
            {
                return node.lastChild;
            }
        }

        public InfoPath.IXMLDOMNode parentNode
        {
            get
            {
                return node.parentNode;
            }
        }

      
        public InfoPath.IXMLDOMNode nextSibling
        {
            get
            {
                return node.nextSibling;
            }
        }

        public InfoPath.IXMLDOMNode previousSibling
        {
            get
            {
                return node.previousSibling;
            }
        }
      
        public InfoPath.DOMNodeList selectNodes(string queryString)
        {
            return node.selectNodes(queryString);
        }

        public bool parsed
        {
            get
            {
                return node.parsed;
            }
        }
     
        public InfoPath.IXMLDOMNode insertBefore(InfoPath.IXMLDOMNode newChild, object refChild)
        {
            return node.insertBefore(newChild, refChild);
        }

        public InfoPath.IXMLDOMNode replaceChild(InfoPath.IXMLDOMNode newChild, InfoPath.IXMLDOMNode oldChild)
        {
            return node.replaceChild(newChild, oldChild);
        }

        public object dataType
        {
            get
            {
                return node.dataType;
            }
            set
            {
                node.dataType=value;
            }
        }

        public InfoPath.IXMLDOMNode definition
        {
            get
            {
                return node.definition;
            }
        }

        public InfoPath.DOMNodeType nodeType
        {
            get
            {
                return node.nodeType;
            }
        }

        public object nodeTypedValue
        {
            get
            {
                return node.nodeTypedValue;
            }
            set
            {
                node.nodeTypedValue=value;
            }
        }

        public string nodeTypeString
        {
            get
            {
                return node.nodeTypeString;
            }
        }

        public bool specified
        {
            get
            {
                return node.specified;
            }
        }

        public string transformNode(InfoPath.IXMLDOMNode stylesheet)
        {
            return node.transformNode(stylesheet);
        }

        public void transformNodeToObject(InfoPath.IXMLDOMNode stylesheet, object outputObject)
        {
            node.transformNodeToObject(stylesheet, outputObject);
        }
        #endregion

        /// <summary>
        /// Returns true when obj is any IDOMNode, not only an XMLNotation, whose XmlNode equals
        /// this one; XmlNode does not override Equals, so this compares the identity of the
        /// underlying node. Anything that is not an IDOMNode, including null, gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj is IDOMNode)
            {
                IDOMNode node=(IDOMNode)obj;
                if(node.XmlNode.Equals(this.XmlNode))
                {
                    return true;
                } else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Hashes the underlying XmlNode so that objects Equals treats as equal also hash equal,
        /// which keeps Hashtable and dictionary lookups consistent.
        /// </summary>
        public override int GetHashCode()
        {
            return this.XmlNode.GetHashCode();
        }
    }

    /// <summary>
    /// Keeps the form passed in alongside the XmlImplementation; only hasFeature is implemented, by
    /// forwarding.
    /// </summary>
    public class XMLImplementation : InfoPath.IXMLDOMImplementation
    {
        private Form form;
        private XmlImplementation xmlImplementation;
        public XMLImplementation(Form frm, XmlImplementation implementation)
        {
            form=frm;
            xmlImplementation=implementation;
        }
        public XmlImplementation XmlImplementation
        {
            get
            {
                return xmlImplementation;
            }
        }
        /// <summary>
        /// Returns null for a null implementation, matching createXMLNotation.
        /// </summary>
        public static XMLImplementation createXMLImplementation(Form frm, XmlImplementation implementation)
        {
            if(implementation!=null)
            {
                XMLImplementation xmlImplementation=new XMLImplementation(frm, implementation);
                return xmlImplementation;
            } 
            else
            {
                return null;
            }
        }
        #region IDOMImplementation_Members
        public bool hasFeature(string feature, string version)
        {
            return xmlImplementation.HasFeature(feature, version);
        }
        #endregion
    }

    /// <summary>
    /// Only Alert has an effect; the other members ignore their arguments and show nothing.
    /// </summary>
    public class UI: UIObject, InfoPath.UI2, InfoPath.UI
    {
        private Form form;

        /// <summary>
        /// Keeps the form so Alert can read DisableAction and write ModalMessageList.
        /// </summary>
        public UI(Form form)
        {
            this.form=form;
        }

        #region IUI Members

        /// <summary>
        /// When form.DisableAction is true the message is dropped; otherwise it is appended to
        /// form.ModalMessageList, so several alerts in one run accumulate in call order rather than
        /// being shown here.
        /// </summary>
        public void Alert(string bstrAlertString)
        {
            if(form.DisableAction)
            {
                return;
            }
            form.ModalMessageList.Add(bstrAlertString);
        }

        public void ShowMailItem(string bstrTo, string bstrCC, string bstrBCC, string bstrSubject, string bstrBody)
        {
        }

        /// <summary>
        /// Shows no dialog and returns null, so any caller using the result gets null.
        /// </summary>
        public object ShowModalDialog(string bstrName, object varArguments, object varHeight, object varWidth, object varTop, object varLeft)
        {
            return null;
        }

        public void ShowSignatureDialog()
        {
        }

        /// <summary>
        /// Always answers xdCancel whatever the prompt and buttons, so form code that branches on
        /// the choice takes its cancel path.
        /// </summary>
        public InfoPath.XdConfirmChoice Confirm(string bstrPrompt, InfoPath.XdConfirmButtons lButtons)
        {
            return InfoPath.XdConfirmChoice.xdCancel;
        }

        public void SetSaveAsDialogFileName(string bstrFileName)
        {
        }

        public void SetSaveAsDialogLocation(string bstrLocation)
        {
        }

        #endregion
    }
    /// <summary>
    /// Plain record of one error; each property is stored as given with no validation, and Node,
    /// the messages and ConditionName start null while ErrorCode starts at 0.
    /// </summary>
    public class Error : ErrorObject, InfoPath.Error
    {
        private InfoPath.IXMLDOMNode node;
        private object conditionName;
        private string shortErrorMessage;
        private string detailedErrorMessage;
        private int errorCode;
        private string errorType;

        public InfoPath.IXMLDOMNode Node
        {
            get
            {
                return node;
            }
            set
            {
                node=value;
            }
        }

        public string ShortErrorMessage
        {
            get
            {
                return shortErrorMessage;
            }
            set
            {
                shortErrorMessage=value;
            }
        }

        public object ConditionName
        {
            get
            {
                return conditionName;
            }
            set
            {
                conditionName=value;
            }
        }

        public string DetailedErrorMessage
        {
            get
            {
                return detailedErrorMessage;
            }
            set
            {
                detailedErrorMessage=value;
            }
        }

        public int ErrorCode
        {
            get
            {
                return errorCode;
            }
            set
            {
                errorCode=value;
            }
        }

        public string ErrorType
        {
            get
            {
                return errorType;
            }
            set
            {
                errorType=value;
            }
        }

        /// <summary>
        /// Static but neither const nor readonly, so these strings are shared by all code in the
        /// process and any assignment changes them for every reader.
        /// </summary>
        public static string modeless="modeless";
        public static string modal="modal";
    }
}
