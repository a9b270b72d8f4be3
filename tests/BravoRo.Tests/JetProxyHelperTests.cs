/*
 * Walks the proxy client through the whole life of one template: license, register, list, build
 * from the template and from XML, reload and update from posted requests, then remove. Once the
 * template is removed, the test expects building to fail with a message.
 */
using System;
using BravoRo.ServiceClient;
using Xunit;

namespace BravoRo.Tests
{
    public class JetProxyHelperTests
    {
        [Fact]
        public void ClientRegistersBuildsReloadsAndUpdatesThroughJetProxy()
        {
            TestHost.InAspNet(() =>
            {
                JetProxyHelper client = JetProxyHelper.getInstance();
                // TestHost.Context() is called only for its effect on the ASP.NET scope; its
                // result is discarded.
                TestHost.Context();
                client.license("ed4+not-a-key");
                Assert.True(client.register("onlyone.xsn", TestHost.Xsn("basic"), ""));
                Assert.True(client.containsXSN("onlyone.xsn"));
                Assert.Equal(new[] { "onlyone.xsn" }, client.list());

                Form form = client.buildFormByTemplate("onlyone.xsn", "");
                Assert.False(form.Error, form.Message);
                Assert.Contains("<my:field1>hello</my:field1>", form.Xml);

                // Building from XML takes the given document instead of the template default, so
                // the renamed value shows in the XHTML.
                form = client.buildFormByXML("onlyone.xsn", form.Xml.Replace("hello", "opened"), "");
                Assert.Contains("value=\"opened\"", form.Xhtml);

                // The posted value saved replaces opened, so the reloaded XML follows the post,
                // not the earlier build.
                form = client.reloadForm(TestHost.PostBack(form.Xhtml, "xdoc_doc_0_0_my:field1", "saved").Request, "");
                Assert.Contains("<my:field1>saved</my:field1>", form.Xml);
                Assert.True(form.Valid);

                form = client.updateForm(TestHost.PostBack(form.Xhtml, "xdoc_param_command", "View", "xdoc_param_view_id", "1").Request, "");
                Assert.False(form.Error, form.Message);
                Assert.Contains("Second view of saved", form.Xhtml);

                client.remove("onlyone.xsn");
                Assert.Empty(client.list());
                // After remove, the build does not throw; it returns an error form whose message
                // names the missing template.
                form = client.buildFormByTemplate("onlyone.xsn", "");
                Assert.True(form.Error);
                Assert.Contains("no xsn onlyone.xsn", form.Message);
            });
        }
    }
}
