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
        /// <summary>Data/basic's manifest with the connections' elements added.</summary>
        static string Manifest(string connections)
        {
            string manifest = File.ReadAllText(Path.Combine(TestHost.Root, "tests", "BravoRo.Tests", "Data", "basic", "manifest.xsf"));
            return manifest.Replace("</xsf:xDocumentClass>", connections.Replace('\'', '"') + "</xsf:xDocumentClass>");
        }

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
                    + DataObject("people", "<xsf:adoAdapter connectionString='Provider=SQLOLEDB.1;Data Source=dbserver;Initial Catalog=hr' commandText='select &quot;id&quot;,&quot;name&quot; from &quot;people&quot; as &quot;people&quot;' queryAllowed='yes'/>")
                    + "</xsf:dataObjects>")));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn");
                Assert.Equal("Ann Bob", Values(form, "people", "//@name"));
            });
        }
    }
}
