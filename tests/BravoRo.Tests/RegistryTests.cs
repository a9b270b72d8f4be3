using System;
using BravoRo.Service;
using Xunit;

namespace BravoRo.Tests
{
    public class RegistryTests
    {
        [Fact]
        public void RegisterKeysTheXsnByItsPublishUrl()
        {
            TestHost.InAspNet(() =>
            {
                string key = ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic"));
                Assert.Equal("basic.xsn", key);
                Assert.Equal(new[] { "basic.xsn" }, ObtaLioService.List());
                Assert.True(ObtaLioService.ContainsXSN("basic.xsn"));
                Assert.Equal("basic.xsn", ObtaLioService.GetManifest("basic.xsn").PublishUrl);
                ObtaLioService.Remove("basic.xsn");
                Assert.False(ObtaLioService.ContainsXSN("basic.xsn"));
            });
        }

        [Fact]
        public void BuildFormByTemplateShowsTheTemplateValuesInTheView()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic"));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn");
                Assert.False(form.Error, form.Message);
                Assert.Contains("<my:field1>hello</my:field1>", form.Xml);
                Assert.Contains("Field one:", form.Xhtml);
                Assert.Contains("hello", form.Xhtml);
                Assert.True(form.Valid);
            });
        }
    }
}
