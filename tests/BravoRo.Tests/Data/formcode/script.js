/*
 * InfoPath JScript form code: every handler appends to my:log.
 */
//<namespacesDefinition>
XDocument.DOM.setProperty("SelectionNamespaces", 'xmlns:my="http://schemas.microsoft.com/office/infopath/2003/myXSD/2010-01-01T00:00:00"');
//</namespacesDefinition>

function log(entry)
{
	var node = XDocument.DOM.selectSingleNode("/my:myFields/my:log");
	node.text = node.text + entry + ";";
}

function XDocument::OnLoad(eventObj)
{
	var fields = XDocument.DOM.selectNodes("/my:myFields/*");
	var names = "";
	for (var e = new Enumerator(fields); !e.atEnd(); e.moveNext())
		names += " " + e.item().nodeName;
	log("js load" + names + " " + fields.item(0).text);
}

function msoxd_my_field1::OnAfterChange(eventObj)
{
	if (eventObj.IsUndoRedo)
		return;
	log("js changed " + eventObj.Site.text);
}

function CTRL3_5::OnClick(eventObj)
{
	log("js clicked");
}

function CTRL7_5::OnClick(eventObj)
{
	XDocument.DataAdapters["Email Submit"].Submit();
}

function msoxd_my_field2::OnValidate(eventObj)
{
	if (parseInt(eventObj.Site.nodeTypedValue, 10) > 10)
		eventObj.ReportError(eventObj.Site, "js: at most 10", false);
}
