// Stand-in for Microsoft's Microsoft.Office.Interop.InfoPath.SemiTrust interop assembly (InfoPath's object model).
// It holds only the types and members this project uses. The project implements these interfaces
// (classes in BravoRo.Service.ManagedCode) and calls no member through them; the few members declared
// are those managed form code uses (the DOM, an event's site, reporting an error, the return status).
// Some edges run opposite to the real PIA (_XDocument2 : XDocument, Window2 : WindowObject,
// TaskPaneObject : TaskPane) because the project's classes are declared against these shapes.
namespace Microsoft.Office.Interop.InfoPath.SemiTrust
{
    // Document and application
    public interface XDocument
    {
        IXMLDOMDocument DOM { get; }
    }
    public interface _XDocument2 : XDocument { }
    public interface XDocumentsCollection { }
    public interface Application { }
    public interface _Application2 { }
    public interface WindowObject { }
    public interface Window2 : WindowObject { }
    public interface WindowsCollection { }

    // User interface and views
    public interface UIObject { }
    public interface UI { }
    public interface UI2 { }
    public interface ViewObject { }
    public interface View { }
    public interface ViewInfoObject { }
    public interface ViewInfo { }
    public interface ViewInfosCollection { }
    public interface ViewInfos { }
    public interface XMLNodesCollection { }
    public interface TaskPane { }
    public interface TaskPaneObject : TaskPane { }
    public interface TaskPanesCollection { }
    public interface TaskPanes { }
    public interface MailEnvelopeObject { }
    public interface MailEnvelope { }

    // Solution, utilities, user, errors
    public interface SolutionObject { }
    public interface Solution { }
    public interface UtilObject { }
    public interface Util { }
    public interface DateObject { }
    public interface Date { }
    public interface MathObject { }
    public interface IPMath { }
    public interface UserObject { }
    public interface User { }
    public interface ErrorObject { }
    public interface Error { }
    public interface ErrorsCollection { }
    public interface SignedDataBlocksCollection { }

    // Data objects and adapters
    public interface DataObject { }
    public interface DataObjectsCollection { }
    public interface DataObjects { }
    public interface DataAdaptersCollection { }
    public interface DataAdapters { }
    public interface ADOAdapterObject { }
    public interface ADOAdapter2 { }
    public interface ADOAdapter { }
    public interface XMLFileAdapterObject { }
    public interface XMLFileAdapter2 { }
    public interface WebServiceAdapterObject { }
    public interface WebServiceAdapter2 { }
    public interface WebServiceAdapter { }
    public interface SharepointListAdapterObject { }
    public interface EmailAdapterObject { }
    public interface EmailAdapter { }
    public interface DAVAdapterObject { }
    public interface DAVAdapter { }

    // Event objects
    public interface DocEvent { }
    public interface DocReturnEvent
    {
        bool ReturnStatus { get; set; }
    }
    public interface DocActionEvent { }
    public interface DataDOMEvent
    {
        IXMLDOMNode Site { get; }
        ErrorObject ReportError(object varNode, string bstrShortErrorMessage, bool fSiteIndependent);
    }
    public interface MergeEvent { }
    public interface VersionUpgradeEvent { }
}
