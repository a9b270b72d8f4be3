/*
 * Tests the ways ObtaLioService builds a form from the registered basic template: from its own
 * template.xml, from a given XML, by merging several XML documents, by merging parameters into the
 * template, and by reloading the fields of a posted page. They also check that the onLoad rule set
 * goes past a stop rule whose condition fails, that per-form and per-user caches decide whether a
 * page's session data is lost, and that an ObtaLioContext picks the view, role, validation and
 * read-only mode and raises its document events once each. Every test registers the template first
 * and then builds inside TestHost.InAspNet; the checks read form.Xml for the data and form.Xhtml
 * for the rendered view.
 */
using System;
using BravoRo.Service;
using Xunit;

namespace BravoRo.Tests
{
    public class FormBuildTests
    {
        /// <summary>
        /// {0} fills field1 and {1} fills field2; the href processing instruction ties the document
        /// to the registered basic.xsn.
        /// </summary>
        const string Xml = "<?xml version=\"1.0\"?><?mso-infoPathSolution solutionVersion=\"1.0.0.1\" href=\"basic.xsn\" ?><my:myFields xmlns:my=\"http://schemas.microsoft.com/office/infopath/2003/myXSD/2010-01-01T00:00:00\"><my:field1>{0}</my:field1><my:field2>{1}</my:field2></my:myFields>";
        /// <summary>
        /// Has field1 only, so a merge must take field2 from another source.
        /// </summary>
        const string Field1Only = "<?xml version=\"1.0\"?><?mso-infoPathSolution solutionVersion=\"1.0.0.1\" href=\"basic.xsn\" ?><my:myFields xmlns:my=\"http://schemas.microsoft.com/office/infopath/2003/myXSD/2010-01-01T00:00:00\"><my:field1>{0}</my:field1></my:myFields>";

        [Fact]
        public void BuildFormByTemplateShowsTheTemplateValuesInTheView()
        {
            TestHost.InAspNet(() =>
            {
                // With no file pairs the xsn is packed from Data/basic unchanged.
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic"));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn");
                Assert.False(form.Error, form.Message);
                Assert.Contains("<my:field1>hello</my:field1>", form.Xml);
                Assert.Contains("Field one: <input", form.Xhtml);
                Assert.Contains("value=\"hello\"", form.Xhtml);
                Assert.True(form.Valid);
            });
        }

        [Fact]
        public void OpenRulesGoOnPastAStopRuleWhoseConditionFails()
        {
            TestHost.InAspNet(() =>
            {
                // The template's field1 is "hello", so the stop rule's condition fails and its
                // exitRuleSet does not run; the next rule then sets field2 to 9, which would not
                // happen if the stop rule ended the set regardless of its condition.
                string manifest = System.IO.File.ReadAllText(System.IO.Path.Combine(TestHost.Root, "tests", "BravoRo.Tests", "Data", "basic", "manifest.xsf")).Replace("</xsf:xDocumentClass>",
                    "<xsf:onLoad><xsf:ruleSetAction ruleSet=\"open\"/></xsf:onLoad><xsf:ruleSets><xsf:ruleSet name=\"open\">"
                    + "<xsf:rule caption=\"stop\" condition=\"/my:myFields/my:field1 = &quot;other&quot;\"><xsf:exitRuleSet/></xsf:rule>"
                    + "<xsf:rule caption=\"mark\"><xsf:assignmentAction targetField=\"/my:myFields/my:field2\" expression=\"9\"/></xsf:rule></xsf:ruleSet></xsf:ruleSets></xsf:xDocumentClass>");
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic", "manifest.xsf", manifest));
                ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn");
                Assert.Contains("<my:field2>9</my:field2>", form.Xml);
            });
        }

        [Fact]
        public void BuildFormByXmlShowsTheGivenValues()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic"));
                ObtaLioForm form = ObtaLioService.BuildFormByXML(TestHost.Context(), "basic.xsn", string.Format(Xml, "opened", "7"));
                Assert.Contains("<my:field1>opened</my:field1>", form.Xml);
                Assert.Contains("value=\"opened\"", form.Xhtml);
                Assert.Contains("value=\"7\"", form.Xhtml);
                Assert.True(form.Valid);
            });
        }

        [Fact]
        public void BuildFormByMergerKeepsTheFirstValuesAndAddsWhatItLacks()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic"));
                // The first document lacks field2, so field2 comes from the second document, while
                // the second document's field1 does not replace "first".
                ObtaLioForm form = ObtaLioService.BuildFormByMerger(TestHost.Context(), "basic.xsn", new[] { string.Format(Field1Only, "first"), string.Format(Xml, "second", "9") });
                Assert.Contains("<my:field1>first</my:field1><my:field2>9</my:field2>", form.Xml);
                Assert.Contains("value=\"9\"", form.Xhtml);
            });
        }

        [Fact]
        public void BuildFormByTemplateMergerMergesTheParametersIntoTheTemplate()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic", "template.xml", string.Format(Field1Only, "from template")));
                // The template supplies field1, and the parameter document only adds the field2
                // the template lacks; its own field1 is not used.
                ObtaLioForm form = ObtaLioService.BuildFormByTemplateMerger(TestHost.Context(), "basic.xsn", string.Format(Xml, "param", "5"));
                Assert.Contains("<my:field1>from template</my:field1><my:field2>5</my:field2>", form.Xml);
            });
        }

        [Fact]
        public void ReloadFormRebuildsTheXmlFromThePostedFields()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic"));
                ObtaLioForm built = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn");
                // Only field1 is changed in the post; the other fields are rebuilt from the page's
                // inputs as they were rendered.
                ObtaLioForm form = ObtaLioService.ReloadForm(TestHost.PostBack(built.Xhtml, "xdoc_doc_0_0_my:field1", "typed"));
                Assert.False(form.Error, form.Message);
                Assert.Contains("<my:field1>typed</my:field1>", form.Xml);
                Assert.Contains("<my:field2>2</my:field2>", form.Xml);
            });
        }

        [Fact]
        public void FormSessionLivesUntilTheFormCacheIsCleared()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic"));
                string page = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn").Xhtml;
                // Right after the build, the page's form session is still present.
                Assert.False(ObtaLioService.IsFormSessionDataLost(TestHost.PostBack(page)));
                ObtaLioService.ClearFormCache(TestHost.PostBack(page));
                // Clearing that form's cache is enough to make its page report lost session data.
                Assert.True(ObtaLioService.IsFormSessionDataLost(TestHost.PostBack(page)));

                page = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "basic.xsn").Xhtml;
                // Clearing the user's cache also drops the new form's session, without naming the
                // form.
                ObtaLioService.ClearUserCache(TestHost.Context());
                Assert.True(ObtaLioService.IsFormSessionDataLost(TestHost.PostBack(page)));
            });
        }

        [Fact]
        public void ContextChoosesViewRoleAndEditingAndHearsTheDocument()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("basic"));
                // The text "not a number" in field2 makes the form invalid, which the first build
                // shows without any context.
                string bad = string.Format(Xml, "x", "not a number");
                ObtaLioForm form = ObtaLioService.BuildFormByXML(TestHost.Context(), "basic.xsn", bad);
                Assert.False(form.Valid);
                Assert.DoesNotContain("ObtaLio_NoValidation", form.Xhtml);

                var context = new ObtaLioContext();
                context.ViewName = "View 2";
                context.UserRole = "manager";
                // NoValidation shows up as a script flag in the page, and IsReadonly as the
                // xdoc_param_readonly input.
                context.NoValidation = true;
                context.IsReadonly = true;
                int ready = 0, completed = 0;
                // The handlers only count calls, so the asserts below check that one build raises
                // each event exactly once.
                context.XmlDocumentReadyEvent += f => ready++;
                context.XmlDocumentCompletedEvent += f => completed++;
                form = ObtaLioService.BuildFormByXML(TestHost.Context(), context, "basic.xsn", bad);
                // View 2 renders field1 inside its own text, which proves the chosen view was
                // used.
                Assert.Contains("Second view of x", form.Xhtml);
                Assert.Contains("Role: manager", form.Xhtml);
                Assert.Contains("ObtaLio_NoValidation = true;", form.Xhtml);
                Assert.Contains("name=\"xdoc_param_readonly\" value=\"True\"", form.Xhtml);
                Assert.Equal(1, ready);
                Assert.Equal(1, completed);
            });
        }
    }
}
