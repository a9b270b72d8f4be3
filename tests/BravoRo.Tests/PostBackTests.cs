/*
 * Tests the post-back cycle of ObtaLioService. Each test registers the "postback" template from
 * test data and opens a form from it. It then posts the previous form's fields back with a command
 * such as Refresh, XmlToEdit, View, Button, Rebuild, New, File or LoadInkPictures, and checks the
 * returned form's XML, rendered XHTML and Valid flag. Each step continues from the form the
 * previous step returned, so Open must come first. Every test runs inside TestHost.InAspNet, which
 * can take setting name/value pairs after the action, as EnableFormFieldsCache shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using BravoRo.Service;
using Xunit;

namespace BravoRo.Tests
{
    public class PostBackTests
    {
        /// <summary>A post-back of the form's fields through ObtaLioService.UpdateForm.</summary>
        static ObtaLioForm Post(ObtaLioForm form, params string[] changes)
        {
            // Stops at the step that failed and shows its message there. Without this, an error
            // form would go on into the next post and fail later in a way that is harder to read.
            Assert.False(form.Error, form.Message);
            // The changes are alternating field names and values, sent with the fields found in
            // the previous form's Xhtml.
            return ObtaLioService.UpdateForm(TestHost.PostBack(form.Xhtml, changes));
        }

        /// <summary>
        /// Empty arguments use the template's data files as they are. Pairs such as "manifest.xsf"
        /// and its text replace that file in the template.
        /// </summary>
        static ObtaLioForm Open(params string[] fileAndText)
        {
            // The template must be registered under this name before BuildFormByTemplate can find
            // "postback.xsn".
            ObtaLioService.Register(TestHost.Context(), TestHost.Xsn("postback", fileAndText));
            ObtaLioForm form = ObtaLioService.BuildFormByTemplate(TestHost.Context(), "postback.xsn");
            Assert.False(form.Error, form.Message);
            return form;
        }

        /// <summary>
        /// In these tests contextIds lists form ids separated by semicolons, from the innermost
        /// element out to my:order.
        /// </summary>
        static ObtaLioForm XmlToEdit(ObtaLioForm form, string name, string action, string contextIds)
        {
            return Post(form, "xdoc_param_command", "XmlToEdit", "xdoc_param_xml_to_edit_name", name,
                "xdoc_param_xml_to_edit_action", action, "xdoc_param_context_id_array", contextIds);
        }

        [Fact]
        public void BuildRunsTheLoadRulesAndCalculations()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioForm form = Open();
                // The load calculation gives total 3 = quantity 2 × price 1.5, and itemsTotal 7 =
                // item amounts 3 (pen) + 4 (ink).
                Assert.Contains("<my:status>open</my:status><my:quantity>2</my:quantity><my:price>1.5</my:price><my:total>3</my:total>", form.Xml);
                Assert.Contains("<my:itemsTotal>7</my:itemsTotal>", form.Xml);
                Assert.Contains("value=\"open\"", form.Xhtml);
                Assert.True(form.Valid);
            });
        }

        [Fact]
        public void RefreshRunsTheFieldsRulesAndCalculations()
        {
            TestHost.InAspNet(() =>
            {
                // The update id names the changed field, so only that field's rules run: employee
                // "boss" sets status to approved.
                ObtaLioForm form = Post(Open(), "xdoc_param_command", "Refresh", "xdoc_param_update_id", "_0_0_my:employee", "xdoc_doc_0_0_my:employee", "boss");
                Assert.Contains("<my:employee>boss</my:employee><my:status>approved</my:status>", form.Xml);
                Assert.Contains("value=\"approved\"", form.Xhtml);
                form = Post(form, "xdoc_param_command", "Refresh", "xdoc_param_update_id", "_0_2_my:quantity", "xdoc_doc_0_2_my:quantity", "4");
                // Quantity 4 at price 1.5 recalculates total to 6, and the new total appears in
                // the rendered span as well as in the XML.
                Assert.Contains("<my:total>6</my:total>", form.Xml);
                Assert.Contains(">6</span>", form.Xhtml);
            });
        }

        [Fact]
        public void TypedMarkupCharactersAreKeptAsTyped()
        {
            // with the form's fields cached in the session, the posted value is set into the cached XML
            TestHost.InAspNet(() =>
            {
                // The ampersand is stored escaped as text, so the typed value is not read as
                // markup.
                ObtaLioForm form = Post(Open(), "xdoc_param_command", "Refresh", "xdoc_param_update_id", "_0_0_my:employee", "xdoc_doc_0_0_my:employee", "A & B");
                Assert.Contains("<my:employee>A &amp; B</my:employee>", form.Xml);
            }, "EnableFormFieldsCache", "true");
            // the XML before the last change, rebuilt from the posted fields, holds an attribute's apostrophe
            TestHost.InAspNet(() =>
            {
#pragma warning disable 618
                // Warning 618 is the obsolete-member warning, which is silenced only around this
                // call.
                string xml = ObtaLioService.RecoverNonDirtyFormXml(TestHost.PostBack(Open().Xhtml, "xdoc_doc_0_my:order@xml:lang", "it's"));
#pragma warning restore 618
                // The apostrophe stays literal inside the double-quoted attribute.
                Assert.Contains("xml:lang=\"it's\"", xml);
            });
        }

        [Fact]
        public void RulesOfARowOrOfAButtonInARowActOnThatRow()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioForm form = Open();
                // Sets the amount of the second row (index 1). That row's rule renames its
                // description to "ink (large)" and raises an alert, and itemsTotal becomes 3 +
                // 2000 = 2003.
                ObtaLioForm changed = Post(form, "xdoc_param_command", "Refresh", "xdoc_param_update_id", "_0_6_1_1_my:amount", "xdoc_doc_0_6_1_1_my:amount", "2000");
                Assert.Contains("<my:item><my:desc>pen</my:desc><my:amount>3</my:amount></my:item><my:item><my:desc>ink (large)</my:desc><my:amount>2000</my:amount>", changed.Xml);
                Assert.Contains("<my:itemsTotal>2003</my:itemsTotal>", changed.Xml);
                Assert.Contains("alert( 'Large amount: 2000' );", changed.Xhtml);
                // After a contact is inserted, button CTRL23_5 is pressed with the first contact
                // row (index 0) as its source. Only that row's name changes to "Ann Jr.", and the
                // new row keeps its name.
                form = Post(XmlToEdit(form, "contact_3", "xCollection::insert", "_0_8_my:contacts"), "xdoc_param_command", "Button",
                    "xdoc_param_button", "CTRL23_5", "xdoc_param_button_source", "_0_8_0_my:contact");
                Assert.Contains("<my:contact><my:name>Ann Jr.</my:name></my:contact><my:contact><my:name>new contact</my:name></my:contact>", form.Xml);
            });
        }

        [Fact]
        public void XmlToEditInsertsAndRemovesTheOptionalSection()
        {
            TestHost.InAspNet(() =>
            {
                // Inserting the optional section adds my:notes with one empty note right after
                // my:message and renders its "Note: " field.
                ObtaLioForm form = XmlToEdit(Open(), "notes_1", "xOptional::insert", "_0_my:order");
                Assert.Contains("<my:message></my:message><my:notes><my:note /></my:notes>", form.Xml);
                Assert.Contains("Note: ", form.Xhtml);
                // The remove context starts at the notes section itself, so the whole section and
                // its rendering go away.
                form = XmlToEdit(form, "notes_1", "xOptional::remove", "_0_6_my:notes;_0_my:order");
                Assert.DoesNotContain("my:notes", form.Xml);
                Assert.DoesNotContain("Note: ", form.Xhtml);
            });
        }

        [Fact]
        public void XmlToEditInsertsAndRemovesRowsOfTheRepeatingTable()
        {
            TestHost.InAspNet(() =>
            {
                // Removing row 0 (pen, 3) leaves only ink, and itemsTotal is recalculated from 7
                // to 4.
                ObtaLioForm form = XmlToEdit(Open(), "item_2", "xCollection::remove", "_0_6_0_0_my:desc;_0_6_0_my:item;_0_6_my:items;_0_my:order");
                Assert.Contains("<my:items><my:item><my:desc>ink</my:desc><my:amount>4</my:amount></my:item></my:items><my:itemsTotal>4</my:itemsTotal>", form.Xml);
                // With one row left, no second-row id is rendered.
                Assert.DoesNotContain("id=\"_0_6_1_my:item\"", form.Xhtml);
                form = XmlToEdit(form, "item_2", "xCollection::insert", "_0_6_my:items");
                Assert.Contains("<my:desc>ink</my:desc><my:amount>4</my:amount></my:item><my:item><my:desc />", form.Xml);
                Assert.Contains("id=\"_0_6_1_my:item\"", form.Xhtml);
                form = XmlToEdit(form, "item_2", "xCollection::insertBefore", "_0_6_0_my:item;_0_6_my:items;_0_my:order");
                // A row inserted before row 0 has an empty desc and a nil amount.
                Assert.Contains("<my:items><my:item><my:desc /><my:amount xsi:nil=\"true\"", form.Xml);
                form = XmlToEdit(form, "item_2", "xCollection::insertAfter", "_0_6_1_my:item;_0_6_my:items;_0_my:order");
                Assert.Contains("<my:desc>ink</my:desc><my:amount>4</my:amount></my:item><my:item><my:desc /><my:amount xsi:nil=\"true\"", form.Xml);
                // Row count traced: 1 after the remove, 2 after insert, 3 after insertBefore and 4
                // after insertAfter, so ids run up to index 3.
                Assert.Contains("id=\"_0_6_3_my:item\"", form.Xhtml);
                form = XmlToEdit(form, "item_2", "xCollection::removeAll", "_0_6_0_my:item;_0_6_my:items;_0_my:order");
                // removeAll empties my:items but keeps the element.
                Assert.Contains("<my:items></my:items>", form.Xml);
                Assert.DoesNotContain("id=\"_0_6_0_my:item\"", form.Xhtml);
            });
        }

        [Fact]
        public void XmlToEditInsertsARepeatingSection()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioForm form = XmlToEdit(Open(), "contact_3", "xCollection::insert", "_0_8_my:contacts");
                // the contact's rule names the new one
                Assert.Contains("<my:contact><my:name>Ann</my:name></my:contact><my:contact><my:name>new contact</my:name></my:contact>", form.Xml);
                // The new contact is rendered as the second row of the contacts section.
                Assert.Contains("id=\"_0_8_1_my:contact\"", form.Xhtml);
            });
        }

        [Fact]
        public void XmlToEditAddsAndDeletesTextListItems()
        {
            TestHost.InAspNet(() =>
            {
                // A new empty tag is added after "red", and the list then renders a second item.
                ObtaLioForm form = XmlToEdit(Open(), "tag_4", "xTextList::newItem", "_0_9_0_my:tag;_0_9_my:tags;_0_my:order");
                Assert.Contains("<my:tags><my:tag>red</my:tag><my:tag></my:tag></my:tags>", form.Xml);
                Assert.Contains("id=\"_0_9_1_my:tag\"", form.Xhtml);
                // Deleting item 0 removes "red" and leaves only the empty tag added before.
                form = XmlToEdit(form, "tag_4", "xTextList::deleteItem", "_0_9_0_my:tag;_0_9_my:tags;_0_my:order");
                Assert.Contains("<my:tags><my:tag></my:tag></my:tags>", form.Xml);
            });
        }

        [Fact]
        public void XmlToEditReplacesTheChoice()
        {
            TestHost.InAspNet(() =>
            {
                // Replacing the choice swaps my:person for an empty my:company, in both the XML
                // and the rendered fields.
                ObtaLioForm form = XmlToEdit(Open(), "person_5", "xReplace::replace", "_0_10_0_my:person;_0_10_my:party;_0_my:order");
                Assert.Contains("<my:party><my:company />", form.Xml);
                Assert.DoesNotContain("my:person", form.Xml);
                Assert.Contains("Company: ", form.Xhtml);
                Assert.DoesNotContain("Person: ", form.Xhtml);
            });
        }

        [Fact]
        public void ViewShowsTheOtherView()
        {
            TestHost.InAspNet(() =>
            {
                // View id 1 renders the second view, which shows a summary and no employee field.
                ObtaLioForm form = Post(Open(), "xdoc_param_command", "View", "xdoc_param_view_id", "1");
                Assert.Contains("Order summary", form.Xhtml);
                Assert.DoesNotContain("Employee: ", form.Xhtml);
            });
        }

        [Fact]
        public void ButtonRunsItsRules()
        {
            TestHost.InAspNet(() =>
            {
                // The button's rules use the employee value posted in the same request. The button
                // also switches to the summary view and queues an alert.
                ObtaLioForm form = Post(Open(), "xdoc_param_command", "Button", "xdoc_param_button", "CTRL20_5", "xdoc_doc_0_0_my:employee", "Eve");
                Assert.Contains("<my:message>confirmed by Eve</my:message>", form.Xml);
                Assert.Contains("Order summary", form.Xhtml);
                Assert.Contains("alert( 'The order is confirmed.' );", form.Xhtml);
                Assert.Contains("value=\"confirmed by Eve\"", form.Xhtml);
            });
        }

        [Fact]
        public void RebuildRunsTheCommandItIsGiven()
        {
            TestHost.InAspNet(() =>
            {
                // Rebuild runs the command given in xdoc_param_rebuild_command, here Refresh, with
                // the same update id and value as a plain Refresh.
                ObtaLioForm form = Post(Open(), "xdoc_param_command", "Rebuild", "xdoc_param_rebuild_command", "Refresh",
                    "xdoc_param_update_id", "_0_0_my:employee", "xdoc_doc_0_0_my:employee", "boss");
                Assert.Contains("<my:status>approved</my:status>", form.Xml);
            });
        }

        [Fact]
        public void NewStartsAnEmptyRecordOfADatabaseForm()
        {
            TestHost.InAspNet(() =>
            {
                // Adding an ADO query adapter to the manifest, just before customValidation, turns
                // the template into a database form.
                string manifest = File.ReadAllText(Path.Combine(TestHost.Root, "tests", "BravoRo.Tests", "Data", "postback", "manifest.xsf")).Replace("\t<xsf:customValidation>",
                    "\t<xsf:query><xsf:adoAdapter connectionString=\"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=orders.mdb\" commandText=\"select [id],[employee] from [orders] as [orders]\" name=\"Main connection\" queryAllowed=\"yes\"></xsf:adoAdapter></xsf:query>\n\t<xsf:customValidation>");
                // New discards the posted value "Eve". It empties employee and status but keeps
                // the default quantity 2.
                ObtaLioForm form = Post(Open("manifest.xsf", manifest), "xdoc_param_command", "New", "xdoc_doc_0_0_my:employee", "Eve");
                Assert.Contains("<my:employee></my:employee><my:status></my:status><my:quantity>2</my:quantity>", form.Xml);
                Assert.DoesNotContain("Eve", form.Xhtml);
            });
        }

        [Fact]
        public void ValidationFailsOnABadValue()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioForm form = Open();
                Assert.True(form.Valid);
                // 101 breaks the custom rule that limits quantity to 100, so the form becomes
                // invalid and shows that rule's message.
                form = Post(form, "xdoc_param_command", "Refresh", "xdoc_param_update_id", "_0_2_my:quantity", "xdoc_doc_0_2_my:quantity", "101");
                Assert.False(form.Valid);
                Assert.Contains("The quantity may not exceed 100.", form.Xhtml);
                // A non-numeric value fails the schema type instead, and the error is tied to the
                // quantity field's id.
                form = Post(form, "xdoc_param_command", "Refresh", "xdoc_param_update_id", "_0_2_my:quantity", "xdoc_doc_0_2_my:quantity", "many");
                Assert.False(form.Valid);
                Assert.Contains("type=\"schema\" JetId=\"_0_2_my:quantity\"", form.Xhtml);
            });
        }

        [Fact]
        public void PatternValidationAcceptsAValueTheWholePatternMatches()
        {
            TestHost.InAspNet(() =>
            {
                // This error condition flags my:employee when xdUtil:Match fails for the pattern
                // [a-z]*.
                string manifest = File.ReadAllText(Path.Combine(TestHost.Root, "tests", "BravoRo.Tests", "Data", "postback", "manifest.xsf")).Replace("\t<xsf:customValidation>",
                    "\t<xsf:customValidation><xsf:errorCondition match=\"/my:order/my:employee\" expressionContext=\".\" expression=\"not(xdUtil:Match(string(.), &quot;[a-z]*&quot;))\">"
                    + "<xsf:errorMessage type=\"modeless\" shortMessage=\"Lower case\">Lower case letters only.</xsf:errorMessage></xsf:errorCondition>");
                // "ann" is all lower case, so the match holds and no error message is added.
                ObtaLioForm form = Post(Open("manifest.xsf", manifest), "xdoc_param_command", "Refresh", "xdoc_param_update_id", "_0_0_my:employee", "xdoc_doc_0_0_my:employee", "ann");
                Assert.DoesNotContain("Lower case letters only.", form.Xhtml);
                Assert.True(form.Valid);
            });
        }

        [Fact]
        public void AnUnknownCommandFails()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioForm form = Open();
                // The form is valid, so the exception comes from the unknown command and not from
                // the check in Post.
                var e = Assert.ThrowsAny<Exception>(() => Post(form, "xdoc_param_command", "Print"));
                Assert.Equal("[FM02]unsupported command: Print", e.Message);
            });
        }
    
        [Fact]
        public void FileUploadKeepsTheFileUntilTheSaveEncodesItIntoTheXml()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioForm form = Open();
                byte[] report = Encoding.UTF8.GetBytes("quarterly report");
                // These are the upload request's fields, kept so that the same request can be sent
                // again later with a different file name.
                string[] upload = TestHost.Fields(form.Xhtml, "xdoc_param_command", "File", "xdoc_param_uploadfile_type", "xFileAttachment");
                // The File command stores the upload and answers with a page instead of a form.
                string answer = ObtaLioService.UpdateForm(TestHost.Post(upload, "report.txt", report)).Xhtml;
                // The non-greedy group takes the text up to the first closing div, which here is
                // the stored file's reference.
                string content = Regex.Match(answer, "<div id='file_content'>(.*?)</div>").Groups[1].Value;
                Assert.StartsWith("xdInlineFile:/InlineFiles/", content);
                // The reference is posted as the attachment field's value. ReloadForm then encodes
                // the stored file into the XML.
                form = ObtaLioService.ReloadForm(TestHost.Post(TestHost.Fields(form.Xhtml, "xdoc_doc_0_11_my:attachment", content)));
                Assert.False(form.Error, form.Message);
                var file = (ObtaLioFileAttachment)Assert.Single(form.FindPostedFiles());
                // Decode must run before FileName and DecodedAttachment are read.
                file.Decode();
                Assert.Equal("report.txt", file.FileName);
                Assert.Equal(report, file.DecodedAttachment);
                // The same upload with an .exe name is refused with a fixed page, and nothing is
                // stored.
                Assert.Equal("<html><body>setup.exe is denied for upload.</body></html>", ObtaLioService.UpdateForm(TestHost.Post(upload, "setup.exe", report)).Xhtml);
            });
        }

        [Fact]
        public void PictureUploadEncodesTheImageIntoTheXml()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioForm form = Open();
                byte[] gif = Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==");
                // Uploading as xImage follows the same two-step path as a file attachment.
                string answer = ObtaLioService.UpdateForm(TestHost.Post(TestHost.Fields(form.Xhtml, "xdoc_param_command", "File", "xdoc_param_uploadfile_type", "xImage"), "dot.gif", gif)).Xhtml;
                string content = Regex.Match(answer, "<div id='file_content'>(.*?)</div>").Groups[1].Value;
                form = ObtaLioService.ReloadForm(TestHost.Post(TestHost.Fields(form.Xhtml, "xdoc_doc_0_12_my:picture", content)));
                // An image field ends up holding the uploaded bytes as plain base64.
                Assert.Contains("<my:picture>" + Convert.ToBase64String(gif) + "</my:picture>", form.Xml);
            });
        }

        [Fact]
        public void LoadInkPicturesGivesTheirImageUrls()
        {
            TestHost.InAspNet(() =>
            {
                ObtaLioForm form = Open();
                string gif = "R0lGODlhAQABAIAAAP///wAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==";
                // Name/value pairs: two ink entries, the first carrying image data and the second
                // empty.
                string[] inks = { "UploadInk", gif, "UploadInk", "" };
                string answer = ObtaLioService.UpdateForm(TestHost.Post(TestHost.Fields(form.Xhtml, "xdoc_param_command", "LoadInkPictures").Concat(inks).ToArray())).Xhtml;
                string url = Regex.Match(answer, "<div id='ink_picture_0'>(.*?)</div>").Groups[1].Value;
                Assert.StartsWith("/InlineFiles/", url);
                // The returned URL maps to a server file whose bytes equal the decoded ink data.
                Assert.Equal(Convert.FromBase64String(gif), File.ReadAllBytes(HttpContext.Current.Server.MapPath(url)));
                // An empty ink entry still gets its numbered div, but with no URL.
                Assert.Contains("<div id='ink_picture_1'></div>", answer);
            });
        }
    }
}
