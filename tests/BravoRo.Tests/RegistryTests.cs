/*
 * Registers XSN archives built by TestHost.Xsn in ObtaLioService's static registry and checks what
 * the registry then reports: the key, the listing, manifest lookup and removal, replacement by
 * stamp, the one-XSN limit and failures. Each test runs its body through TestHost.InAspNet, which
 * creates a new ASP.NET application domain and unloads it afterwards, so one test's registrations
 * do not reach the next.
 */
using System;
using BravoRo.Service;
using BravoRo.Service.Entity;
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
                // The returned key equals the manifest's PublishUrl, as the assertions below
                // check.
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
        public void RegisterWithMD5ReplacesTheXsnOnlyWhenTheStampChanges()
        {
            TestHost.InAspNet(() =>
            {
                byte[] xsn = TestHost.Xsn("basic");
                Assert.True(ObtaLioService.RegisterWithMD5(TestHost.Context(), "forms/basic.xsn", xsn, "", "v1"));
                Manifest first = ObtaLioService.GetManifest("forms/basic.xsn");
                Assert.Equal("v1", ObtaLioService.GetMD5("forms/basic.xsn"));
                // Registering again with the same stamp "v1" still reports true, and the stored
                // Manifest stays the very same instance; the stamp "v2" then yields a new
                // instance.
                Assert.True(ObtaLioService.RegisterWithMD5(TestHost.Context(), "forms/basic.xsn", xsn, "", "v1"));
                Assert.Same(first, ObtaLioService.GetManifest("forms/basic.xsn"));
                Assert.True(ObtaLioService.RegisterWithMD5(TestHost.Context(), "forms/basic.xsn", xsn, "", "v2"));
                Assert.NotSame(first, ObtaLioService.GetManifest("forms/basic.xsn"));
                Assert.Equal("v2", ObtaLioService.GetMD5("forms/basic.xsn"));
            });
        }

        [Fact]
        public void UnlicensedRegistryTakesOneXsn()
        {
            TestHost.InAspNet(() =>
            {
                byte[] xsn = TestHost.Xsn("basic");
                var context = new ObtaLioContext();
                string filesReady = null;
                // The handler records the manifest's folder, so a non-null value proves the event
                // fired during Register.
                context.TemplateFilesReadyEvent += manifest => filesReady = manifest.Folder;
                Assert.True(ObtaLioService.Register(TestHost.Context(), context, "a.xsn", xsn, ""));
                Assert.NotNull(filesReady);
                ObtaLioService.License("ed4+not-a-key");
                // Under this licence key a second name is refused with false, while registering
                // the already held a.xsn again still succeeds.
                Assert.False(ObtaLioService.Register(TestHost.Context(), "b.xsn", xsn, ""));
                Assert.True(ObtaLioService.Register(TestHost.Context(), "a.xsn", xsn, ""));
                Assert.Equal(new[] { "a.xsn" }, ObtaLioService.List());
            });
        }

        [Fact]
        public void XsnWithoutManifestOrTemplateFailsWithTheLibrarysError()
        {
            TestHost.InAspNet(() =>
            {
                // A null text removes that file from the archive; without manifest.xsf or
                // template.xml, registration throws and leaves the registry empty.
                Assert.Throws<ObtaLioException>(() => ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic", "manifest.xsf", null)));
                Assert.Throws<ObtaLioException>(() => ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic", "template.xml", null)));
                Assert.Empty(ObtaLioService.List());
            });
        }
    }
}
