// InfoPath managed form code (InfoPath 2003 toolkit style): every handler appends to my:log.
using System.Xml;
using Microsoft.Office.Interop.InfoPath.SemiTrust;

[assembly: System.ComponentModel.Description("InfoPathStartupClass, Version=1.0, Class=FormCode.FormCode")]

namespace FormCode
{
    /// <summary>
    /// Holds the form's event handlers; each handler is tied to its event by its attribute, except
    /// the save hook below, which carries none.
    /// </summary>
    public class FormCode
    {
        /// <summary>
        /// Set by _Startup and read by every handler, so any handler that runs before _Startup has
        /// no document to work on.
        /// </summary>
        private XDocument thisXDocument;
        private Application thisApplication;

        public void _Startup(Application app, XDocument doc)
        {
            thisXDocument = doc;
            thisApplication = app;
        }

        public void _Shutdown()
        {
        }

        private void Log(string entry)
        {
            // Each entry is appended with a trailing semicolon, so the log keeps the calls in
            // order, e.g. "cs load;cs clicked;".
            IXMLDOMNode node = thisXDocument.DOM.selectSingleNode("/my:myFields/my:log");
            node.text = node.text + entry + ";";
        }

        [InfoPathEventHandler(EventType = InfoPathEventType.OnLoad)]
        public void OnLoad(DocReturnEvent e)
        {
            Log("cs load");
            XmlDocument whole = new XmlDocument();
            // The live DOM is copied through its xml string into a System.Xml document, and that
            // copy is what goes into the session; ObtaLioService_OnSaveForm later reads it back.
            whole.LoadXml(thisXDocument.DOM.xml);
            thisApplication.CacheXmlDocumentInSession(whole);    // ObtaLio's: the whole XML kept in the session
        }

        [InfoPathEventHandler(MatchPath = "/my:myFields/my:field1", EventType = InfoPathEventType.OnAfterChange)]
        public void field1_OnAfterChange(DataDOMEvent e)
        {
            Log("cs changed " + e.Site.text);
        }

        [InfoPathEventHandler(MatchPath = "CTRL3_5", EventType = InfoPathEventType.OnClick)]
        public void CTRL3_5_OnClick(DocActionEvent e)
        {
            Log("cs clicked");
            thisXDocument.UI.Alert("cs alert");
            thisXDocument.View.SwitchView("View 2");
            IXMLDOMElement note = thisXDocument.DOM.createElement("note");
            // The child count is taken before the note is appended, so the note does not count
            // itself; with two fields under my:myFields the text is "fields 2".
            note.text = "fields " + thisXDocument.DOM.selectNodes("/my:myFields/*").length;
            thisXDocument.DOM.documentElement.appendChild(note);
        }

        [InfoPathEventHandler(MatchPath = "/my:myFields/my:field2", EventType = InfoPathEventType.OnValidate)]
        public void field2_OnValidate(DataDOMEvent e)
        {
            // A value above 10 puts an error on the field, e.g. "11"; "10" passes.
            if (int.Parse(e.Site.text) > 10)
                e.ReportError(e.Site, "cs: at most 10", false);
        }

        [InfoPathEventHandler(EventType = InfoPathEventType.OnSwitchView)]
        public void OnSwitchView(DocEvent e)
        {
            Log("cs switched");
        }

        [InfoPathEventHandler(EventType = InfoPathEventType.infopathEventType_OnSubmitRequest)]
        public void OnSubmitRequest(DocReturnEvent e)
        {
            Log("cs submitted");
            // Setting ReturnStatus to true reports the submit as done.
            e.ReturnStatus = true;
        }

        // ObtaLio's save hook (found by name): the whole XML, with the edited values, is what the save keeps
        public XmlDocument ObtaLioService_OnSaveForm(DocReturnEvent e)
        {
            // Reads back the copy cached in OnLoad, so OnLoad must have run in the same session
            // first.
            XmlDocument whole = thisApplication.LoadXmlDocumentInSession();
            XmlNamespaceManager ns = new XmlNamespaceManager(whole.NameTable);
            // System.Xml XPath needs the my prefix bound explicitly, and the URI must match the
            // form's own namespace, or the log node is not found.
            ns.AddNamespace("my", "http://schemas.microsoft.com/office/infopath/2003/myXSD/2010-01-01T00:00:00");
            // Only the log node is taken from the live DOM here, with "cs saved;" appended; the
            // rest of the returned document is whatever the session copy holds.
            whole.SelectSingleNode("/my:myFields/my:log", ns).InnerText = thisXDocument.DOM.selectSingleNode("/my:myFields/my:log").text + "cs saved;";
            return whole;
        }
    }
}
