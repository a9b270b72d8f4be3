// Stand-in for Microsoft's Microsoft.Office.Interop.InfoPath.SemiTrust interop assembly (InfoPath's object model).
// It holds the object-model interfaces that the project's classes (BravoRo.Service.ManagedCode: XDocument, UI,
// ViewObject, DataAdapters, DataObjects, Errors, the adapters, the event objects ...) implement, with the public members
// of those classes, as they write them, so that managed form code reaches them through these interfaces.
// An interface that the same class implements beside another one for the same object (UI and UI2 beside UIObject,
// View beside ViewObject, ADOAdapter and ADOAdapter2 beside ADOAdapterObject ...) inherits that one's members.
// An interface several classes implement (the event objects) holds what all of them have; a member whose signature
// names one of the project's types is left out (DataDOMEvent.Error; MergeEvent's and DocActionEvent's XDocument,
// hence DocEvent's, DocReturnEvent's and DocActionEvent's); interfaces no class implements stay empty.
// Some edges run opposite to the real PIA (_XDocument2 : XDocument, Window2 : WindowObject,
// TaskPaneObject : TaskPane) because the project's classes are declared against these shapes.
using System.Collections;
using System.Xml;

namespace Microsoft.Office.Interop.InfoPath.SemiTrust
{
    // Document and application
    public interface XDocument
    {
        IXMLDOMDocument DOM { get; set; }
        UIObject UI { get; }
        ViewObject View { get; }
        ViewInfosCollection ViewInfos { get; }
        SolutionObject Solution { get; }
        DataAdaptersCollection DataAdapters { get; }
        DataObjectsCollection DataObjects { get; }
        ErrorsCollection Errors { get; }
        UtilObject Util { get; }
        SignedDataBlocksCollection SignedDataBlocks { get; }
        object QueryAdapter { get; }
        object Extension { get; set; }
        string URI { get; }
        string Role { get; set; }
        string Language { get; set; }
        bool IsNew { get; }
        bool IsSigned { get; }
        bool IsRecovered { get; set; }
        bool IsReadOnly { get; set; }
        bool IsDOMReadOnly { get; set; }
        bool IsDirty { get; set; }
        void SetDirty(bool vfIsDirty);
        IXMLDOMDocument GetDOM(string bstrName);
        IXMLDOMDocument CreateDOM();
        void Query();
        void Submit();
        void PrintOut();
        void ImportFile(string bstrFileURI);
        void ImportDOM(IXMLDOMDocument pxDoc);
        void Save();
        void SaveAs(string bstrFileUrl);
        string GetNamedNodeProperty(object varMainDOMNode, string bstrPropertyName, string bstrDefaultValue);
        void SetNamedNodeProperty(IXMLDOMNode pxmlMainDOMNode, string bstrPropertyName, string bstrValue);
        string GetDataVariable(int lVariableNumber);
        void SetDataVariable(int lVariableNumber, string bstrVariableValue);
        void ClearSession();
        void ClearDataObject(string dataObjectName);
    }
    public interface _XDocument2 : XDocument { }
    /// <summary>
    /// XDocumentsCollection, like WindowsCollection, declares nothing here. InfoPath's XDocuments
    /// collection has Count and Item, plus New, Open and Close, so Application.XDocuments gives
    /// code nothing to call through these interfaces.
    /// </summary>
    public interface XDocumentsCollection { }
    public interface Application
    {
        string Name { get; set; }
        string Version { get; set; }
        object LanguageSettings { get; set; }
        XdMachineOnlineState MachineOnlineState { get; set; }
        int UsableHeight { get; set; }
        int UsableWidth { get; set; }
        WindowObject ActiveWindow { get; }
        WindowsCollection Windows { get; set; }
        XDocumentsCollection XDocuments { get; set; }
        UserObject User { get; }
        void CacheSolution(string bstrSolutionURI);
        void RegisterSolution(string bstrSolutionURL, string bstrBehavior);
        void UnregisterSolution(string bstrSolutionURI);
        string FormatString(object varInput, string bstrCategory, string bstrOptions);
        bool IsDestinationReachable(string bstrDestination);
        object NewADODBConnection();
        object NewADODBRecordset();
        void Quit(bool bForce);
        // ObtaLio's own
        bool ObtaLioService { get; }
        void RunClientCode(string clientCode);
        void RunClientCodeOnly();
        bool PaginationDisabled();
        void CacheXmlDocumentInSession(XmlDocument xmlDoc);
        XmlDocument LoadXmlDocumentInSession();
    }
    public interface _Application2 : Application { }
    public interface WindowObject
    {
        XDocument XDocument { get; }
        XdWindowType WindowType { get; }
        XdWindowState WindowState { get; set; }
        string Caption { get; set; }
        bool Active { get; }
        int Top { get; set; }
        int Left { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        TaskPanesCollection TaskPanes { get; }
        MailEnvelopeObject MailEnvelope { get; }
        object CommandBars { get; }
        void Activate();
        void Close(bool fForce);
    }
    public interface Window2 : WindowObject { }
    public interface WindowsCollection { }

    // User interface and views
    public interface UIObject
    {
        void Alert(string bstrAlertString);
        XdConfirmChoice Confirm(string bstrPrompt, XdConfirmButtons lButtons);
        object ShowModalDialog(string bstrName, object varArguments, object varHeight, object varWidth, object varTop, object varLeft);
        void ShowMailItem(string bstrTo, string bstrCC, string bstrBCC, string bstrSubject, string bstrBody);
        void ShowSignatureDialog();
        void SetSaveAsDialogFileName(string bstrFileName);
        void SetSaveAsDialogLocation(string bstrLocation);
    }
    public interface UI : UIObject { }
    public interface UI2 : UIObject { }
    public interface ViewObject
    {
        string Name { get; }
        WindowObject Window { get; }
        string ExportPath { get; }
        void SwitchView(string bstrName);
        void SelectText(IXMLDOMNode pxnField, object varViewContext);
        void SelectNodes(IXMLDOMNode pxnStartNode, object varEndNode, object varViewContext);
        XMLNodesCollection GetSelectedNodes();
        XMLNodesCollection GetContextNodes(object varNode, object varViewContext);
        void ExecuteAction(string bstrAction, object varXmlToEdit);
        void Export(string bstrURL, string bstrFormat);
        void ForceUpdate();
        void DisableAutoUpdate();
        void EnableAutoUpdate();
    }
    public interface View : ViewObject { }
    public interface ViewInfoObject
    {
        string Name { get; }
        bool IsDefault { get; set; }
    }
    public interface ViewInfo : ViewInfoObject { }
    public interface ViewInfosCollection
    {
        int Count { get; }
        ViewInfoObject this[object varIndex] { get; }
        IEnumerator GetEnumerator();
        /// <summary>
        /// View1 to View10 are not members of InfoPath's ViewInfos collection, which is read
        /// through Count, an index or name, and enumeration. The same holds for MyDataObject1 to
        /// MyDataObject10 and MyDataAdapter1 to MyDataAdapter10 below.
        /// </summary>
        ViewInfoObject View1 { get; }
        ViewInfoObject View2 { get; }
        ViewInfoObject View3 { get; }
        ViewInfoObject View4 { get; }
        ViewInfoObject View5 { get; }
        ViewInfoObject View6 { get; }
        ViewInfoObject View7 { get; }
        ViewInfoObject View8 { get; }
        ViewInfoObject View9 { get; }
        ViewInfoObject View10 { get; }
    }
    public interface ViewInfos : ViewInfosCollection { }
    /// <summary>
    /// This interface is empty here, whereas InfoPath's XMLNodesCollection has Count and Item. So
    /// the nodes that GetSelectedNodes and GetContextNodes return cannot be walked through this
    /// interface.
    /// </summary>
    public interface XMLNodesCollection { }
    public interface TaskPane
    {
        XdTaskPaneType TaskPaneType { get; }
        bool Visible { get; set; }
        void Navigate(string url);
    }
    public interface TaskPaneObject : TaskPane { }
    public interface TaskPanesCollection
    {
        int Count { get; }
        TaskPane this[object varIndex] { get; }
        IEnumerator GetEnumerator();
    }
    public interface TaskPanes : TaskPanesCollection { }
    public interface MailEnvelopeObject
    {
        string To { get; set; }
        string CC { get; set; }
        string BCC { get; set; }
        string Subject { get; set; }
        bool Visible { get; set; }
    }
    public interface MailEnvelope : MailEnvelopeObject { }

    // Solution, utilities, user, errors
    public interface SolutionObject
    {
        IXMLDOMDocument DOM { get; }
        string URI { get; }
        string Version { get; }
        string PackageURL { get; }
    }
    public interface Solution : SolutionObject { }
    public interface UtilObject
    {
        DateObject Date { get; }
        MathObject Math { get; }
        bool Match(string bstrValue, string bstrPattern);
    }
    public interface Util : UtilObject { }
    public interface DateObject
    {
        object Now();
        object Today();
    }
    public interface Date : DateObject { }
    /// <summary>
    /// MathObject declares nothing and does not inherit IPMath, whereas InfoPath's Util.Math object
    /// offers Avg, Max, Min, Nz and Eval. Calling them through UtilObject.Math therefore does not
    /// compile against these interfaces.
    /// </summary>
    public interface MathObject { }
    public interface IPMath
    {
        object Avg(IXMLDOMNodeList pxmllistInput);
        object Max(IXMLDOMNodeList pxmllistInput);
        object Min(IXMLDOMNodeList pxmllistInput);
        object Nz(IXMLDOMNodeList pxmllistInput);
        object Eval(IXMLDOMNodeList pxmllistContext, string bstrExpression);
    }
    public interface UserObject
    {
        bool IsCurrentUser(string userName);
        bool IsUserMemberOf(string role);
    }
    public interface User : UserObject { }
    public interface ErrorObject
    {
        IXMLDOMNode Node { get; set; }
        object ConditionName { get; set; }
        string ShortErrorMessage { get; set; }
        string DetailedErrorMessage { get; set; }
        int ErrorCode { get; set; }
        string ErrorType { get; set; }
    }
    public interface Error : ErrorObject { }
    public interface ErrorsCollection
    {
        int Count { get; }
        ErrorObject this[int index] { get; }
        IEnumerator GetEnumerator();
        ErrorObject Add(object varNode, string bstrConditionName, string bstrShortErrorMessage, string bstrDetailedErrorMessage, int lErrorCode, string bstrType);
        void Delete(object varNode, string bstrConditionName);
        void DeleteAll();
    }
    /// <summary>
    /// This interface is empty here, unlike InfoPath's SignedDataBlocks collection, which has Count
    /// and Item.
    /// </summary>
    public interface SignedDataBlocksCollection { }

    // Data objects and adapters
    public interface DataObject
    {
        string Name { get; }
        IXMLDOMDocument DOM { get; }
        object QueryAdapter { get; }
        void Query();
    }
    public interface DataObjectsCollection
    {
        int Count { get; }
        DataObject this[object varIndex] { get; }
        IEnumerator GetEnumerator();
        DataObject MyDataObject1 { get; }
        DataObject MyDataObject2 { get; }
        DataObject MyDataObject3 { get; }
        DataObject MyDataObject4 { get; }
        DataObject MyDataObject5 { get; }
        DataObject MyDataObject6 { get; }
        DataObject MyDataObject7 { get; }
        DataObject MyDataObject8 { get; }
        DataObject MyDataObject9 { get; }
        DataObject MyDataObject10 { get; }
    }
    public interface DataObjects : DataObjectsCollection { }
    public interface DataAdaptersCollection
    {
        int Count { get; }
        object this[object varIndex] { get; }
        IEnumerator GetEnumerator();
        object MyDataAdapter1 { get; }
        object MyDataAdapter2 { get; }
        object MyDataAdapter3 { get; }
        object MyDataAdapter4 { get; }
        object MyDataAdapter5 { get; }
        object MyDataAdapter6 { get; }
        object MyDataAdapter7 { get; }
        object MyDataAdapter8 { get; }
        object MyDataAdapter9 { get; }
        object MyDataAdapter10 { get; }
    }
    public interface DataAdapters : DataAdaptersCollection { }
    public interface ADOAdapterObject
    {
        string Name { get; }
        bool QueryAllowed { get; }
        bool SubmitAllowed { get; }
        string Connection { get; set; }
        string Command { get; set; }
        int Timeout { get; set; }
        void Query();
        void Submit();
        string BuildSQLFromXMLNodes(IXMLDOMNode pXmlNode);
    }
    public interface ADOAdapter2 : ADOAdapterObject { }
    public interface ADOAdapter : ADOAdapterObject { }
    public interface XMLFileAdapterObject
    {
        string Name { get; }
        bool QueryAllowed { get; }
        bool SubmitAllowed { get; }
        string FileURL { get; set; }
        void Query();
        void Submit();
    }
    public interface XMLFileAdapter2 : XMLFileAdapterObject { }
    public interface WebServiceAdapterObject
    {
        string Name { get; }
        bool QueryAllowed { get; }
        bool SubmitAllowed { get; }
        string WSDLURL { get; }
        string Operation { get; set; }
        string Input { get; set; }
        IXMLDOMNode OutputLocation { get; }
        IXMLDOMNode ErrorsLocation { get; }
        int Timeout { get; set; }
        void Query();
        void Submit();
        IXMLDOMNode GenerateDataSetDiffGram(IXMLDOMNode pNode);
    }
    public interface WebServiceAdapter2 : WebServiceAdapterObject { }
    public interface WebServiceAdapter : WebServiceAdapterObject { }
    public interface SharepointListAdapterObject
    {
        string Name { get; }
        bool QueryAllowed { get; }
        bool SubmitAllowed { get; }
        string SiteUrl { get; }
        void Query();
        void Submit();
    }
    public interface EmailAdapterObject
    {
        string Name { get; }
        bool QueryAllowed { get; }
        bool SubmitAllowed { get; }
        string To { get; set; }
        string CC { get; set; }
        string BCC { get; set; }
        string Subject { get; set; }
        string Intro { get; set; }
        string AttachmentFileName { get; set; }
        XdAttachmentType AttachmentType { get; set; }
        void Query();
        void Submit();
        void SubmitData(IXMLDOMNode pData);
    }
    public interface EmailAdapter : EmailAdapterObject { }
    public interface DAVAdapterObject
    {
        string Name { get; }
        bool QueryAllowed { get; }
        bool SubmitAllowed { get; }
        string FolderURL { get; set; }
        string FileName { get; set; }
        void Query();
        void Submit();
        void SubmitData(IXMLDOMNode pData);
    }
    public interface DAVAdapter : DAVAdapterObject { }

    // Event objects
    public interface DocEvent { }
    public interface DocReturnEvent
    {
        bool ReturnStatus { get; set; }
    }
    public interface DocActionEvent
    {
        IXMLDOMNode Source { get; }
        bool ReturnStatus { get; set; }
    }
    public interface DataDOMEvent
    {
        XDocument XDocument { get; }
        IXMLDOMNode Site { get; set; }
        IXMLDOMNode Source { get; set; }
        IXMLDOMNode Parent { get; }
        string MatchExpression { get; set; }
        string Operation { get; set; }
        object NewValue { get; set; }
        object OldValue { get; set; }
        bool IsUndoRedo { get; }
        bool ReturnStatus { get; set; }
        string ReturnMessage { get; set; }
        ErrorObject ReportError(object varNode, string bstrShortErrorMessage, bool fSiteIndependent);
        ErrorObject ReportError(object varNode, string bstrShortErrorMessage, bool fSiteIndependent, string bstrDetailedErrorMessage, int lErrorCode, string bstrType);
    }
    public interface MergeEvent
    {
        IXMLDOMDocument DOM { get; }
        int Count { get; set; }
        int Index { get; set; }
        bool RollBack { get; set; }
        bool ReturnStatus { get; set; }
    }
    public interface VersionUpgradeEvent
    {
        XDocument XDocument { get; }
        string DocumentVersion { get; }
        string SolutionVersion { get; }
        bool ReturnStatus { get; set; }
    }
}
