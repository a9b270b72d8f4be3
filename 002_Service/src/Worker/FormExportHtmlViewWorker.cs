/*
 * Turns a form's HTML document into static exported views: a printable HTML string, an HTML mail
 * body with embedded images, and MHT or PDF files on disk. exportHtmlView is the entry point and
 * chooses exports from context flags, configuration and the form's Export settings. Each export
 * parses its own XmlDocument from the serialized form.HtmlDoc and runs formatHtmlDoc, which strips
 * event handlers and replaces interactive controls with plain markup. The mail and MHT paths then
 * load every image into bytes and point each img at a cid: reference, while the printable path
 * rewrites root-relative image URLs to absolute ones. The file export for extensions other than
 * .mht and .pdf writes form.ExportedPrintableHtml, which exportPrintableHtml fills earlier in the
 * same call.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Web;
using System.Collections;
using System.Reflection;
using Word = Microsoft.Office.Interop.Word;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// Every member is static and the class has no fields, so state moves only through the Form
    /// argument and the XmlDocument each export builds.
    /// </summary>
    class FormExportHtmlViewWorker
    {
        /// <summary>
        /// Runs up to four exports in a fixed order. The printable export comes before the file
        /// export because exportHtml2File writes the string that exportPrintableHtml stores on the
        /// form.
        /// </summary>
        public static void exportHtmlView(Form form)
        {
            if (form.JetContext.ExportMht2File != null)
            {
                // Passing ".mht" writes the MIME text straight to this path and never takes the
                // PDF branch.
                exportMht2File(form, form.JetContext.ExportMht2File, ".mht");
            }
            // Either the per-request flag or the configuration setting is enough to produce the
            // printable version.
            if (form.JetContext.ExportPrintableHtml || ConfigUtil.ExportPrintableHtml())
            {
                exportPrintableHtml(form);
            }

            // Export Email Message
            if (form.ViewMailMessage != null)
            {
                // Fills Html and ContentImageList on the message before the mail worker is handed
                // the same message object.
                buildEmalingHtml(form, form.ViewMailMessage);
                FormExportMailWorker.exportMail(form, form.ViewMailMessage);
            }

            // Url and Path are only tested for null here; the target path is built from FolderName
            // and FileName instead.
            if (form.Export != null && form.Export.Url != null && form.Export.Path != null)
            {
                // MapPath turns the virtual folder into a physical directory, and CreateDirectory
                // does nothing when that directory already exists.
                String folderPath = form.HttpContext.Request.MapPath(form.Export.FolderName);
                Directory.CreateDirectory(folderPath);
                String mhtFilePath = folderPath + System.IO.Path.DirectorySeparatorChar + form.Export.FileName;
                // The extension is lowercased before the check, so "Report.PDF" yields ".pdf" and
                // takes the MHT-then-PDF route.
                String fileType = System.IO.Path.GetExtension(form.Export.FileName).ToLower();
                if (fileType.Equals(".mht") || fileType.Equals(".pdf"))
                {
                    exportMht2File(form, mhtFilePath, fileType);
                }
                else
                {
                    // Any other extension, such as ".htm", receives the printable HTML string, not
                    // a MIME document.
                    exportHtml2File(form, mhtFilePath);
                }
            }
        }

        /// <summary>
        /// Builds the mail body in this order: control cleanup, PlainHtmlFormatter, image
        /// embedding, then table and text-box width fixes. formatMSOHtml depends on the spanControl
        /// markers that formatHtmlDoc leaves on converted controls.
        /// </summary>
        private static void buildEmalingHtml(Form form, ViewMailMessage viewMailMessage)
        {
            XmlDocument htmlDoc = new XmlDocument();
            htmlDoc.LoadXml(DOMUtil.toString(form.HtmlDoc));
            formatHtmlDoc(form, htmlDoc);
            PlainHtmlFormatter.format(htmlDoc);

            // Every img with a non-empty src now points at a cid: reference. Only images whose
            // bytes could be loaded appear in this list.
            viewMailMessage.ContentImageList = formatContentImages(form, htmlDoc);

            // Mail Mime Workbook Supporting 
            formatMSOHtml(htmlDoc);

            // Inserting Message Intro
            if (viewMailMessage.Intro != null && viewMailMessage.Intro.Length > 0)
            {
                // InnerText escapes any markup characters in the intro, so the text shows
                // literally rather than as HTML.
                XmlElement introElement = htmlDoc.CreateElement("div");
                introElement.SetAttribute("style",
                    "word-wrap:break-word;color:windowtext;background:window;font-size:10.0pt;font-family:Tahoma;");
                introElement.InnerText = viewMailMessage.Intro;

                // The rule separates the intro from the form content.
                XmlElement hrElement = htmlDoc.CreateElement("hr");

                // Both nodes go in as the first child. Inserting the rule first and then the intro
                // before it gives the order intro, rule, original content.
                htmlDoc.DocumentElement.InsertBefore(hrElement, htmlDoc.DocumentElement.FirstChild);
                htmlDoc.DocumentElement.InsertBefore(introElement, htmlDoc.DocumentElement.FirstChild);
                viewMailMessage.Html = htmlDoc.OuterXml;
            }
            else
            {
                viewMailMessage.Html = htmlDoc.OuterXml;
            }
        }

        /// <summary>
        /// Two passes over the mail HTML. The first copies each colgroup's pixel column widths into
        /// width attributes on its col and td elements. The second finds spans marked with
        /// spanControl, adds an mso-element style and turns a percentage width into pixels using
        /// the width of the nearest td ancestor. The second pass reads td widths written by the
        /// first, so the passes must stay in this order.
        /// </summary>
        private static void formatMSOHtml(XmlDocument htmlDoc)
        {
            XmlNodeList colGroupNodeList = htmlDoc.SelectNodes("//colgroup");
            foreach (XmlElement colGroupElement in colGroupNodeList)
            {
                // Null means some col width could not be parsed, and the whole colgroup is then
                // left unchanged.
                int[] widthPxArray = parseColWidthPxArray(colGroupElement);
                if (widthPxArray == null)
                {
                    continue;
                }
                // Only rows under a tbody that is a sibling of the colgroup are sized.
                XmlNodeList trList = colGroupElement.ParentNode.SelectNodes("./tbody/tr");
                foreach (XmlElement tr in trList)
                {
                    // index advances by one per cell whatever its colSpan. With widths
                    // [100,50,30], a first cell with colSpan 2 gets 150 and the next cell starts
                    // at position 1 and gets 50.
                    int index = 0;
                    XmlNodeList tdList = tr.SelectNodes("td");
                    foreach (XmlElement td in tdList)
                    {
                        // GetAttribute returns an empty string for a missing attribute, so a cell
                        // without colSpan counts as one column.
                        string cols = td.GetAttribute("colSpan");
                        int colsInt = 1;
                        if (cols.Length > 0)
                        {
                            colsInt = int.Parse(cols);
                        }
                        int width = getColWidth(widthPxArray, index, colsInt);
                        td.SetAttribute("width", width.ToString());
                        index++;
                    }
                }
            }

            XmlNodeList spanNodeList = htmlDoc.SelectNodes("//span");
            foreach (XmlElement spanElement in spanNodeList)
            {
                // Only spans that formatHtmlDoc created from text inputs, textareas and selects
                // carry this marker.
                string spanControl = spanElement.GetAttribute("spanControl");
                if (spanControl != null && spanControl.Length > 0)
                {
                    string style = spanElement.GetAttribute("style");
                    if (style != null)
                    {
                        style = style + ";mso-element: ip-textbox";
                    }
                    else
                    {
                        style = "mso-element: ip-textbox";
                    }
                    // The search runs on a lowercased copy but the substring is cut from the
                    // original style. For example, "WIDTH: 50%;" gives the text "50" after the six
                    // characters of "width:".
                    int index = style.ToLower().IndexOf("width:");
                    if (index >= 0)
                    {
                        // Only a percentage terminated by "%;" is converted. Pixel widths and a
                        // trailing percentage without a semicolon are left as they are.
                        int end = style.IndexOf("%;", index);
                        if (end > index)
                        {
                            index = index + 6;
                            string percentWidthStr = style.Substring(index, end - index).Trim();
                            double percentWidth = double.Parse(percentWidthStr);
                            XmlNode node = spanElement.ParentNode;
                            // Walks up the ancestors to the nearest td whose width attribute
                            // parses. A td without a numeric width is passed over through the
                            // empty catch, and the walk continues upward.
                            while (node != null && node is XmlElement)
                            {
                                XmlElement element = (XmlElement)node;
                                if (element.Name.ToLower().Equals("td"))
                                {
                                    string parentWidth = element.GetAttribute("width");
                                    try
                                    {
                                        // With a td width of 300 and 50 percent, this gives 150.
                                        // The pixel width is appended later in the style, so in
                                        // CSS it overrides the earlier percentage.
                                        int widthPx = Convert.ToInt16(int.Parse(parentWidth) * percentWidth / 100);
                                        style = style + ";width: " + widthPx.ToString() + "px;";
                                        break;
                                    }
                                    catch (Exception) { }
                                }
                                node = element.ParentNode;
                            }
                        }
                    }
                    spanElement.SetAttribute("style", style);
                }
            }
        }

        /// <summary>
        /// Sums the widths at positions index through index+cols-1, and positions past the end add
        /// nothing. With [100,50,30], index 1 and cols 2 give 80; index 2 and cols 3 give 30.
        /// </summary>
        private static int getColWidth(int[] widthPxArray, int index, int cols)
        {
            int width = 0;
            for (int i = 0; i < widthPxArray.Length; i++)
            {
                if (i >= index && i < (index + cols))
                {
                    width += widthPxArray[i];
                }
            }
            return width;
        }

        /// <summary>
        /// Expects each col style to hold nothing but a width. After lowercasing, "width:" and "px"
        /// are removed, so "WIDTH: 120px" leaves "120". The parsed value is stored and also written
        /// back as a width attribute on the col.
        /// </summary>
        private static int[] parseColWidthPxArray(XmlElement colgroupElement)
        {
            XmlNodeList colNodeList = colgroupElement.SelectNodes("col");
            int[] widthPxArray = new int[colNodeList.Count];
            int index = 0;
            foreach (XmlElement colElement in colNodeList)
            {
                string style = colElement.GetAttribute("style").ToLower();
                string width = style.Replace("width:", "").Replace("px", "").Trim();
                // An empty style leaves 0 at that position, so cells spanning only that column get
                // width 0.
                if (width.Length > 0)
                {
                    try
                    {
                        int widthPx = int.Parse(width);
                        widthPxArray[index] = widthPx;
                        colElement.SetAttribute("width", widthPx.ToString());
                    }
                    catch (Exception)
                    {
                        // A style holding any other property fails the parse and discards the
                        // whole array. Width attributes already set on earlier cols stay in place.
                        return null;
                    }
                }
                index++;
            }
            return widthPxArray;
        }

        /// <summary>
        /// Formats the document for printing, makes image URLs absolute so they resolve against
        /// this server, flattens it with PlainHtmlFormatter and wraps it in a complete HTML page.
        /// The result is only stored on the form; exportHtml2File writes it to disk.
        /// </summary>
        private static void exportPrintableHtml(Form form)
        {
            XmlDocument htmlDoc = new XmlDocument();
            htmlDoc.LoadXml(DOMUtil.toString(form.HtmlDoc));
            formatHtmlDoc(form, htmlDoc);
            formatPrintableHtmlImages(form, htmlDoc);
            PlainHtmlFormatter.format(htmlDoc);

            String bodyHtml = htmlDoc.OuterXml;

            StringBuilder html = new StringBuilder();
            html.Append("<html><head><title>Form</title>");
            html.Append("<meta http-equiv=Content-Type content=\"text/html; charset=utf-8\">");
            html.Append("<meta name=Generator content=\"Microsoft SafeHTML\"></head>");
            // In this variant the body's onload script calls the embedded object named wb, so the
            // object's id and name must stay equal to the name used in the script.
            if (form.JetContext.ExportPrintableHtmlWithPrintSetup)
            {
                html.Append("<body onload='javascript:wb.execwb(6,1);'>");
                html.Append("<OBJECT classid='CLSID:8856F961-340A-11D0-A96B-00C04FD705A2' height=0 id=wb name=wb width=0></OBJECT>");
            }
            else
            {
                html.Append("<body>");
            }
            // OuterXml includes the document's root element, so the whole formatted root sits
            // inside the body.
            html.Append(bodyHtml);
            html.Append("</body></html>");

            form.ExportedPrintableHtml = html.ToString();
        }

        /// <summary>
        /// File.Create overwrites any existing file. Encoding.UTF8.GetBytes adds no byte-order
        /// mark, and the meta tag declares the charset instead.
        /// </summary>
        private static void exportHtml2File(Form form, String file)
        {
            FileStream outFilestream = File.Create(file);
            byte[] bytes = Encoding.UTF8.GetBytes(form.ExportedPrintableHtml);
            outFilestream.Write(bytes, 0, bytes.Length);
            outFilestream.Close();
        }

        /// <summary>
        /// Builds an MHT document from the formatted HTML, with images as separate base64 parts
        /// when any could be loaded. For ".pdf" it then converts that MHT file to PDF through Word
        /// interop. Unlike the mail path, this path skips PlainHtmlFormatter and formatMSOHtml.
        /// </summary>
        private static void exportMht2File(Form form, String file, String fileType)
        {
            XmlDocument htmlDoc = new XmlDocument();
            htmlDoc.LoadXml(DOMUtil.toString(form.HtmlDoc));
            formatHtmlDoc(form, htmlDoc);

            ArrayList contentImageList = formatContentImages(form, htmlDoc);

            String bodyHtml = htmlDoc.OuterXml;

            StringBuilder html = new StringBuilder();
            html.Append("<html><head><title>Form</title>");
            html.Append("<meta http-equiv=Content-Type content=\"text/html; charset=utf-8\">");
            html.Append("<meta name=Generator content=\"Microsoft SafeHTML\"></head>");
            html.Append("<body>");
            html.Append(bodyHtml);
            html.Append("</body></html>");

            StringBuilder mhtBuffer = null;
            // The count covers only images whose bytes were loaded. With none, a single-part
            // text/html message is enough.
            if (contentImageList.Count <= 0)
            {
                mhtBuffer = buildMhtSinglePart(form.Export, html.ToString());
            }
            else
            {
                mhtBuffer = buildMhtMultiplePart(form.Export, html.ToString(), contentImageList);
            }

            // For a PDF the MHT goes to a side file: "a.pdf" becomes "a.pdf.mht". Nothing here
            // deletes that file after the conversion.
            if (fileType.Equals(".pdf"))
            {
                file = file + ".mht";
            }

            FileStream outFilestream = File.Create(file);
            byte[] bytes = Encoding.UTF8.GetBytes(mhtBuffer.ToString());
            outFilestream.Write(bytes, 0, bytes.Length);
            outFilestream.Close();

            if (fileType.Equals(".pdf"))
            {
                // Starts a Word instance, opens the MHT and saves it as PDF. The finally block
                // quits Word whether the conversion succeeds or throws.
                Word.ApplicationClass application = null;
                object missing = Missing.Value;
                try
                {
                    object mhtfile = file;
                    // confirmConversions false lets Word open the MHT without asking which
                    // converter to use.
                    object confirmConversions = false;
                    object readOnly = false;

                    application = new Word.ApplicationClass();
                    Word.Document doc = application.Documents.Open(ref mhtfile, ref missing, ref confirmConversions,
                                                                   ref missing, ref missing, ref missing, ref missing, ref missing,
                                                                   ref missing, ref missing, ref missing, ref readOnly, ref missing, ref missing, ref missing, ref missing);

                    doc.Activate();

                    // Dropping the four characters of ".mht" turns "a.pdf.mht" back into "a.pdf"
                    // as the PDF target.
                    object outputFileName = file.Substring(0, file.Length - 4);
                    object fileFormat = Word.WdSaveFormat.wdFormatPDF;
                    object lockComments = false;
                    object addToRecentFiles = false;
                    object saveNativePictureFormat = false;
                    object saveFormsData = true;
                    object embedTrueTypeFonts = false;
                    object substituteFonts = false;
                    object insertLineBreaks = false;
                    object allowSubstitutions = false;
                    object lineEnding = Word.WdLineEndingType.wdCRLF;
                    object addBiDiMarks = false;

                    // The arguments are positional, and Missing.Value in a slot leaves Word's
                    // default for that parameter.
                    doc.SaveAs(ref outputFileName, ref fileFormat, ref lockComments,
                               ref missing, ref addToRecentFiles, ref missing,
                               ref saveNativePictureFormat, ref saveFormsData,
                               ref embedTrueTypeFonts, ref substituteFonts,
                               ref insertLineBreaks, ref missing,
                               ref allowSubstitutions, ref lineEnding,
                               ref addBiDiMarks);
                }
                catch (Exception e)
                {
                    // The exception still propagates to the caller after the finally block has
                    // closed Word.
                    throw e;
                }
                finally
                {
                    // application stays null when creating Word failed, and then there is nothing
                    // to quit.
                    if (application != null)
                        application.Quit(ref missing, ref missing, ref missing);
                }
            }
        }

        /// <summary>
        /// Rewrites the document in place into a static view. The steps are: strip event handlers
        /// and make content non-editable; delete optional placeholders and nested combo box
        /// elements; turn text inputs and textareas into spans and remove buttons; replace
        /// checkboxes and radios with images or font glyphs; replace selects with their selected
        /// text; turn png-flagged links into spans; then apply the configuration-driven image, row
        /// and centering rules. Nodes are collected into lists before removal or replacement, so no
        /// live node list is changed while it is being enumerated.
        /// </summary>
        private static void formatHtmlDoc(Form form, XmlDocument htmlDoc)
        {
            NamespaceResolver nspResolver = new NamespaceResolver(htmlDoc);
            String uriPrefix = nspResolver.GetPrefix(JetConstant.URI_XD);
            XmlElement htmlElement = htmlDoc.DocumentElement;

            XmlNodeList nodeList = htmlElement.SelectNodes("//*");
            // Deletions wait until the scan is over, because removing elements would disturb the
            // enumeration of the node list.
            ArrayList deleteNodeList = new ArrayList();
            foreach (XmlElement element in nodeList)
            {
                // Attributes are collected too, since removing them inside the loop would change
                // element.Attributes while it is iterated.
                ArrayList removeAttributeList = new ArrayList();
                XmlAttribute optionalPlaceholderAttribute = null;
                foreach (XmlAttribute at in element.Attributes)
                {
                    String localName = at.LocalName;
                    // The names are compared exactly and case-sensitively, so only these spellings
                    // are stripped.
                    if (localName.Equals("onclick") || localName.Equals("onkeydown") ||
                            localName.Equals("onkeypress") || localName.Equals("onfocus") ||
                            localName.Equals("onmouseover") || localName.Equals("onblur") ||
                            localName.Equals("onchange") || localName.Equals("oncontextmenu"))
                    {
                        removeAttributeList.Add(at);
                    }
                    if (localName.Equals("class") && at.Value.Equals("optionalPlaceholder"))
                    {
                        optionalPlaceholderAttribute = at;
                    }
                    if (localName.Equals("contentEditable"))
                    {
                        // Changing the value of an existing attribute leaves the collection
                        // unchanged, so this is done during the loop.
                        at.Value = "false";
                    }
                    // A combo box select nested in a span whose class contains xdComboBox is
                    // queued for deletion. continue skips only the remaining checks for this
                    // attribute.
                    if (localName.Equals("class") && at.Value.Equals("xdComboBox xdBehavior_Select"))
                    {
                        XmlElement parentElement = element.ParentNode as XmlElement;
                        if (parentElement.Name.ToLower().Equals("span"))
                        {
                            String clazz = parentElement.GetAttribute("class");
                            if (clazz != null && clazz.IndexOf("xdComboBox") >= 0)
                            {
                                deleteNodeList.Add(element);
                                continue;
                            }
                        }
                    }
                    if (localName.Equals("class") && at.Value.Equals("xdTextBox xdBehavior_ComboBoxTextField"))
                    {
                        // Selected Simple
                        String style = element.GetAttribute("style");
                        if (style != null && style.Length > 0)
                        {
                            // Replace matches the exact text, so only these spellings, without
                            // spaces, are removed from the style.
                            style = style.Replace("WIDTH:0px;", "");
                            style = style.Replace("POSITION:absolute;", "");
                            element.SetAttribute("style", style);
                        }
                    }
                }

                foreach (XmlAttribute at in removeAttributeList)
                {
                    element.RemoveAttributeNode(at);
                }

                // remove optional placeholder control
                if (optionalPlaceholderAttribute != null)
                {
                    // The whole element is deleted, including its children.
                    deleteNodeList.Add(element);
                }
            }

            // Remove nodes
            foreach (XmlElement node in deleteNodeList)
            {
                node.ParentNode.RemoveChild(node);
            }

            // Handle Html Native Controls
            {
                ArrayList butttonList = new ArrayList();
                XmlNodeList inputNodeList = htmlElement.SelectNodes("//input");
                foreach (XmlElement element in inputNodeList)
                {
                    // Force handle this tags to print
                    element.SetAttribute("contentEditable", "false");
                    element.SetAttribute("editable", "false");
                    
                    String type = element.GetAttribute("type");

                    if (type != null && type.Equals("button"))
                    {
                        butttonList.Add(element);
                    }

                    if (type != null && type.Equals("text"))
                    {
                        // The text input is renamed to a span whose text is the input's value. An
                        // empty value gets a single placeholder character so the span still has
                        // content.
                        XmlElement spanElement = DOMUtil.renameElementName(element, "span");

                        spanElement.InnerText = spanElement.GetAttribute("value");
                        if (spanElement.InnerText.Length <= 0)
                        {
                            spanElement.InnerText = Convert.ToChar(160).ToString();
                        }

                        // Marks the span for formatMSOHtml, which adjusts the styles of marked
                        // spans in the mail path.
                        spanElement.SetAttribute("spanControl", "InputText");
                    }
                }

                // Splitting on '\n' alone keeps any '\r' at the end of each rich-text line.
                char[] crlf = new char[] { '\n' };
                XmlNodeList textareaNodeList = htmlDoc.SelectNodes("//textarea");
                foreach (XmlElement element in textareaNodeList)
                {
                    element.SetAttribute("contentEditable", "false");
                    XmlElement divElement = DOMUtil.renameElementName(element, "span");

                    String style = divElement.GetAttribute("style");
                    // Appending the border rule after the existing style hides the box outline in
                    // the static view.
                    style = style + ";border: 0px none;";
                    divElement.SetAttribute("style", style);

                    // Fixed FF Bug
                    if (form.JetContext.ExportPrintableHtml4FF)
                    {
                        String ffStyle = divElement.GetAttribute("style");
                        // Only a style containing exactly "overflow-y: visible;" gets auto height.
                        // The search is case-insensitive through ToLower.
                        if (ffStyle.ToLower().IndexOf("overflow-y: visible;") >= 0)
                        {
                            ffStyle = ffStyle + ";height: auto;";
                            divElement.SetAttribute("style", ffStyle);
                        }
                    }

                    String clazz = divElement.GetAttribute("class");
                    if (clazz != null && clazz.Equals("xdRichTextBox"))
                    {
                        // Each line becomes its own div, and its text is set through InnerText.
                        // For example, "a\nb" becomes two divs, "a" and "b". These spans get no
                        // spanControl marker, so formatMSOHtml leaves them unchanged.
                        String[] lineArray = divElement.InnerXml.Split(crlf); // important
                        divElement.InnerXml = "";
                        foreach (string line in lineArray)
                        {
                            XmlElement lineEle = htmlDoc.CreateElement("div");
                            lineEle.InnerText = line;
                            divElement.AppendChild(lineEle);
                        }
                    }
                    else
                    {
                        // CRLF is replaced first so "a\r\nb" becomes "a<br/>b" with no stray '\r'.
                        // Assigning InnerXml parses the inserted text into real br elements.
                        divElement.InnerXml = divElement.InnerXml.Replace("\r\n", "<br/>");
                        divElement.InnerXml = divElement.InnerXml.Replace("\n", "<br/>");

                        // An empty textarea gets the same placeholder character as an empty text
                        // input.
                        if (divElement.InnerText.Length <= 0)
                        {
                            divElement.InnerText = Convert.ToChar(160).ToString();
                        }
                        divElement.SetAttribute("spanControl", "TextArea");
                    }
                }

                // Remove Button node.
                foreach (XmlElement buttonNode in butttonList)
                {
                    buttonNode.ParentNode.RemoveChild(buttonNode);
                }

                // Remove button node again
                ArrayList buttonList = domSelectNodes2ArrayList(htmlElement, "//button");
                foreach (XmlElement buttonNode in buttonList)
                {
                    buttonNode.ParentNode.RemoveChild(buttonNode);
                }

                // The whole class attribute is removed, so any other classes listed next to
                // xdRepeatingSection go with it.
                XmlNodeList repeatingSectionList = htmlElement.SelectNodes("//div");
                foreach (XmlElement repeatingSection in repeatingSectionList)
                {
                    XmlAttribute classAttribute = repeatingSection.GetAttributeNode("class");
                    if (classAttribute != null && classAttribute.Value.IndexOf("xdRepeatingSection") >= 0)
                    {
                        repeatingSection.RemoveAttributeNode(classAttribute);
                    }
                }

            }

            // Handle Checkbox radio
            {
                // The snapshot list allows each checkbox to be replaced without disturbing the
                // selection being iterated.
                ArrayList checkboxElementList = domSelectNodes2ArrayList(htmlElement, "//input[@type='checkbox']");
                foreach (XmlElement singleCheckElement in checkboxElementList)
                {
                    bool chk = isChecked(singleCheckElement);

                    XmlNode parentNode = singleCheckElement.ParentNode;

                    // With this flag the control becomes an image file under InlineFilePath.
                    // Without it, the control becomes a glyph in the Wingdings font.
                    if (form.JetContext.ExportPrintableHtml4FF)
                    {
                        XmlElement holderElement = htmlDoc.CreateElement("img");
                        parentNode.ReplaceChild(holderElement, singleCheckElement);
                        if (chk)
                        {
                            holderElement.SetAttribute("src", ConfigUtil.InlineFilePath() + "/obtalio_check1.gif");
                        }
                        else
                        {
                            holderElement.SetAttribute("src", ConfigUtil.InlineFilePath() + "/obtalio_check0.gif");
                        }
                    }
                    else
                    {
                        XmlElement holderElement = htmlDoc.CreateElement("span");
                        holderElement.SetAttribute("style", "font-family:Verdana");
                        XmlElement wordElement = htmlDoc.CreateElement("font");
                        wordElement.SetAttribute("face", "Wingdings");
                        wordElement.SetAttribute("style", "direction:ltr;font-size:medium;font-family:Wingdings");
                        holderElement.AppendChild(wordElement);
                        parentNode.ReplaceChild(holderElement, singleCheckElement);
                        if (chk)
                        {
                            // The configuration chooses between a one-character and a
                            // two-character text for the same glyph.
                            if (ConfigUtil.WingdingsPureANSI())
                            {
                                wordElement.InnerText = Convert.ToChar(254).ToString();
                            }
                            else
                            {
                                wordElement.InnerText = Convert.ToChar(195).ToString() + Convert.ToChar(190).ToString();
                            }
                        }
                        else
                        {
                            if (ConfigUtil.WingdingsPureANSI())
                            {
                                wordElement.InnerText = Convert.ToChar(168).ToString();
                            }
                            else
                            {
                                wordElement.InnerText = Convert.ToChar(194).ToString() + Convert.ToChar(168).ToString();
                            }
                        }
                    }
                }

                // Radios follow the same two routes as checkboxes, with their own image names and
                // glyph characters.
                ArrayList radioElementList = domSelectNodes2ArrayList(htmlElement, "//input[@type='radio']");
                foreach (XmlElement singleRadioElement in radioElementList)
                {
                    bool chk = isChecked(singleRadioElement);

                    XmlNode parentNode = singleRadioElement.ParentNode;

                    if (form.JetContext.ExportPrintableHtml4FF)
                    {
                        XmlElement holderElement = htmlDoc.CreateElement("img");
                        parentNode.ReplaceChild(holderElement, singleRadioElement);
                        if (chk)
                        {
                            holderElement.SetAttribute("src", ConfigUtil.InlineFilePath() + "/obtalio_radio1.gif");
                        }
                        else
                        {
                            holderElement.SetAttribute("src", ConfigUtil.InlineFilePath() + "/obtalio_radio0.gif");
                        }
                    }
                    else
                    {
                        XmlElement holderElement = htmlDoc.CreateElement("span");
                        holderElement.SetAttribute("style", "font-family:Verdana");
                        XmlElement wordElement = htmlDoc.CreateElement("font");
                        wordElement.SetAttribute("face", "Wingdings");
                        wordElement.SetAttribute("style", "direction:ltr;font-size:medium;font-family:Wingdings");
                        holderElement.AppendChild(wordElement);
                        parentNode.ReplaceChild(holderElement, singleRadioElement);
                        if (chk)
                        {
                            if (ConfigUtil.WingdingsPureANSI())
                            {
                                wordElement.InnerText = Convert.ToChar(164).ToString();
                            }
                            else
                            {
                                wordElement.InnerText = Convert.ToChar(194).ToString() + Convert.ToChar(164).ToString();
                            }
                        }
                        else
                        {
                            if (ConfigUtil.WingdingsPureANSI())
                            {
                                wordElement.InnerText = Convert.ToChar(161).ToString();
                            }
                            else
                            {
                                wordElement.InnerText = Convert.ToChar(194).ToString() + Convert.ToChar(161).ToString();
                            }
                        }
                    }
                }
            }

            // Handle dropdownlist 
            {
                // Only the first option whose selected attribute equals exactly "selected" is
                // used. The span takes the select's style and shows the option text, or a single
                // space when the text is empty.
                ArrayList selectElementList = domSelectNodes2ArrayList(htmlElement, "//select");
                foreach (XmlElement singleSelectElement in selectElementList)
                {
                    XmlElement selectedTempElement = null;
                    foreach (XmlNode node in singleSelectElement.ChildNodes)
                    {
                        if (!(node is XmlElement))
                        {
                            continue;
                        }
                        XmlElement element = node as XmlElement;
                        if (element.Name.ToLower().Equals("option"))
                        {
                            String selected = element.GetAttribute("selected");
                            if (selected != null && selected.Equals("selected"))
                            {
                                XmlElement selectedElement = htmlDoc.CreateElement("span");
                                selectedElement.SetAttribute("class", "xdTextBox");
                                selectedElement.SetAttribute("style", singleSelectElement.GetAttribute("style"));
                                selectedElement.InnerText = element.InnerText;
                                if (selectedElement.InnerText.Length <= 0)
                                {
                                    selectedElement.InnerText = " ";
                                }
                                selectedTempElement = selectedElement;
                                break;
                            }
                        }
                    }
                    if (selectedTempElement != null)
                    {
                        singleSelectElement.ParentNode.ReplaceChild(selectedTempElement, singleSelectElement);

                        selectedTempElement.SetAttribute("spanControl", "Select");
                    }
                    else
                    {
                        // A select with no selected option is removed rather than shown empty.
                        singleSelectElement.ParentNode.RemoveChild(singleSelectElement);
                    }
                }
            }

            // Handle From link, etc
            {
                // A link with png="true" loses its first img child and becomes a span holding the
                // remaining text and the link's style.
                ArrayList aList = domSelectNodes2ArrayList(htmlElement, "//a");
                foreach (XmlElement a in aList)
                {
                    String isPng = a.GetAttribute("png");
                    if (isPng != null && isPng.Equals("true"))
                    {
                        XmlElement imgElement = DOMUtil.findChildElementByLocalName(a, "img");
                        if (imgElement != null)
                        {
                            a.RemoveChild(imgElement);
                        }
                        String text = a.InnerText;
                        XmlElement spanElement = htmlDoc.CreateElement("span");
                        spanElement.InnerText = text;
                        spanElement.SetAttribute("style", a.GetAttribute("style"));
                        a.ParentNode.ReplaceChild(spanElement, a);
                    }
                }
            }

            // Only inline or linked pictures with an empty src are removed; images of other
            // classes stay.
            if (ConfigUtil.HideBlankImageBlockInPrintableVersion())
            {
                XmlNodeList imgNodeList = htmlDoc.SelectNodes("//img");
                foreach (XmlElement imgElement in imgNodeList)
                {
                    String clazz = imgElement.GetAttribute("class");
                    if (clazz != null)
                    {
                        if (clazz.Equals("xdInlinePicture") || clazz.Equals("xdLinkedPicture"))
                        {
                            String src = imgElement.GetAttribute("src");
                            if (src == null || src.Length <= 0)
                            {
                                imgElement.ParentNode.RemoveChild(imgElement);
                            }
                        }
                    }
                }
            }

            // Appends the rule to every row, which asks the printer not to split a row across
            // pages.
            if (ConfigUtil.TRPageBreakInsideAvoidInPrintableVersion())
            {
                XmlNodeList trNodeList = htmlDoc.SelectNodes("//tr");
                foreach (XmlElement trElement in trNodeList)
                {
                    String style = trElement.GetAttribute("style");
                    if(style != null && style.Length > 0)
                    {
                        style = style + ";page-break-inside : avoid;";
                    }
                    else
                    {
                        style = "page-break-inside : avoid;";
                    }
                    trElement.SetAttribute("style", style);
                }
            }

            // Handle Div
            if (ConfigUtil.CentrePrintableVersion())
            {
                // Wraps the whole root in a one-cell centered table, which then becomes the
                // document element. Later steps that use DocumentElement, such as the intro
                // insertion in buildEmalingHtml, work on this table.
                XmlElement orginalHtmlElement = htmlDoc.DocumentElement;
                // The old root must be removed first, because an XmlDocument allows only one
                // document element.
                htmlDoc.RemoveChild(orginalHtmlElement);
                XmlElement tableElement = htmlDoc.CreateElement("table");
                tableElement.SetAttribute("align", "center");
                XmlElement trElement = htmlDoc.CreateElement("tr");
                XmlElement tdElement = htmlDoc.CreateElement("td");
                tableElement.AppendChild(trElement);
                trElement.AppendChild(tdElement);
                tdElement.AppendChild(orginalHtmlElement);
                htmlDoc.AppendChild(tableElement);
            }
        }

        /// <summary>
        /// For each img with a src, assigns a new GUID content id, points the src at "cid:" plus
        /// that id and loads the bytes, trying the local file first and then HTTP. Failures are
        /// logged, and only loaded images are returned, each with a type taken from the extension
        /// ("logo.PNG" gives "png", no extension gives an empty type).
        /// </summary>
        private static ArrayList formatContentImages(Form form, XmlDocument htmlDoc)
        {
            XmlElement htmlElement = htmlDoc.DocumentElement;
            ArrayList contentImageList = new ArrayList();
            XmlNodeList imgNodeList = htmlElement.SelectNodes("//img");
            foreach (XmlElement imgElement in imgNodeList)
            {
                String src = imgElement.GetAttribute("src");
                if (src.Length > 0)
                {
                    String type = System.IO.Path.GetExtension(src).ToLower();
                    if (type.StartsWith("."))
                    {
                        type = type.Substring(1);
                    }
                    String contentId = Guid.NewGuid().ToString();
                    // The src is rewritten before loading, so it changes even when no bytes can be
                    // found.
                    imgElement.SetAttribute("src", "cid:" + contentId);

                    Byte[] content = null;
                    bool httpLoaded = false;
                    try
                    {
                        // An exception here sends the flow to the HTTP loader. A missing file
                        // returns null instead of throwing and is handled below.
                        content = loadLocalImage(form, src);
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            // This flag is set before the HTTP attempt, so a failed attempt in the
                            // catch is not repeated below.
                            httpLoaded = true;
                            content = loadHTTPImage(form, src);
                        }
                        catch (Exception ex)
                        {
                            BravoRo.Service.Util.FileLog.log(e.Message);
                            BravoRo.Service.Util.FileLog.log(ex.Message);
                        }
                    }
                    // This covers a local lookup that returned null without throwing, and gives
                    // HTTP one attempt.
                    if (!httpLoaded && content == null)
                    {
                        try
                        {
                            content = loadHTTPImage(form, src);
                        }
                        catch (Exception e1)
                        {
                            BravoRo.Service.Util.FileLog.log(e1.Message);
                        }
                    }

                    if (content != null)
                    {
                        ContentImage contentImage = new ContentImage();
                        contentImage.Type = type;
                        contentImage.ContentId = contentId;
                        contentImage.Content = content;
                        contentImageList.Add(contentImage);
                    }
                    else
                    {
                        // Cannot save the image
                        BravoRo.Service.Util.FileLog.log("Cannot read the file while exporting mht: " + src);
                    }
                }
            }
            return contentImageList;
        }

        private static Byte[] loadHTTPImage(Form form, String src)
        {
            Byte[] content = null;
            String lowerSrc = src.ToLower();
            if (lowerSrc.StartsWith("http://") || lowerSrc.StartsWith("https://"))
            {
                HttpWebRequest webRequest = WebRequest.Create(src) as HttpWebRequest;
                HttpWebResponse response = webRequest.GetResponse() as HttpWebResponse;
                Stream stream = response.GetResponseStream();
                MemoryStream memoryStream = new MemoryStream();
                byte[] buffer = new byte[4096];
                int actual = 0;
                while ((actual = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    memoryStream.Write(buffer, 0, actual);
                }
                stream.Close();
                response.Close();
                content = memoryStream.ToArray();
            }
            return content;
        }

        private static Byte[] loadLocalImage(Form form, String src)
        {
            Byte[] content = null;
            // The path is made absolute before MapPath turns it into a physical file path.
            src = PathUtil.getAbsolutePath(src);
            String filePath = form.HttpContext.Server.MapPath(src);
            if (filePath != null && filePath.Length >= 0)
            {
                FileInfo fileInfo = new FileInfo(filePath);
                // A file that does not exist returns null rather than throwing.
                if (fileInfo.Exists)
                {
                    FileStream srcStream = File.OpenRead(filePath);
                    content = new Byte[srcStream.Length];
                    // A single Read call fills the buffer sized to the whole file length.
                    srcStream.Read(content, 0, content.Length);
                    srcStream.Close();
                }
            }
            return content;
        }

        /// <summary>
        /// Only non-empty sources are passed to getFullUrl, which changes those starting with "/"
        /// and returns the rest as they are.
        /// </summary>
        private static void formatPrintableHtmlImages(Form form, XmlDocument htmlDoc)
        {
            XmlElement htmlElement = htmlDoc.DocumentElement;
            XmlNodeList imgNodeList = htmlElement.SelectNodes("//img");
            foreach (XmlElement imgElement in imgNodeList)
            {
                String src = imgElement.GetAttribute("src");
                if (src.Length > 0)
                {
                    imgElement.SetAttribute("src", getFullUrl(form.HttpContext.Request, src));
                }
            }
        }

        /// <summary>
        /// Headers, a blank line, then the whole HTML quoted-printable encoded as the one body
        /// part.
        /// </summary>
        private static StringBuilder buildMhtSinglePart(Export export, String html)
        {
            StringBuilder mht = new StringBuilder();

            writeLine(mht, "MIME-Version: 1.0");
            writeLine(mht, "Content-Type: text/html;");
            writeLine(mht, "\tcharset=\"utf-8\"");
            writeLine(mht, "Content-Transfer-Encoding: quoted-printable");
            writeLine(mht, "X-MimeOLE: Produced by ObtaLio Service.");
            writeLine(mht, "");
            writeLine(mht, QuotedPrintableEncoder.encodeQP(html));

            return mht;
        }

        /// <summary>
        /// Writes a multipart/related message: headers naming the boundary, an HTML part, then one
        /// base64 part per image. Each delimiter line is "--" followed by the boundary declared in
        /// the header, and the closing delimiter adds a trailing "--".
        /// </summary>
        private static StringBuilder buildMhtMultiplePart(Export export, String html, ArrayList mhtImageList)
        {
            StringBuilder mht = new StringBuilder();

            writeLine(mht, "From: <Saved by ObtaLio Service>");
            writeLine(mht, "Subject: ");
            // DateTime.Now.ToString uses the current culture's format.
            writeLine(mht, "Date: " + DateTime.Now.ToString());
            writeLine(mht, "MIME-Version: 1.0");
            writeLine(mht, "Content-Type: multipart/related;");
            writeLine(mht, "\ttype=\"text/html\";");
            writeLine(mht, "\tboundary=\"----=_NextPart_000_0000_01C835D9.8A100460\"");
            writeLine(mht, "X-MimeOLE: Produced By ObtaLio Service");
            writeLine(mht, "");

            writeLine(mht, "This is a multi-part message in MIME format.");
            writeLine(mht, "");
            writeLine(mht, "------=_NextPart_000_0000_01C835D9.8A100460");
            writeLine(mht, "Content-Type: text/html;");
            writeLine(mht, "\tcharset=\"utf-8\"");
            writeLine(mht, "Content-Transfer-Encoding: quoted-printable");
            writeLine(mht, "Content-Location: ObtaLioForm.htm");
            writeLine(mht, "");
            writeLine(mht, "=EF=BB=BF" + QuotedPrintableEncoder.encodeQP(html));
            writeLine(mht, "");

            foreach (ContentImage image in mhtImageList)
            {
                writeLine(mht, "------=_NextPart_000_0000_01C835D9.8A100460");
                writeLine(mht, "Content-Type: image/" + image.Type);
                writeLine(mht, "Content-Transfer-Encoding: base64");
                // The id in angle brackets matches the "cid:" reference set on the img by
                // formatContentImages, which links each part to its image.
                writeLine(mht, "Content-ID: <" + image.ContentId + ">");
                writeLine(mht, "Content-Location: " + image.ContentId);
                writeLine(mht, "");
                string s = Convert.ToBase64String(image.Content);
                // Base64 text is cut into 78-character lines. A 200-character string gives two
                // full lines (156 characters) plus a final line of 44.
                int LINE_WIDTH = 78;
                ArrayList lines = new ArrayList();
                for (int i = 0; i < s.Length / LINE_WIDTH; i++)
                {
                    lines.Add(s.Substring(i * LINE_WIDTH, LINE_WIDTH));
                }
                int mod = s.Length % LINE_WIDTH;
                if (mod > 0)
                {
                    lines.Add(s.Substring(s.Length - mod));
                }
                foreach (string line in lines)
                {
                    writeLine(mht, line);
                }
                writeLine(mht, "");
            }
            writeLine(mht, "------=_NextPart_000_0000_01C835D9.8A100460--");

            return mht;
        }

        /// <summary>
        /// Environment.NewLine is the platform line ending, CRLF on Windows, which all MHT headers
        /// and lines use.
        /// </summary>
        private static void writeLine(StringBuilder buffer, String line)
        {
            buffer.Append(line);
            buffer.Append(Environment.NewLine);
        }

        /// <summary>
        /// Only the presence of an attribute named checked, in any case, matters. Its value is
        /// ignored, so checked="false" also counts as checked.
        /// </summary>
        private static bool isChecked(XmlElement element)
        {
            foreach (XmlAttribute at in element.Attributes)
            {
                if (at.Name.ToLower().Equals("checked"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the matches into a list so callers can replace or remove nodes without changing
        /// the set they are iterating.
        /// </summary>
        private static ArrayList domSelectNodes2ArrayList(XmlElement element, String filter)
        {
            ArrayList list = new ArrayList();
            XmlNodeList nodeList = element.SelectNodes(filter);
            foreach (XmlNode node in nodeList)
            {
                list.Add(node);
            }
            return list;
        }

        private static String getFullUrl(HttpRequest request, String url)
        {
            if (url.StartsWith("/"))
            {
                String port = request.ServerVariables["SERVER_PORT"];
                String protocol = request.ServerVariables["SERVER_PROTOCOL"].ToLower();
                String server = request.ServerVariables["SERVER_NAME"];
                if (request.ServerVariables["HTTPS"].ToLower().Equals("on"))
                {
                    if (port.Equals("443"))
                    {
                        return "https://" + server + url;
                    }
                    else
                    {
                        return "https://" + server + ":" + port + url;
                    }
                }
                else
                {
                    if (port.Equals("80"))
                    {
                        return "http://" + server + url;
                    }
                    else
                    {
                        return "http://" + server + ":" + port + url;
                    }
                }
            }
            else
            {
                return url;
            }
        }
    }
}
