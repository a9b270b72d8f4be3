// Stand-in for Microsoft's Microsoft.Office.Interop.InfoPath.SemiTrust interop assembly (InfoPath's object model).
// It holds only the enums and members this project uses.
namespace Microsoft.Office.Interop.InfoPath.SemiTrust
{
    // MSXML node-type numbering; XMLDocument.createNode pairs these with 1..12.
    public enum DOMNodeType
    {
        NODE_INVALID = 0,
        NODE_ELEMENT = 1,
        NODE_ATTRIBUTE = 2,
        NODE_TEXT = 3,
        NODE_CDATA_SECTION = 4,
        NODE_ENTITY_REFERENCE = 5,
        NODE_ENTITY = 6,
        NODE_PROCESSING_INSTRUCTION = 7,
        NODE_COMMENT = 8,
        NODE_DOCUMENT = 9,
        NODE_DOCUMENT_TYPE = 10,
        NODE_DOCUMENT_FRAGMENT = 11,
        NODE_NOTATION = 12
    }

    public enum InfoPathEventType
    {
        OnAfterChange,
        OnAfterImport,
        OnClick,
        OnLoad,
        OnMergeRequest,
        OnSwitchView,
        OnValidate,
        OnVersionUpgrade,
        infopathEventType_OnSubmitRequest
    }

    public enum XdWindowType { xdEditor }
    public enum XdWindowState { xdWindowStateMaximize }
    public enum XdTaskPaneType { xdTaskPaneHTML }
    public enum XdMachineOnlineState { xdOffline }
    public enum XdAttachmentType { xdAttachmentDocument }
    public enum XdConfirmChoice { xdCancel }
    // Used only as a parameter type (UI.Confirm); no member is referenced.
    public enum XdConfirmButtons { }
}
