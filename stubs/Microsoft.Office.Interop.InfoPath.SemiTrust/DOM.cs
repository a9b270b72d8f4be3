// Stand-in for Microsoft's Microsoft.Office.Interop.InfoPath.SemiTrust interop assembly (InfoPath's object model).
// It holds the MSXML-style DOM interfaces that the project's classes (BravoRo.Service.ManagedCode: XMLNode,
// XMLDocument, XMLElement, XMLAttribute, XMLText ..., XMLNodeList, XMLDOMNamedNodeMap, XMLImplementation) implement,
// with the public members of those classes, as they write them, so that managed form code reaches them through
// these interfaces. IXMLDOMNode holds what every node class has (XmlNode and Update are ObtaLio's own, on all of them);
// each node type's interface inherits it and adds what its class has beyond it. A member whose signature names
// one of the project's types is left out, and so are the classes' Equals and GetHashCode (System.Object's).
using System.Collections;
using System.Xml;

namespace Microsoft.Office.Interop.InfoPath.SemiTrust
{
    public interface IXMLDOMNode
    {
        string xml { get; }
        string text { get; set; }
        IXMLDOMNode selectSingleNode(string queryString);
        DOMNodeList selectNodes(string queryString);
        string nodeName { get; }
        object nodeValue { get; set; }
        DOMNodeType nodeType { get; }
        string nodeTypeString { get; }
        object nodeTypedValue { get; set; }
        object dataType { get; set; }
        string prefix { get; }
        string baseName { get; }
        string namespaceURI { get; }
        IXMLDOMDocument ownerDocument { get; }
        IXMLDOMNamedNodeMap attributes { get; }
        DOMNodeList childNodes { get; }
        IXMLDOMNode firstChild { get; }
        IXMLDOMNode lastChild { get; }
        IXMLDOMNode parentNode { get; }
        IXMLDOMNode nextSibling { get; }
        IXMLDOMNode previousSibling { get; }
        IXMLDOMNode definition { get; }
        bool specified { get; }
        bool parsed { get; }
        bool hasChildNodes();
        IXMLDOMNode cloneNode(bool deep);
        IXMLDOMNode appendChild(IXMLDOMNode newChild);
        IXMLDOMNode insertBefore(IXMLDOMNode newChild, object refChild);
        IXMLDOMNode replaceChild(IXMLDOMNode newChild, IXMLDOMNode oldChild);
        IXMLDOMNode removeChild(IXMLDOMNode childNode);
        string transformNode(IXMLDOMNode stylesheet);
        void transformNodeToObject(IXMLDOMNode stylesheet, object outputObject);
        XmlNode XmlNode { get; }
        void Update(XmlNode xmlNode, XmlNamespaceManager resolver);
    }

    public interface DOMNode : IXMLDOMNode { }

    public interface IXMLDOMNodeList : IEnumerable    // as in the PIA: scripts enumerate node lists
    {
        int length { get; }
        IXMLDOMNode this[int index] { get; }
        IXMLDOMNode item(int index);
        IXMLDOMNode nextNode();
        void reset();
        /// <summary>
        /// The XmlNodeList property, like XmlNamedNodeMap and XmlImplementation further on, hands
        /// back a System.Xml object, and MSXML's interfaces have no such member.
        /// </summary>
        XmlNodeList XmlNodeList { get; }
    }
    public interface DOMNodeList : IXMLDOMNodeList { }

    public interface IXMLDOMNamedNodeMap
    {
        int length { get; }
        IXMLDOMNode this[int index] { get; }
        IXMLDOMNode getNamedItem(string name);
        IXMLDOMNode setNamedItem(IXMLDOMNode newItem);
        IXMLDOMNode removeNamedItem(string name);
        IXMLDOMNode getQualifiedItem(string baseName, string namespaceURI);
        IXMLDOMNode removeQualifiedItem(string baseName, string namespaceURI);
        IXMLDOMNode nextNode();
        void reset();
        IEnumerator GetEnumerator();
        XmlNamedNodeMap XmlNamedNodeMap { get; }
    }

    public interface IXMLDOMDocument : IXMLDOMNode
    {
        IXMLDOMDocumentType doctype { get; }
        IXMLDOMImplementation implementation { get; }
        IXMLDOMElement documentElement { get; set; }
        IXMLDOMElement createElement(string tagName);
        IXMLDOMDocumentFragment createDocumentFragment();
        IXMLDOMText createTextNode(string data);
        IXMLDOMComment createComment(string data);
        IXMLDOMCDATASection createCDATASection(string data);
        IXMLDOMProcessingInstruction createProcessingInstruction(string target, string data);
        IXMLDOMAttribute createAttribute(string name);
        IXMLDOMEntityReference createEntityReference(string name);
        IXMLDOMNode createNode(object type, string name, string namespaceURI);
        DOMNodeList getElementsByTagName(string tagName);
        IXMLDOMNode nodeFromID(string idString);
        IXMLDOMNode importNode(IXMLDOMNode node, bool deep);
        bool load(object xmlSource);
        bool loadXML(string bstrXML);
        void save(object destination);
        void abort();
        bool async { get; set; }
        /// <summary>
        /// readyState, parseError and url have setters here, while MSXML's IXMLDOMDocument exposes
        /// all three as read-only.
        /// </summary>
        int readyState { get; set; }
        IXMLDOMParseError parseError { get; set; }
        string url { get; set; }
        bool validateOnParse { get; set; }
        bool resolveExternals { get; set; }
        bool preserveWhiteSpace { get; set; }
        object onreadystatechange { get; set; }
        object ondataavailable { get; set; }
        object ontransformnode { get; set; }
        /// <summary>
        /// namespaces, schemas, validate, setProperty and getProperty are declared on
        /// IXMLDOMDocument here, while MSXML adds them only in IXMLDOMDocument2. validateNode and
        /// importNode likewise come from IXMLDOMDocument3 there.
        /// </summary>
        XMLSchemaCache namespaces { get; }
        object schemas { get; set; }
        IXMLDOMParseError validate();
        IXMLDOMParseError validateNode(IXMLDOMNode node);
        void setProperty(string name, object value);
        object getProperty(string name);
    }
    public interface IXMLDOMDocument2 : IXMLDOMDocument { }    // XMLDocument implements all three
    public interface IXMLDOMDocument3 : IXMLDOMDocument2 { }
    public interface IXMLDOMDocumentFragment : IXMLDOMNode { }
    public interface IXMLDOMDocumentType : IXMLDOMNode
    {
        string name { get; }
        IXMLDOMNamedNodeMap entities { get; }
        IXMLDOMNamedNodeMap notations { get; }
    }
    public interface IXMLDOMImplementation
    {
        bool hasFeature(string feature, string version);
        XmlImplementation XmlImplementation { get; }
    }
    /// <summary>
    /// This interface is empty here, whereas MSXML's IXMLDOMParseError carries errorCode, reason,
    /// line, linepos and srcText. Code that reads those members from parseError does not compile
    /// against this stub.
    /// </summary>
    public interface IXMLDOMParseError { }
    public interface XMLSchemaCache { }

    public interface IXMLDOMCharacterData : IXMLDOMNode
    {
        string data { get; set; }
        int length { get; }
        string substringData(int offset, int count);
        void appendData(string data);
        void insertData(int offset, string data);
        void deleteData(int offset, int count);
        void replaceData(int offset, int count, string data);
    }
    public interface IXMLDOMAttribute : IXMLDOMNode
    {
        string name { get; }
        object value { get; set; }
    }
    public interface IXMLDOMElement : IXMLDOMNode
    {
        string tagName { get; }
        object getAttribute(string name);
        void setAttribute(string name, object attr);
        void removeAttribute(string name);
        IXMLDOMAttribute getAttributeNode(string name);
        IXMLDOMAttribute setAttributeNode(IXMLDOMAttribute DOMAttribute);
        IXMLDOMAttribute removeAttributeNode(IXMLDOMAttribute DOMAttribute);
        DOMNodeList getElementsByTagName(string tagName);
        void normalize();
    }
    // XMLText, XMLComment and XMLCDATASection have IXMLDOMCharacterData's members (as in MSXML, these interfaces extend it)
    public interface IXMLDOMText : IXMLDOMCharacterData
    {
        IXMLDOMText splitText(int offset);
    }
    public interface IXMLDOMComment : IXMLDOMCharacterData { }
    public interface IXMLDOMCDATASection : IXMLDOMCharacterData
    {
        IXMLDOMText splitText(int offset);
    }
    public interface IXMLDOMProcessingInstruction : IXMLDOMNode
    {
        string target { get; }
        string data { get; set; }
    }
    public interface IXMLDOMEntityReference : IXMLDOMNode { }
    public interface IXMLDOMEntity : IXMLDOMNode
    {
        object publicId { get; }
        object systemId { get; }
        string notationName { get; }
    }
    public interface IXMLDOMNotation : IXMLDOMNode
    {
        object publicId { get; }
        object systemId { get; }
    }
}
