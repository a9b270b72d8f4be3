/*
 * Checks each kind of data connection a form manifest can declare against local servers started by
 * Servers.Start: XML files, ADO through ODBC, web services, SharePoint lists, HTTP, WebDAV and
 * e-mail submits, rule sets, a 401 login retry, unreachable hosts, and the two picker searches.
 * Every test runs inside TestHost.InAspNet. Each test patches a connection into a template file of
 * Data/basic or Data/query with Put, registers the resulting xsn with ObtaLioService, builds the
 * form, and then either reads a secondary data source through Values or posts a command back with
 * TestHost.PostBack and checks the page, the modal messages, or what landed on the server. The
 * order is always register, build, then UpdateForm, because each post-back is made from the Xhtml
 * the previous step returned.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Data.Odbc;
using System.Text.RegularExpressions;
using System.Xml;
using BravoRo.Service;
using Xunit;

namespace BravoRo.Tests
{
    /// <summary>Data connections of the manifest against the servers on this machine (Servers).</summary>
    public class DataConnectionTests
    {
        /// <summary>A file of Data/folder with text (quoted with ' for short) in place of the mark.</summary>
        static string Put(string folder, string file, string mark, string text)
        {
            // Every occurrence of the mark is replaced, and every apostrophe in text becomes a
            // double quote, so the tests can write XML attributes with single quotes; text that
            // needs a literal apostrophe cannot go through here.
            return File.ReadAllText(Path.Combine(TestHost.Root, "tests", "BravoRo.Tests", "Data", folder, file)).Replace(mark, text.Replace('\'', '"'));
        }

        /// <summary>Data/basic's manifest with the connections' elements added.</summary>
        static string Manifest(string connections)
        {
            // The connections go in just before the closing tag, so they become the last children
            // of xDocumentClass.
            return Put("basic", "manifest.xsf", "</xsf:xDocumentClass>", connections + "</xsf:xDocumentClass>");
        }

        /// <summary>Data/query, a form whose main data source is queried: its query connection and the query fields of template.xml.</summary>
        static byte[] QueryXsn(string connection, string queryFields, params string[] more)
        {
            // TestHost.Xsn takes file name and content pairs after the folder name; the extra
            // pairs in more follow the patched manifest and template.
            return TestHost.Xsn("query", new[] { "manifest.xsf", Put("query", "manifest.xsf", "<!--CONNECTION-->", connection),
                "template.xml", Put("query", "template.xml", "<!--QUERY-->", queryFields) }.Concat(more).ToArray());
        }

        /// <summary>
        /// The &amp;quot; entities turn into double quotes once the manifest is parsed, giving
        /// quoted identifiers in the SQL; queryAllowed and submitAllowed are both yes, so the same
        /// adapter can serve the query and, through useQueryAdapter, the submit.
        /// </summary>
        const string Ado = "<xsf:adoAdapter name='people' connectionString='Provider=SQLOLEDB.1;Data Source=dbserver;Initial Catalog=hr' commandText='select &quot;id&quot;,&quot;name&quot; from &quot;people&quot; as &quot;people&quot;' queryAllowed='yes' submitAllowed='yes'/>";

        static string DataObject(string name, string adapter)
        {
            // The name is used both as the data object's name and as its schema file's base name;
            // initOnLoad='yes' is what makes the data load while the form builds, so tests can
            // read it right after BuildFormByTemplate.
            return "<xsf:dataObject name='" + name + "' schema='" + name + ".xsd' initOnLoad='yes'><xsf:query>" + adapter + "</xsf:query></xsf:dataObject>";
        }

        /// <summary>The values the XPath selects in the form's secondary data source, joined by blanks.</summary>
        static string Values(ObtaLioForm form, string dataObject, string xpath)
        {
            // DataTable is looked up by the data object's name; a null result means the source
            // never loaded, and the form's message is shown to explain why.
            var doc = (XmlDocument)form.InnerForm.DataTable[dataObject];
            Assert.True(doc != null, "no data source " + dataObject + ": " + form.Message);
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("dfs", "http://schemas.microsoft.com/office/infopath/2003/dataFormSolution");
            ns.AddNamespace("tns", "http://bravoro.test/");
            // Attribute nodes have a Value, while elements have a null Value and fall back to
            // InnerText, so one helper serves both "//@name" and element paths; two matching rows
            // give their two values joined by a single blank.
            return string.Join(" ", doc.SelectNodes(xpath, ns).Cast<XmlNode>().Select(n => n.Value ?? n.InnerText));
        }

        [Fact]
        public void XmlFilesLoadFromTheXsnAndFromAUrl()
        {
            TestHost.InAspNet(() =>
            {
                Servers.Start();
                // One source reads rows.xml packed into the xsn, with a single inline row, and the
                // other fetches files/rows.xml from the local server, so the two assertions tell
                // the packed file apart from the fetched one.
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic", "rows.xml", "<rows><row name='Cy'/></rows>", "manifest.xsf", Manifest("<xsf:dataObjects>"
                    + DataObject("inXsn", "<xsf:xmlFileAdapter fileUrl='rows.xml'/>")
                    + DataObject("atUrl", "<xsf:xmlFileAdapter fileUrl='" + Servers.Url + "files/rows.xml'/>") + "</xsf:dataObjects>")));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn");
                Assert.Equal("Cy", Values(form, "inXsn", "//@name"));
                Assert.Equal("Ann Bob", Values(form, "atUrl", "//@name"));
            });
        }

        [Fact]
        public void AdoConnectionLoadsTheTableThroughOdbc()
        {
            TestHost.InAspNet(() =>
            {
                Servers.Start();
                // the manifest names a SQL Server; the GlobalConnectionString setting points it at PostgreSQL here
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic", "manifest.xsf", Manifest("<xsf:dataObjects>"
                    + DataObject("people", Ado)
                    + "</xsf:dataObjects>")));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn");
                // Both rows of the people table come back as name attributes, in table order.
                Assert.Equal("Ann Bob", Values(form, "people", "//@name"));
            });
        }

        [Fact]
        public void WebServiceConnectionLoadsTheOperationsAnswer()
        {
            TestHost.InAspNet(() =>
            {
                Servers.Start();
                // The operation's input is GetRows.xml, which is added to the xsn and holds an
                // empty GetRows request under queryFields.
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic", "manifest.xsf", Manifest("<xsf:dataObjects>"
                    + DataObject("rows", "<xsf:webServiceAdapter name='rows' wsdlUrl='" + Servers.Url + "Data.asmx?WSDL' queryAllowed='yes'><xsf:operation name='GetRows' soapAction='http://bravoro.test/GetRows' serviceUrl='" + Servers.Url + "Data.asmx'><xsf:input source='GetRows.xml'/></xsf:operation></xsf:webServiceAdapter>")
                    + "</xsf:dataObjects>"), "GetRows.xml", "<dfs:myFields xmlns:dfs='http://schemas.microsoft.com/office/infopath/2003/dataFormSolution' xmlns:tns='http://bravoro.test/'><dfs:queryFields><tns:GetRows/></dfs:queryFields><dfs:dataFields/></dfs:myFields>"));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn");
                // The service's answer lands under dfs:dataFields as tns:string elements, one per
                // row.
                Assert.Equal("Ann Bob", Values(form, "rows", "//dfs:dataFields//tns:string"));
            });
        }

        [Fact]
        public void SharePointListConnectionLoadsTheListItems()
        {
            TestHost.InAspNet(() =>
            {
                Servers.Start();
                // Each field element maps a list column to a name in the form, and infopathGroup
                // names the row element, which is why the XPath below selects dfs:Contacts.
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic", "manifest.xsf", Manifest("<xsf:dataObjects>"
                    + DataObject("contacts", "<xsf:sharepointListAdapter name='contacts' siteUrl='" + Servers.Url + "' sharepointGuid='{6D1B1A3C-0000-4000-8000-000000000001}' infopathGroup='Contacts' queryAllowed='yes'><xsf:field sharepointName='Title' infopathName='Title'/><xsf:field sharepointName='City' infopathName='City'/></xsf:sharepointListAdapter>")
                    + "</xsf:dataObjects>")));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn");
                // "@*" yields each row's attributes in document order, Title then City, so two
                // rows give four words.
                Assert.Equal("Ann Oslo Bob Rome", Values(form, "contacts", "//dfs:Contacts/@*"));
            });
        }

        [Fact]
        public void AdoQueryFillsTheDataFieldsWithTheMatchingRows()
        {
            TestHost.InAspNet(() =>
            {
                Servers.Start();
                // The query field restricts the query to rows whose name is one value, so only
                // that row should reach the data fields.
                ObtaLioService.Register(TestHost.Context(), QueryXsn("<xsf:query>" + Ado + "</xsf:query>", "<q:people name='Bob'/>"));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "query.xsn");
                // The Query command is posted from the page just built, and UpdateForm answers
                // with the form after the query has run.
                form = ObtaLioService.UpdateForm(TestHost.PostBack(form.Xhtml, "xdoc_param_command", "Query"));
                Assert.False(form.Error, form.Message);
                Assert.Contains("<div class=\"row\">Bob</div>", form.Xhtml);
                Assert.DoesNotContain("Ann", form.Xhtml);
            });
        }

        [Fact]
        public void WebServiceQueryPutsTheAnswerInTheDataFields()
        {
            TestHost.InAspNet(() =>
            {
                Servers.Start();
                // This adapter has no input element, so the request is taken from the tns:Find
                // query field placed in template.xml.
                ObtaLioService.Register(TestHost.Context(), QueryXsn("<xsf:query><xsf:webServiceAdapter name='find' wsdlUrl='" + Servers.Url + "Data.asmx?WSDL' queryAllowed='yes'><xsf:operation name='Find' soapAction='http://bravoro.test/Find' serviceUrl='" + Servers.Url + "Data.asmx'/></xsf:webServiceAdapter></xsf:query>",
                    "<tns:Find><tns:name>Bob</tns:name></tns:Find>"));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "query.xsn");
                form = ObtaLioService.UpdateForm(TestHost.PostBack(form.Xhtml, "xdoc_param_command", "Query"));
                Assert.False(form.Error, form.Message);
                Assert.Contains("<div class=\"found\">Bob found</div>", form.Xhtml);
            });
        }

        /// <summary>Data/basic with the submit connection, built and submitted; the submit's messages.</summary>
        static string Submit(string connections, params string[] more)
        {
            // Builds Data/basic with the given connections, posts the Submit command, and returns
            // the submit's modal messages so callers can use them as assertion text.
            Servers.Start();
            ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic", new[] { "manifest.xsf", Manifest(connections) }.Concat(more).ToArray()));
            ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn");
            return Messages(ObtaLioService.UpdateForm(TestHost.PostBack(form.Xhtml, "xdoc_param_command", "Submit")));
        }

        static string Messages(ObtaLioForm form)
        {
            // Each message is turned into text by its ToString and joined with blanks.
            return string.Join(" ", form.InnerForm.ModalMessageList.Cast<object>());
        }

        [Fact]
        public void HttpSubmitPostsTheFormToTheUrl()
        {
            TestHost.InAspNet(() =>
            {
                Submit("<xsf:submit><xsf:useHttpHandler href='" + Servers.Url + "Store.ashx' method='POST'/></xsf:submit>");
                // A GET on the same handler returns what the POST stored, so the submitted XML can
                // be checked.
                Assert.Contains("<my:field1>hello</my:field1>", new WebClient().DownloadString(Servers.Url + "Store.ashx"));
            });
        }

        [Fact]
        public void WebServiceSubmitSendsTheFieldsToTheOperation()
        {
            TestHost.InAspNet(() =>
            {
                // The partFragment copies my:field1 into tns:name of the Save request before it is
                // sent, so the operation receives the form's "hello".
                Submit("<xsf:submit><xsf:webServiceAdapter name='save' wsdlUrl='" + Servers.Url + "Data.asmx?WSDL' submitAllowed='yes'><xsf:operation name='Save' soapAction='http://bravoro.test/Save' serviceUrl='" + Servers.Url + "Data.asmx'>"
                    + "<xsf:input source='Save.xml'><xsf:partFragment match='/dfs:myFields/dfs:queryFields/tns:Save/tns:name' replaceWith='/my:myFields/my:field1'/></xsf:input></xsf:operation></xsf:webServiceAdapter></xsf:submit>",
                    "Save.xml", "<dfs:myFields xmlns:dfs='http://schemas.microsoft.com/office/infopath/2003/dataFormSolution' xmlns:tns='http://bravoro.test/'><dfs:queryFields><tns:Save><tns:name/></tns:Save></dfs:queryFields><dfs:dataFields/></dfs:myFields>");
                // The store holds the operation's name followed by the value it received.
                Assert.Equal("Save hello", new WebClient().DownloadString(Servers.Url + "Store.ashx"));
            });
        }

        [Fact]
        public void DavSubmitPutsTheFormInTheFolder()
        {
            TestHost.InAspNet(() =>
            {
                // A fresh file name keeps runs from reading a file left by an earlier one.
                string file = Guid.NewGuid() + ".xml";
                string connections = "<xsf:submit><xsf:davAdapter name='dav' submitAllowed='yes'><xsf:folderURL value='" + Servers.Url + "files/forms'/><xsf:fileName value='" + file + "'/></xsf:davAdapter></xsf:submit>";
                string messages = Submit(connections);
                Assert.True(File.Exists(Path.Combine(Servers.Www, "forms", file)), messages);
                Assert.Contains("<my:field1>hello</my:field1>", File.ReadAllText(Path.Combine(Servers.Www, "forms", file)));
                // the second submit replaces the file: the server answers 204 No Content, a success too
                messages = Submit(connections);
                Assert.DoesNotContain("Error", messages);
                Assert.Contains("successfully", messages);
            });
        }

        [Fact]
        public void EmailSubmitMailsTheFormToTheSmtpServer()
        {
            TestHost.InAspNet(() =>
            {
                string subject = "Form " + Guid.NewGuid();
                string messages = Submit("<xsf:submit><xsf:emailAdapter name='mail' submitAllowed='yes'><xsf:to value='clerk@bravoro.test'/><xsf:subject value='" + subject + "'/></xsf:emailAdapter></xsf:submit>");
                // Servers.Mail is a folder holding one file per mail; the mail is picked out by
                // its unique subject, and SingleOrDefault throws if more than one file matches.
                string mail = Directory.GetFiles(Servers.Mail).Select(File.ReadAllText).SingleOrDefault(m => m.Contains(subject));
                Assert.True(mail != null, messages);
                Assert.Contains("To: clerk@bravoro.test", mail);
                // The form travels as an attachment named after the template, basic.xml.
                Assert.Contains("filename=\"basic.xml\"", mail);
            });
        }

        [Fact]
        public void AdoSubmitUpdatesTheQueriedRowInTheTable()
        {
            TestHost.InAspNet(() =>
            {
                Servers.Start();
                // useQueryAdapter sends the submit through the Ado query adapter, so the edited
                // data fields are written back to the table.
                ObtaLioService.Register(TestHost.Context(), QueryXsn("<xsf:query>" + Ado + "</xsf:query><xsf:submit><xsf:useQueryAdapter/></xsf:submit>", "<q:people name='Bob'/>"));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "query.xsn");
                form = ObtaLioService.UpdateForm(TestHost.PostBack(form.Xhtml, "xdoc_param_command", "Query"));
                // the record's name field, after the query field of the same value
                string field = Regex.Matches(form.Xhtml, "name=\"([^\"]*@name)\" value=\"Bob\"").Cast<Match>().Last().Groups[1].Value;
                // The post changes only that field, so the submit has exactly one edited value to
                // write.
                form = ObtaLioService.UpdateForm(TestHost.PostBack(form.Xhtml, "xdoc_param_command", "Submit", field, "Bobby"));
                Assert.False(form.Error, form.Message);
                using (var db = new OdbcConnection(Servers.Odbc))
                {
                    db.Open();
                    // Row 2 is the row the query returned, and its name column must now hold the
                    // edited value.
                    Assert.Equal("Bobby", new OdbcCommand("select name from people where id = 2", db).ExecuteScalar());
                }
            });
        }

        [Fact]
        public void SubmitRuleSetAssignsAndSubmitsThroughANamedAdapter()
        {
            TestHost.InAspNet(() =>
            {
                string file = Guid.NewGuid() + ".xml";
                // The adapter is declared under dataAdapters, not under submit, so it runs only
                // because the rule's submitAction names it; the assignment first sets field1 to
                // the literal "ruled", and the submitted file must show that value.
                Submit("<xsf:dataAdapters><xsf:davAdapter name='dav' submitAllowed='yes'><xsf:folderURL value='" + Servers.Url + "files/forms'/><xsf:fileName value='" + file + "'/></xsf:davAdapter></xsf:dataAdapters>"
                    + "<xsf:submit><xsf:ruleSetAction ruleSet='onSubmit'/></xsf:submit><xsf:ruleSets><xsf:ruleSet name='onSubmit'><xsf:rule caption='save'>"
                    + "<xsf:assignmentAction targetField='/my:myFields/my:field1' expression='&quot;ruled&quot;'/><xsf:submitAction adapter='dav'/></xsf:rule></xsf:ruleSet></xsf:ruleSets>");
                Assert.Contains("<my:field1>ruled</my:field1>", File.ReadAllText(Path.Combine(Servers.Www, "forms", file)));
            });
        }

        [Fact]
        public void SubmitRunsTheRuleSetBeforeOnSubmitRequest()
        {
            TestHost.InAspNet(() =>
            {
                Servers.Start();
                // The rule set sets field1 before the script's OnSubmitRequest reads it: field2
                // becomes 7 only if the rule ran first, and 0 if the order were reversed.
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic", "manifest.xsf", Manifest("<xsf:scripts language='jscript'><xsf:script src='script.js'/></xsf:scripts>"
                    + "<xsf:submit><xsf:ruleSetAction ruleSet='onSubmit'/><xsf:useScriptHandler/></xsf:submit><xsf:ruleSets><xsf:ruleSet name='onSubmit'><xsf:rule caption='mark'>"
                    + "<xsf:assignmentAction targetField='/my:myFields/my:field1' expression='&quot;ruled&quot;'/></xsf:rule></xsf:ruleSet></xsf:ruleSets>"),
                    "script.js", "function XDocument::OnSubmitRequest(eventObj) {\n XDocument.DOM.selectSingleNode('/my:myFields/my:field2').text = XDocument.DOM.selectSingleNode('/my:myFields/my:field1').text == 'ruled' ? '7' : '0';\n eventObj.ReturnStatus = true;\n}\n"));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn");
                form = ObtaLioService.UpdateForm(TestHost.PostBack(form.Xhtml, "xdoc_param_command", "Submit"));
                Assert.Contains("<my:field2>7</my:field2>", form.Xml);
                Assert.Contains("The form was submitted successfully.", Messages(form));
            });
        }

        [Fact]
        public void SubmitAnswersA401WithThePostedLogin()
        {
            TestHost.InAspNet(() =>
            {
                string file = Guid.NewGuid() + ".xml";
                Servers.Start();
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic", "manifest.xsf", Manifest("<xsf:submit><xsf:davAdapter name='dav' submitAllowed='yes'><xsf:folderURL value='" + Servers.Url + "secure/forms'/><xsf:fileName value='" + file + "'/></xsf:davAdapter></xsf:submit>")));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn");
                form = ObtaLioService.UpdateForm(TestHost.PostBack(form.Xhtml, "xdoc_param_command", "Submit"));
                // The secure folder requires a login, so the first submit fails, and the 401 is
                // reported in the messages rather than thrown.
                Assert.Contains("(401) Unauthorized", Messages(form));
                // the login dialog posts the connection's login and rebuilds the form with the command again
                form = ObtaLioService.UpdateForm(TestHost.PostBack(form.Xhtml, "xdoc_param_command", "Rebuild", "xdoc_param_rebuild_command", "Submit", "xdoc_param_unauth_name0", "dav",
                    "xdoc_param_unauth_auth0", "Basic", "xdoc_param_unauth_realm0", "bravoro", "xdoc_param_unauth_username0", "tester", "xdoc_param_unauth_password0", "secret"));
                // The Rebuild post carries the Basic login for the connection named dav, with the
                // suffix 0 marking the first failed connection, and the resubmitted form must
                // reach the folder.
                Assert.Contains("<my:field1>hello</my:field1>", File.ReadAllText(Path.Combine(Servers.Www, "forms", file)));
            });
        }

        [Fact]
        public void UnreachableServersGiveTheLoadAndSubmitMessages()
        {
            TestHost.InAspNet(() =>
            {
                // Both the load and the submit point at port 1 of the loopback address, and
                // Servers.Start is not called, so both connections fail.
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic", "manifest.xsf", Manifest("<xsf:dataObjects>" + DataObject("rows", "<xsf:xmlFileAdapter fileUrl='http://127.0.0.1:1/rows.xml'/>")
                    + "</xsf:dataObjects><xsf:submit><xsf:useHttpHandler href='http://127.0.0.1:1/Store.ashx' method='POST'/></xsf:submit>")));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn");
                // A load failure does not stop the build; it is reported in the form's messages.
                Assert.Contains("Error to load rows:", Messages(form));
                form = ObtaLioService.UpdateForm(TestHost.PostBack(form.Xhtml, "xdoc_param_command", "Submit"));
                Assert.Contains("Error to sumbit to Web Server:", Messages(form));
            });
        }

        /// <summary>Data/basic with a picker object in its view, built; the search post-back's answer.</summary>
        static string PickerSearch(string pickerObject, params string[] search)
        {
            // The picker object is put before the "Field one" block of view1.xsl, making it the
            // first picker in the view, which the search posts address as id 0.
            ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic", "view1.xsl", Put("basic", "view1.xsl", "<div>Field one:", pickerObject + "<div>Field one:")));
            ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn");
            // Only the search pairs are changed in the post-back, and the page it answers with is
            // returned.
            return ObtaLioService.UpdateForm(TestHost.PostBack(form.Xhtml, search)).Xhtml;
        }

        [Fact]
        public void PeoplePickerSearchFindsThePrincipals()
        {
            TestHost.InAspNet(() =>
            {
                Servers.Start();
                // The classid selects the people picker, xd:server points it at the local server,
                // and the search text "ann" should match exactly one principal.
                string answer = PickerSearch("<object classid='clsid:61e40d31-993d-4777-8fa0-19ca59b6d0bb' xd:server='" + Servers.Url + "' xd:SearchPeopleOnly='true'/>",
                    "xdoc_param_command", "SearchPrincipals", "xdoc_param_png_id", "0", "xdoc_param_png_search_text", "ann");
                // The C# literal holds two backslashes, which is how the account name's single
                // backslash appears inside the quoted script string.
                Assert.Contains("DisplayName: 'Ann Smith', AccountName: 'BRAVORO\\\\ann'", answer);
                Assert.DoesNotContain("Bob", answer);
            });
        }

        [Fact]
        public void ItemPickerSearchAsksTheConfiguredProvider()
        {
            TestHost.InAspNet(() =>
            {
                // The entity and result limit come from the object's param elements, and the
                // search text "B" should match one stored item.
                string answer = PickerSearch("<object classid='clsid:ad74fc20-e09f-4e47-8a87-1da49930867a'><param NAME='EntityName' VALUE='people'/><param NAME='MaxResults' VALUE='5'/></object>",
                    "xdoc_param_command", "SearchEXIItems", "xdoc_param_exi_id", "0", "xdoc_param_exi_search_text", "B");
                // the stand-in's store (stubs/ItemPickerDataProvider/Entities.xml): people Ann (1) and Bob (2)
                Assert.Contains("var ObtaLio_EXIItems = {'Headers':[{'Name':'id','IsIdentifierSet':true},{'Name':'name','IsIdentifierSet':false},{'Name':'city','IsIdentifierSet':false}],"
                    + "'Rows':[{'Fields':['2','Bob','Rome'],'EIR':'2'}]};", answer);
            });
        }
    }
}
