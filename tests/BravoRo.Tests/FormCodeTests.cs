/*
 * Exercises the form code packed in the formcode template: each test registers and builds the form
 * through Build, then posts a command back with TestHost.PostBack and checks what the managed and
 * JScript handlers leave behind. The handlers' entries appear in my:log in the form's XML, and
 * their alerts, views and messages appear in the XHTML. Every post-back runs inside
 * TestHost.InAspNet, because UpdateForm and ReloadForm work on a request built from the previous
 * answer's XHTML. The export tests pass an InlineFilePath setting to InAspNet and use Exported to
 * follow the path in the answer's script to a file on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using BravoRo.Service;
using Xunit;

namespace BravoRo.Tests
{
    /// <summary>Form code in the XSN: managed (FormCode.dll, built from FormCode.cs) and JScript (script.js); each handler logs to my:log.</summary>
    public class FormCodeTests
    {
        /// <summary>
        /// Registers the formcode template under the test context and builds a fresh form from it.
        /// The assertion carries the service's message, so a failed build shows its reason instead
        /// of a later, unrelated mismatch.
        /// </summary>
        static ObtaLioForm Build()
        {
            ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("formcode"));
            ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "formcode.xsn");
            Assert.False(form.Error, form.Message);
            return form;
        }

        /// <summary>
        /// The expected log puts the managed load entry before the JScript one, so the order in
        /// which the two handlers run is part of the check, not only that both ran.
        /// </summary>
        [Fact]
        public void OnLoadRunsTheFormCode()
        {
            // the JScript walks the fields with an Enumerator and reads the first by item()
            TestHost.InAspNet(() => Assert.Contains("<my:log>cs load;js load my:field1 my:field2 my:log hello;", Build().Xml));
        }

        [Fact]
        public void OnAfterChangeRunsForTheChangedField()
        {
            TestHost.InAspNet(() =>
            {
                // The post-back names _0_0_my:field1 as the updated control and gives it the value
                // bye. Both OnAfterChange handlers must therefore see the posted value, not the
                // one the form was built with.
                ObtaLioForm form = ObtaLioService.UpdateForm(TestHost.PostBack(Build().Xhtml, "xdoc_param_command", "Refresh", "xdoc_param_update_id", "_0_0_my:field1", "xdoc_doc_0_0_my:field1", "bye"));
                Assert.Contains("cs changed bye;js changed bye;", form.Xml);
            });
        }

        [Fact]
        public void OnClickRunsForTheButton()
        {
            TestHost.InAspNet(() =>
            {
                // The Button command with CTRL3_5 selects the button whose OnClick handlers run;
                // both handlers add a clicked entry to the log.
                ObtaLioForm form = ObtaLioService.UpdateForm(TestHost.PostBack(Build().Xhtml, "xdoc_param_command", "Button", "xdoc_param_button", "CTRL3_5"));
                Assert.Contains("cs clicked;js clicked;", form.Xml);
                // the managed handler reaches the UI, the view and the DOM through the InfoPath interfaces
                Assert.Contains("alert( 'cs alert' );", form.Xhtml);
                Assert.Contains("Second view", form.Xhtml);
                Assert.Contains("<note>fields 3</note>", form.Xml);
            });
        }

        [Fact]
        public void OnValidateReportsTheFieldError()
        {
            TestHost.InAspNet(() =>
            {
                // The value 11 is one above the limit named in both messages, so the form turns
                // invalid and each handler's error text reaches the XHTML.
                ObtaLioForm form = ObtaLioService.UpdateForm(TestHost.PostBack(Build().Xhtml, "xdoc_param_command", "Refresh", "xdoc_param_update_id", "_0_1_my:field2", "xdoc_doc_0_1_my:field2", "11"));
                Assert.False(form.Valid);
                Assert.Contains("cs: at most 10", form.Xhtml);
                Assert.Contains("js: at most 10", form.Xhtml);
            });
        }

        [Fact]
        public void OnSwitchViewRunsWhenTheViewChanges()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioForm form = ObtaLioService.UpdateForm(TestHost.PostBack(Build().Xhtml, "xdoc_param_command", "View", "xdoc_param_view_id", "1"));
                Assert.Contains("Second view", form.Xhtml);
                // The expected text has two consecutive managed entries, so a single run of the
                // handler would fail this assertion.
                Assert.Contains("cs switched;cs switched;", form.Xml);
            });
        }

        [Fact]
        public void OnSubmitRequestRunsOnSubmit()
        {
            TestHost.InAspNet(() =>
            {
                // Only the managed submit entry is checked in the XML; the success text is part of
                // the submit answer in the XHTML.
                ObtaLioForm form = ObtaLioService.UpdateForm(TestHost.PostBack(Build().Xhtml, "xdoc_param_command", "Submit"));
                Assert.Contains("cs submitted;", form.Xml);
                Assert.Contains("The form was submitted successfully.", form.Xhtml);
            });
        }

        [Fact]
        public void ReloadFormRunsOnSaveForm()
        {
            TestHost.InAspNet(() =>
            {
                // the form's XML is the whole XML that OnSaveForm returns (cached in the session by OnLoad)
                ObtaLioForm form = ObtaLioService.ReloadForm(TestHost.PostBack(Build().Xhtml));
                Assert.Contains("cs saved;", form.Xml);
            });
        }

        [Fact]
        public void FormCodeMailsTheView()
        {
            // Servers.Start runs before the ASP.NET scope; the test then reads the sent mails as
            // files from the Servers.Mail folder.
            Servers.Start();
            TestHost.InAspNet(() =>
            {
                // Clearing earlier mails lets Assert.Single count only the mail sent by this
                // click.
                foreach (string old in Directory.GetFiles(Servers.Mail)) File.Delete(old);
                ObtaLioForm form = ObtaLioService.UpdateForm(TestHost.PostBack(Build().Xhtml, "xdoc_param_command", "Button", "xdoc_param_button", "CTRL7_5"));
                string[] mails = Directory.GetFiles(Servers.Mail);
                Assert.Single(mails);
                // Removes quoted-printable soft line breaks (an equals sign at a line end), so
                // text split across encoded lines can be matched whole.
                string mail = File.ReadAllText(mails[0]).Replace("=\r\n", "").Replace("=\n", "");
                Assert.Contains("Subject: The form", mail);
                Assert.Contains("Field one:", mail);
            });
        }

        /// <summary>The file a printable version opens: the path of its window.open, in the application's folder.</summary>
        static string Exported(ObtaLioForm form)
        {
            // Captures the quoted path that follows window.location.host in the answer's script.
            // When no path is found, the assertion prints the whole XHTML.
            Match path = Regex.Match(form.Xhtml, "window.location.host \\+ '([^']+)'");
            Assert.True(path.Success, form.Xhtml);
            // MapPath turns the site-relative path into a file path under the application folder,
            // so the test can read the exported file.
            return TestHost.MapPath(path.Groups[1].Value);
        }

        [Fact]
        public void ExportsThePrintableHtml()
        {
            TestHost.InAspNet(() =>
            {
                // ObtaLio_ExportHTML4FF is sent as the button id; the trailing pair gives InAspNet
                // the InlineFilePath setting /inline for this test.
                ObtaLioForm form = ObtaLioService.UpdateForm(TestHost.PostBack(Build().Xhtml, "xdoc_param_command", "Button", "xdoc_param_button", "ObtaLio_ExportHTML4FF"));
                string html = File.ReadAllText(Exported(form));
                Assert.StartsWith("<html>", html);
                Assert.Contains("hello", html);
            }, "InlineFilePath", "/inline");
        }

        [Fact]
        public void ExportsTheMht()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioForm form = ObtaLioService.UpdateForm(TestHost.PostBack(Build().Xhtml, "xdoc_param_command", "Button", "xdoc_param_button", "ObtaLio_ExportMHT"));
                string mht = File.ReadAllText(Exported(form));
                Assert.StartsWith("MIME-Version: 1.0", mht);
                Assert.Contains("hello", mht);
            }, "InlineFilePath", "/inline");
        }

        [Fact]
        public void ExportsThePdfThroughWord()
        {
            TestHost.InAspNet(() =>
            {
                // This test posts the same button as the MHT export, but with ExportPrintablePDF
                // set to true the exported file starts with a PDF header instead.
                ObtaLioForm form = ObtaLioService.UpdateForm(TestHost.PostBack(Build().Xhtml, "xdoc_param_command", "Button", "xdoc_param_button", "ObtaLio_ExportMHT"));
                Assert.StartsWith("%PDF-", File.ReadAllText(Exported(form)));
            }, "InlineFilePath", "/inline", "ExportPrintablePDF", "true");
        }
    }
}
