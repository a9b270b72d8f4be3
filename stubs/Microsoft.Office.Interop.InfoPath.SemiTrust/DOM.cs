// Stand-in for Microsoft's Microsoft.Office.Interop.InfoPath.SemiTrust interop assembly (InfoPath's object model).
// It holds only the types and members this project uses: the MSXML-style DOM interfaces.
// The project implements these interfaces; it calls only IXMLDOMNode.xml through them.
// text, selectSingleNode and IXMLDOMDocument : IXMLDOMNode are there for managed form code, which reads and writes the form's DOM.
namespace Microsoft.Office.Interop.InfoPath.SemiTrust
{
    public interface IXMLDOMNode
    {
        string xml { get; }
        string text { get; set; }
        IXMLDOMNode selectSingleNode(string queryString);
    }

    public interface DOMNode : IXMLDOMNode { }

    public interface DOMNodeList { }
    public interface IXMLDOMNodeList : System.Collections.IEnumerable { }    // as in the PIA: scripts enumerate node lists
    public interface IXMLDOMNamedNodeMap { }

    public interface IXMLDOMDocument : IXMLDOMNode { }
    public interface IXMLDOMDocument2 { }
    public interface IXMLDOMDocument3 { }
    public interface IXMLDOMDocumentFragment { }
    public interface IXMLDOMDocumentType { }
    public interface IXMLDOMImplementation { }
    public interface IXMLDOMParseError { }
    public interface XMLSchemaCache { }

    public interface IXMLDOMCharacterData { }
    public interface IXMLDOMAttribute { }
    public interface IXMLDOMElement { }
    public interface IXMLDOMText { }
    public interface IXMLDOMComment { }
    public interface IXMLDOMCDATASection { }
    public interface IXMLDOMProcessingInstruction { }
    public interface IXMLDOMEntityReference { }
    public interface IXMLDOMEntity { }
    public interface IXMLDOMNotation { }
}
