using System;
using System.IO;
using System.Linq;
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
            return File.ReadAllText(Path.Combine(TestHost.Root, "tests", "BravoRo.Tests", "Data", folder, file)).Replace(mark, text.Replace('\'', '"'));
        }

        /// <summary>Data/basic's manifest with the connections' elements added.</summary>
        static string Manifest(string connections)
        {
            return Put("basic", "manifest.xsf", "</xsf:xDocumentClass>", connections + "</xsf:xDocumentClass>");
        }

        /// <summary>Data/query, a form whose main data source is queried: its query connection and the query fields of template.xml.</summary>
        static byte[] QueryXsn(string connection, string queryFields, params string[] more)
        {
            return TestHost.Xsn("query", new[] { "manifest.xsf", Put("query", "manifest.xsf", "<!--CONNECTION-->", connection),
                "template.xml", Put("query", "template.xml", "<!--QUERY-->", queryFields) }.Concat(more).ToArray());
        }

        const string Ado = "<xsf:adoAdapter name='people' connectionString='Provider=SQLOLEDB.1;Data Source=dbserver;Initial Catalog=hr' commandText='select &quot;id&quot;,&quot;name&quot; from &quot;people&quot; as &quot;people&quot;' queryAllowed='yes' submitAllowed='yes'/>";

        static string DataObject(string name, string adapter)
        {
            return "<xsf:dataObject name='" + name + "' schema='" + name + ".xsd' initOnLoad='yes'><xsf:query>" + adapter + "</xsf:query></xsf:dataObject>";
        }

        /// <summary>The values the XPath selects in the form's secondary data source, joined by blanks.</summary>
        static string Values(ObtaLioForm form, string dataObject, string xpath)
        {
            var doc = (XmlDocument)form.InnerForm.DataTable[dataObject];
            Assert.True(doc != null, "no data source " + dataObject + ": " + form.Message);
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("dfs", "http://schemas.microsoft.com/office/infopath/2003/dataFormSolution");
            ns.AddNamespace("tns", "http://bravoro.test/");
            return string.Join(" ", doc.SelectNodes(xpath, ns).Cast<XmlNode>().Select(n => n.Value ?? n.InnerText));
        }

        [Fact]
        public void XmlFilesLoadFromTheXsnAndFromAUrl()
        {
            TestHost.InAspNet(() =>
            {
                Servers.Start();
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
                Assert.Equal("Ann Bob", Values(form, "people", "//@name"));
            });
        }

        [Fact]
        public void WebServiceConnectionLoadsTheOperationsAnswer()
        {
            TestHost.InAspNet(() =>
            {
                Servers.Start();
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic", "manifest.xsf", Manifest("<xsf:dataObjects>"
                    + DataObject("rows", "<xsf:webServiceAdapter name='rows' wsdlUrl='" + Servers.Url + "Data.asmx?WSDL' queryAllowed='yes'><xsf:operation name='GetRows' soapAction='http://bravoro.test/GetRows' serviceUrl='" + Servers.Url + "Data.asmx'><xsf:input source='GetRows.xml'/></xsf:operation></xsf:webServiceAdapter>")
                    + "</xsf:dataObjects>"), "GetRows.xml", "<dfs:myFields xmlns:dfs='http://schemas.microsoft.com/office/infopath/2003/dataFormSolution' xmlns:tns='http://bravoro.test/'><dfs:queryFields><tns:GetRows/></dfs:queryFields><dfs:dataFields/></dfs:myFields>"));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn");
                Assert.Equal("Ann Bob", Values(form, "rows", "//dfs:dataFields//tns:string"));
            });
        }

        [Fact]
        public void SharePointListConnectionLoadsTheListItems()
        {
            TestHost.InAspNet(() =>
            {
                Servers.Start();
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic", "manifest.xsf", Manifest("<xsf:dataObjects>"
                    + DataObject("contacts", "<xsf:sharepointListAdapter name='contacts' siteUrl='" + Servers.Url + "' sharepointGuid='{6D1B1A3C-0000-4000-8000-000000000001}' infopathGroup='Contacts' queryAllowed='yes'><xsf:field sharepointName='Title' infopathName='Title'/><xsf:field sharepointName='City' infopathName='City'/></xsf:sharepointListAdapter>")
                    + "</xsf:dataObjects>")));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn");
                Assert.Equal("Ann Oslo Bob Rome", Values(form, "contacts", "//dfs:Contacts/@*"));
            });
        }

        [Fact]
        public void AdoQueryFillsTheDataFieldsWithTheMatchingRows()
        {
            TestHost.InAspNet(() =>
            {
                Servers.Start();
                ObtaLioService.Register(TestHost.Context(), QueryXsn("<xsf:query>" + Ado + "</xsf:query>", "<q:people name='Bob'/>"));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "query.xsn");
                form = ObtaLioService.UpdateForm(TestHost.PostBack(form, "Query"));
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
                ObtaLioService.Register(TestHost.Context(), QueryXsn("<xsf:query><xsf:webServiceAdapter name='find' wsdlUrl='" + Servers.Url + "Data.asmx?WSDL' queryAllowed='yes'><xsf:operation name='Find' soapAction='http://bravoro.test/Find' serviceUrl='" + Servers.Url + "Data.asmx'/></xsf:webServiceAdapter></xsf:query>",
                    "<tns:Find><tns:name>Bob</tns:name></tns:Find>"));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "query.xsn");
                form = ObtaLioService.UpdateForm(TestHost.PostBack(form, "Query"));
                Assert.False(form.Error, form.Message);
                Assert.Contains("<div class=\"found\">Bob found</div>", form.Xhtml);
            });
        }
    }
}
