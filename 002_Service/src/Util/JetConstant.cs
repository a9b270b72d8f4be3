// Constants shared by the workers, the generated HTML and the posted request parameters.
namespace BravoRo.Service.Util
{
	public static class JetConstant
	{
		// request parameters: names of the hidden inputs in the form div (FormBuildHTMLFormWorker)
		// and of the keys the service API puts into the parameter table
		public const string XDOC_PARAM_ACTION = "xdoc_param_action";
		public const string XDOC_PARAM_AJAX_BRACKET = "xdoc_param_ajax_bracket";
		public const string XDOC_PARAM_AUXDOM = "xdoc_param_auxdom";
		public const string XDOC_PARAM_BUTTON = "xdoc_param_button";
		public const string XDOC_PARAM_BUTTON_SOURCE = "xdoc_param_button_source";
		public const string XDOC_PARAM_COMMAND = "xdoc_param_command";
		public const string XDOC_PARAM_CONTEXT_ID_ARRAY = "xdoc_param_context_id_array";
		public const string XDOC_PARAM_DISPLAY_MENU_ARROW = "xdoc_param_display_menu_arrow";
		public const string XDOC_PARAM_FORM_ID = "xdoc_param_form_id";
		public const string XDOC_PARAM_INITIATOR_FORM = "xdoc_param_initiator_form";
		public const string XDOC_PARAM_MASTER_DETIAL = "xdoc_param_master_detial";
		public const string XDOC_PARAM_MULTI_SELECT_LIST_CONTEXT_ID = "xdoc_param_multi_select_list_context_id";
		public const string XDOC_PARAM_MULTI_SELECT_LIST_ITEM_VALUE = "xdoc_param_multi_select_list_item_value";
		public const string XDOC_PARAM_OLD_VALUE = "xdoc_param_old_value";
		public const string XDOC_PARAM_READONLY = "xdoc_param_readonly";
		public const string XDOC_PARAM_REBUILD_COMMAND = "xdoc_param_rebuild_command";
		public const string XDOC_PARAM_REPLACE_CONTEXT_MENU = "xdoc_param_replace_context_menu";
		public const string XDOC_PARAM_UPDATE_FORMAT = "xdoc_param_update_format";
		public const string XDOC_PARAM_UPDATE_ID = "xdoc_param_update_id";
		public const string XDOC_PARAM_UPLOADFILE_TYPE = "xdoc_param_uploadfile_type";
		public const string XDOC_PARAM_VIEW_ID = "xdoc_param_view_id";
		public const string XDOC_PARAM_XML = "xdoc_param_xml";
		public const string XDOC_PARAM_XML_TO_EDIT_ACTION = "xdoc_param_xml_to_edit_action";
		public const string XDOC_PARAM_XML_TO_EDIT_NAME = "xdoc_param_xml_to_edit_name";
		public const string XDOC_PARAM_XML_VALUE_FORMATTED = "xdoc_param_xml_value_formatted";
		public const string XDOC_PARAM_XSN_URI = "xdoc_param_xsn_uri";

		// request parameter prefixes: an index (0, 1, ...) is appended
		public const string XDOC_PARAM_DATAOBJECT_XML = "xdoc_param_dataobject_xml";
		public const string XDOC_PARAM_MERGE_XML_ = "xdoc_param_merge_xml_";
		public const string XDOC_PARAM_UNAUTH_AUTH = "xdoc_param_unauth_auth";
		public const string XDOC_PARAM_UNAUTH_NAME = "xdoc_param_unauth_name";
		public const string XDOC_PARAM_UNAUTH_PASSWORD = "xdoc_param_unauth_password";
		public const string XDOC_PARAM_UNAUTH_REALM = "xdoc_param_unauth_realm";
		public const string XDOC_PARAM_UNAUTH_USERNAME = "xdoc_param_unauth_username";

		// ids of the hidden divs in the data div that the client script reads (FormBuildHTMLDataWorker)
		public const string XDOC_DATA_DATEPICKER_ID_ARRAY = "xdoc_data_datepicker_id_array";
		public const string XDOC_DATA_ERROR = "xdoc_data_error";
		public const string XDOC_DATA_LIST_ID_ARRAY = "xdoc_data_list_id_array";
		public const string XDOC_DATA_LONG_DATE_PATTERN = "xdoc_data_long_date_pattern";
		public const string XDOC_DATA_MAX_LENGTH_LIST = "xdoc_data_max_length_list";
		public const string XDOC_DATA_MENU = "xdoc_data_menu";
		public const string XDOC_DATA_NOBREAK_ID_ARRAY = "xdoc_data_nobreak_id_array";
		public const string XDOC_DATA_ROOT_ELEMENT_ID = "xdoc_data_root_element_id";
		public const string XDOC_DATA_SHORT_DATE_PATTERN = "xdoc_data_short_date_pattern";
		public const string XDOC_DATA_TEXTAREA_ID_ARRAY = "xdoc_data_textarea_id_array";
		public const string XDOC_DATA_VALID_VIEW_BUTTON_LIST = "xdoc_data_valid_view_button_list";
		public const string XDOC_DATA_VALID_VIEW_XMLTOEDIT_LIST = "xdoc_data_valid_view_xmltoedit_list";
		public const string XDOC_DATA_XD_PREFIX = "xdoc_data_xd_prefix";
		public const string XDOC_DATA_XML = "xdoc_data_xml";
		public const string XDOC_DATA_XMLTOEDIT_NAME_ARRAY = "xdoc_data_xmltoedit_name_array";
		public const string XDOC_DATA_YEAR_MONTH_PATTERN = "xdoc_data_year_month_pattern";

		// ids of the mail link and the print settings div (getElementById in FormBuildHTMLScriptWorker)
		public const string XDOC_MailEnvelope = "xdoc_mail_envelope";
		public const string XDOC_PrintSetting = "xdoc_print_setting";

		// build commands: all start with CMD_BUILD_BY (FormManager dispatches on StartsWith);
		// the client script rebuilds with 'Build_Template' and 'Build_XML'
		public const string CMD_BUILD_BY = "Build_";
		public const string CMD_BUILD_BY_TEMPLATE = "Build_Template";
		public const string CMD_BUILD_BY_XML = "Build_XML";
		public const string CMD_BUILD_BY_MERGER = "Build_Merger";
		public const string CMD_BUILD_BY_TEMPLATEMERGER = "Build_TemplateMerger";
		public const string CMD_BUILD_BY_PARAMETERS = "Build_Parameters";

		// update commands posted by the client script; none starts with CMD_BUILD_BY
		public const string CMD_UPDATE_XmlToEdit = "XmlToEdit";
		public const string CMD_UPDATE_Query = "Query";
		public const string CMD_UPDATE_New = "New";
		public const string CMD_UPDATE_Refresh = "Refresh";
		public const string CMD_UPDATE_Submit = "Submit";
		public const string CMD_UPDATE_Button = "Button";
		public const string CMD_UPDATE_View = "View";
		public const string CMD_UPDATE_Rebuild = "Rebuild";
		public const string CMD_UPDATE_AddPrincipals = "AddPrincipals";
		public const string CMD_UPDATE_DeletePrincipal = "DeletePrincipal";
		public const string CMD_UPDATE_AddEXIItems = "AddEXIItems";
		public const string CMD_UPDATE_DeleteEXIItem = "DeleteEXIItem";
		public const string CMD_UPDATE_File = "File";
		public const string CMD_UPDATE_LoadInkPictures = "LoadInkPictures";
		public const string CMD_UPDATE_SearchPrincipals = "SearchPrincipals";
		public const string CMD_UPDATE_SearchEXIItems = "SearchEXIItems";

		// xmlToEdit actions, compared as component + "::" + action with the manifest's action strings
		public const string ACT_Insert = "insert";
		public const string ACT_InsertBefore = "insertBefore";
		public const string ACT_InsertAfter = "insertAfter";
		public const string ACT_Remove = "remove";
		public const string ACT_RemoveAll = "removeAll";
		public const string ACT_Replace = "replace";
		public const string ACT_NewItem = "newItem";
		public const string ACT_DeleteItem = "deleteItem";

		// xmlToEdit components (xsf:editWith/@component)
		public const string CMP_xCollection = "xCollection";
		public const string CMP_xOptional = "xOptional";
		public const string CMP_xReplace = "xReplace";
		public const string CMP_xTextList = "xTextList";
		public const string CMP_xField = "xField";
		public const string CMP_xFileAttachment = "xFileAttachment";
		public const string CMP_xImage = "xImage";

		// xField types (xsf:editWith/@type)
		public const string xField_Plain = "plain";
		public const string xField_Formatted = "formatted";
		public const string xField_Rich = "rich";

		// Menu.Type values
		public const string MNU_MENU = "menu";
		public const string MNU_BUTTON = "button";
		public const string MNU_SEPARATOR = "separator";

		// context menu actions: OPEN and SAVEAS are xFileAttachment actions, the others are the service's own
		public const string MNU_ACT_OPEN = "open";
		public const string MNU_ACT_SAVEAS = "saveAs";
		public const string MNU_ACT_NONE = "none";
		public const string MNU_ACT_SWITCHVIEW = "switchView";
		public const string MNU_ACT_NOERRORFORMATTING = "noErrorFormatting";
		public const string MNU_ACT_PRINTABLEVERSION = "printableVersion";

		// control names (xd:xctname) in the InfoPath views
		public const string XCT_PlainText = "PlainText";
		public const string XCT_RichText = "RichText";
		public const string XCT_ExpressionBox = "ExpressionBox";
		public const string XCT_FileAttachment = "FileAttachment";
		public const string XCT_InlineImage = "InlineImage";
		public const string XCT_LinkedImage = "LinkedImage";
		public const string XCT_HyperlinkBox = "HyperlinkBox";
		public const string XCT_Section = "Section";
		public const string XCT_RepeatingSection = "RepeatingSection";
		public const string XCT_BulletedList = "BulletedList";
		public const string XCT_NumberedList = "NumberedList";
		public const string XCT_PlainList = "PlainList";
		public const string XCT_LayoutRegion = "LayoutRegion";
		public const string XCT_choicegroup = "choicegroup";
		public const string XCT_combobox = "combobox";
		public const string XCT_multiselectlistbox = "multiselectlistbox";
		// compared with the lower-cased xctname
		public const string XCT_hyperlink = "hyperlink";
		public const string XCT_inkpicture = "inkpicture";

		// local names of the xd: attributes in the views
		public const string XD_binding = "binding";
		public const string XD_xctname = "xctname";
		public const string XD_CtrlId = "CtrlId";
		public const string XD_action = "action";
		public const string XD_xmlToEdit = "xmlToEdit";

		// namespace URIs
		public const string URI_XSF = "http://schemas.microsoft.com/office/infopath/2003/solutionDefinition";
		public const string URI_XSF2 = "http://schemas.microsoft.com/office/infopath/2006/solutionDefinition/extensions";
		public const string URI_XSF3 = "http://schemas.microsoft.com/office/infopath/2009/solutionDefinition/extensions";
		public const string URI_XD = "http://schemas.microsoft.com/office/infopath/2003";
		public const string URI_XDEXTENSION = "http://schemas.microsoft.com/office/infopath/2003/xslt/extension";
		public const string URI_XDXDOC = "http://schemas.microsoft.com/office/infopath/2003/xslt/xDocument";
		public const string URI_XDFORMATTING = "http://schemas.microsoft.com/office/infopath/2003/xslt/formatting";
		public const string URI_XDIMAGE = "http://schemas.microsoft.com/office/infopath/2003/xslt/xImage";
		public const string URI_XDUTIL = "http://schemas.microsoft.com/office/infopath/2003/xslt/Util";
		public const string URI_XDMATH = "http://schemas.microsoft.com/office/infopath/2003/xslt/Math";
		public const string URI_XDDATE = "http://schemas.microsoft.com/office/infopath/2003/xslt/Date";
		public const string URI_IPAPP = "http://schemas.microsoft.com/office/infopath/2006/XPathExtension/ipApp";
		public const string URI_XDMSXSL = "urn:schemas-microsoft-com:xslt";
		public const string URI_XDADO = "http://schemas.microsoft.com/office/infopath/2003/adomapping";
		public const string URI_D = "http://schemas.microsoft.com/office/infopath/2003/ado/dataFields";
		public const string URI_Q = "http://schemas.microsoft.com/office/infopath/2003/ado/queryFields";
		public const string URI_DFS = "http://schemas.microsoft.com/office/infopath/2003/dataFormSolution";
		public const string URI_RWD = "http://schemas.microsoft.com/office/infopath/2009/WSSList/dataFields";
		public const string URI_XSL = "http://www.w3.org/1999/XSL/Transform";
		public const string URI_XSD = "http://www.w3.org/2001/XMLSchema";
		public const string URI_XSI = "http://www.w3.org/2001/XMLSchema-instance";
		public const string URI_XMLNS = "http://www.w3.org/2000/xmlns/";
		public const string URI_DIFFGR = "urn:schemas-microsoft-com:xml-diffgram-v1";
		public const string URI_MSDATA = "urn:schemas-microsoft-com:xml-msdata";

		// HTML tag and attribute names and values
		public const string HTML_id = "id";
		public const string HTML_input = "input";
		public const string HTML_select = "select";
		public const string HTML_span = "span";
		public const string HTML_div = "div";
		public const string HTML_textarea = "textarea";
		public const string HTML_value = "value";
		public const string HTML_disabled = "disabled";
		public const string HTML_true = "true";
		public const string HTML_false = "false";

		// the service's own attributes on the HTML controls, read by the client script
		public const string HTML_SCHEMA_TYPE = "xdoc_schema_type";
		public const string HTML_SCHEMA_NILLABLE = "xdoc_schema_nillable";
		public const string HTML_SCHEMA_MINLENGTH = "xdoc_schema_minlength";
		public const string HTML_SCHEMA_MAXLENGTH = "xdoc_schema_maxlength";
		public const string HTML_SCHEMA_MININCLUSIVE = "xdoc_schema_mininclusive";
		public const string HTML_SCHEMA_MAXINCLUSIVE = "xdoc_schema_maxinclusive";
		public const string HTML_SERVER_CONTROL = "xdoc_server_control";
		public const string HTML_DUPLICATE_ID = "xdoc_duplicate_id";
		public const string HTML_LOGIC_TAGS = "xdoc_logic_tags";

		// tags concatenated into the HTML_LOGIC_TAGS attribute
		public const string LOGIC_TAG_FILTER = "filter;";
		public const string LOGIC_TAG_CONFIG = "config;";
		public const string LOGIC_TAG_PROGRAM = "program;";
		public const string LOGIC_TAG_RULE = "rule;";

		// InfoPath yes/no attribute values
		public const string YES = "yes";
		public const string NO = "no";

		// solutionFormatVersion of InfoPath 2003 (SP1 writes 1.100.0.0)
		public const string VER_2003 = "1.0.0.0";

		// ids of the parts of the generated HTML
		// DocId is the id of the form's root div and the prefix of every posted field name
		// (DocId + jet id, e.g. "xdoc_doc_0_1_my:field1"); it is no prefix of "xdoc_param_".
		// PIPREFIX starts with DocId; a jet id after DocId always starts with "_" and a digit.
		public const string DocId = "xdoc_doc";
		public const string PIPREFIX = "xdoc_doc_pi_";
		public const string FormId = "xdoc_form";
		public const string DataId = "xdoc_data";
		public const string ViewId = "xdoc_view";
		public const string ScriptId = "xdoc_script";
		public const string StyleId = "xdoc_style";
		public const string FrameId = "xdoc_frame";
		public const string FucntionId = "xdoc_function";
		public const string PreScriptId = "xdoc_prescript";
		public const string MenuId = "xdoc_menu";
		public const string CONTEXT_MENU_ID = "xdoc_context_menu";

		// id prefixes of generated controls (like the buttons' "ObtaLio_Control")
		public const string ObtaLioExprBox = "ObtaLio_ExprBox";
		public const string ObtaLioHyperLink = "ObtaLio_HyperLink";
		public const string ObtaLioPlaceholder = "ObtaLio_Placeholder";

		// list separators, used as StringTokenizer delimiters: one character each, found neither in
		// jet ids ("_0_1_my:field1@attr") nor in xmlToEdit names
		// ID_SEPARATOR separates the items of a list (FormBuildMaxLengthValueWorker drops one trailing char);
		// INNER_SEPARATOR joins the parts of an item, and suffixes duplicated HTML ids (FieldUtil.getPureJetId)
		public const string ID_SEPARATOR = ";";
		public const string INNER_SEPARATOR = "|";

		// attributes written into the form XML and into the query XSLT results (no namespace)
		public const string JetId = "JetId";
		public const string AttributeName = "AttributeName";

		// ADO: row order attribute in the xdado namespace; original table name in DataTable.ExtendedProperties
		public const string ObtaLioADORecOrderLocalName = "ObtaLioRecOrder";
		public const string ObtaLioADORecOrder = "xdado:" + ObtaLioADORecOrderLocalName;
		public const string ObtaLioOriginalTableName = "ObtaLioOriginalTableName";

		// prefix of a node value that holds a cached file path instead of base64 data (':' is no base64 char)
		public const string xdInlineFile = "xdInlineFile:";

		// Session and session-value keys; they never leave the server
		public const string WEB_ADAPTER_PREFIX = "ObtaLio_WebAdapter_";
		public const string WebServiceUrlValueKeyPrefix = "ObtaLio_WebServiceUrl_";
		public const string ReusedSessionIDForLocalWebServiceKey = "ObtaLio_ReusedSessionIDForLocalWebService";

		// XDOC_PARAM_BUTTON values of the client's printable-version exports
		public const string INNER_EXPORT_MHT_BUTTON = "ObtaLio_ExportMHT";
		public const string INNER_EXPORT_HTML4FF_BUTTON = "ObtaLio_ExportHTML4FF";

		// Form.SchemaValiResult states: not validated, invalid
		public const int DATAVALI_NOTHING = 0;
		public const int DATAVALI_FALSE = -1;

		// how often a rule, a calculation or an OnAfterChange may run again in one request
		public const int MAX_LOOP_COUNT = 16;
	}
}
