/*
 * Exercises the EditPane, EditMenu and Manager web parts as they render inside an ASP.NET Page,
 * against a document library folder kept under the application's App_Data/SharePoint. Library
 * recreates that folder with the basic template and one saved form; Render puts a FormDigest and
 * the part on a fresh Page and runs the request through it, as a GET with a query or as a POST of
 * a form body; Posted rebuilds that body from the inputs of the previous answer, so each step of a
 * test continues from the page the last step rendered. The tests cover creating, reopening and
 * saving a form, a partial update post-back, the menu's links, and listing and removing a
 * registered template.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using BravoRo.EditPart;
using BravoRo.Service;
using Microsoft.SharePoint.WebControls;
using Xunit;

namespace BravoRo.Tests
{
    // 001's web parts on a page, as SharePoint serves them, over the stand-in's site <app>/App_Data/SharePoint
    public class EditPartTests
    {
        /// <summary>
        /// URLs under this address map to the Lib folder that Library creates, e.g. Lib/first.xml
        /// is the file first.xml there.
        /// </summary>
        const string Lib = "http://127.0.0.1/Lib";
        /// <summary>
        /// Opens a new form from the library's template, to be stored in the library folder itself.
        /// </summary>
        const string New = "initAction=new&templateUrl=" + Lib + "/Forms/template.xsn&folderUrl=" + Lib;

        // a fresh document library Lib holding the basic template and a form of it
        static string Library()
        {
            string lib = Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "SharePoint", "Lib");
            // The library is deleted recursively first, so files saved by an earlier test, such as
            // first.xml, cannot leak into this one.
            if (Directory.Exists(lib)) Directory.Delete(lib, true);
            Directory.CreateDirectory(Path.Combine(lib, "Forms"));
            File.WriteAllBytes(Path.Combine(lib, "Forms", "template.xsn"), TestHost.Xsn("basic"));
            // The form's href is rewritten to the template's absolute library URL, so opening the
            // form finds the template there.
            File.WriteAllText(Path.Combine(lib, "form.xml"), File.ReadAllText(Path.Combine(TestHost.Root, "tests", "BravoRo.Tests", "Data", "basic", "template.xml"))
                .Replace("href=\"basic.xsn\"", "href=\"" + Lib + "/Forms/template.xsn\""));
            return lib;
        }

        // the page with the form digest and the part on it, requested with query, or posted the form with it
        static string Render(Control part, string page, string query, string form = null)
        {
            var output = new StringWriter();
            var p = new Page();
            p.Controls.Add(new FormDigest());
            p.Controls.Add(part);
            ((IHttpHandler)p).ProcessRequest(form == null ? TestHost.Context(query, page, output) : TestHost.PostForm(page, query, form, output));
            // The response is flushed so the buffered page reaches the writer before it is read.
            HttpContext.Current.Response.Flush();
            return output.ToString();
        }

        // the named inputs of html as the browser posts them, with the changes (name, value, …)
        static string Posted(string html, params string[] changes)
        {
            // The backreferences require the closing quote to match the opening one, and values
            // are HTML-decoded as a browser would post them; only inputs whose value attribute
            // directly follows their name are picked up, and a repeated name makes ToDictionary
            // throw.
            var fields = Regex.Matches(html, "name=(['\"])(.*?)\\1 value=(['\"])(.*?)\\3").Cast<Match>()
                .ToDictionary(m => m.Groups[2].Value, m => HttpUtility.HtmlDecode(m.Groups[4].Value));
            // The changes come in name and value pairs, each replacing or adding one field.
            for (int i = 0; i < changes.Length; i += 2) fields[changes[i]] = changes[i + 1];
            // Both keys and values are escaped, so names with a colon such as my:field1 survive
            // the round trip.
            return string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
        }

        [Fact]
        public void NewOpensTheTemplateAndCreateStoresTheFormInTheLibrary()
        {
            TestHost.InAspNet(() =>
            {
                string lib = Library();
                string html = Render(new EditPane(), "EditPart.aspx", New);
                Assert.Contains("value=\"hello\"", html);
                // Posting a fileName with the edited field creates first.xml in the library, and
                // the answer carries the new file's URL.
                html = Render(new EditPane(), "EditPart.aspx", New, Posted(html, "fileName", "first", "xdoc_doc_0_0_my:field1", "typed"));
                Assert.Contains("<my:field1>typed</my:field1>", File.ReadAllText(Path.Combine(lib, "first.xml")));
                Assert.Contains("name='fileUrl' value=\"" + Lib + "/first.xml\"", html);
            });
        }

        [Fact]
        public void EditReopensTheFileAndSaveWritesTheChangeBack()
        {
            TestHost.InAspNet(() =>
            {
                string lib = Library();
                string html = Render(new EditPane(), "EditPart.aspx", "initAction=edit&initFileURL=" + Lib + "/form.xml");
                Assert.Contains("value=\"hello\"", html);
                // The query is empty, so the posted fields alone tell the part which file to write
                // back.
                Render(new EditPane(), "EditPart.aspx", "", Posted(html, "xdoc_doc_0_0_my:field1", "changed"));
                Assert.Contains("<my:field1>changed</my:field1>", File.ReadAllText(Path.Combine(lib, "form.xml")));
            });
        }

        [Fact]
        public void UpdatePostBackAnswersWithTheValidatedView()
        {
            TestHost.InAspNet(() =>
            {
                Library();
                string html = Render(new EditPane(), "EditPart.aspx", New);
                // The update post names the field to refresh and gives it "abc", a value field2
                // does not accept, together with the bracket marker the answer is wrapped in.
                html = Render(new EditPane(), "EditPart.aspx", "action=updateXMLForm&" + Posted(html, "xdoc_param_command", "Refresh",
                    "xdoc_param_ajax_bracket", "--x--", "xdoc_param_update_id", "_0_1_my:field2", "xdoc_doc_0_1_my:field2", "abc"));
                Assert.Contains("----x----<div id=\"_0_my:myFields\">", html);
                // The refreshed field comes back flagged with a schema error under its JetId.
                Assert.Contains("type=\"schema\" JetId=\"_0_1_my:field2\"", html);
            });
        }

        [Fact]
        public void EditMenuLinksOpenEditPaneForANewFormAndForAnItem()
        {
            TestHost.InAspNet(() =>
            {
                Library();
                string html = Render(new EditMenu(), "Lib/Forms/AllItems.aspx", "");
                // The menu derives the template and folder URLs from the page's own path,
                // Lib/Forms.
                Assert.Contains("var templateUrl = '" + Lib + "/Forms/template.xsn';var folderUrl = '" + Lib + "';", html);
                Assert.Contains("'http://127.0.0.1/BravoRo/ObtaLio EditPart.aspx?initAction=new&templateUrl=' + templateUrl + '&folderUrl=' + folderUrl", html);
                Assert.Contains("'http://127.0.0.1/BravoRo/ObtaLio EditPart.aspx?initAction=edit&initFileURL=' + URL", html);
            });
        }

        [Fact]
        public void ManagerListsTheRegisteredTemplateAndRemovesIt()
        {
            TestHost.InAspNet(() =>
            {
                Library();
                Render(new EditPane(), "EditPart.aspx", New);
                string html = Render(new Manager(), "Manager.aspx", "");
                // The delete link carries the template URL escaped with lowercase hex, and
                // carriage returns are removed so the check holds with either line ending.
                Assert.Contains("ObtaLio EditPart Manager.aspx?DelURI=\nhttp%3a%2f%2f127.0.0.1%2fLib%2fForms%2ftemplate.xsn", html.Replace("\r", ""));
                html = Render(new Manager(), "Manager.aspx", "DelURI=" + Lib + "/Forms/template.xsn");
                Assert.DoesNotContain(Lib, html);
                // The template was registered only by the EditPane render above, so removing it
                // leaves no registrations at all.
                Assert.Empty(ObtaLioService.List());
            });
        }
    }
}
