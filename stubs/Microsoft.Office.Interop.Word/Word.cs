// Plain stand-in for Microsoft Word's interop (Microsoft.Office.Interop.Word), handing PDF conversion to LibreOffice.
// It holds only what this project uses: open a document, save it as PDF, quit.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Documents.Open only turns the name into a full path and checks that the file exists.
    /// Document.SaveAs then runs a separate soffice process on each call to write the PDF,
    /// unpacking MHT into a temporary folder first and moving the result to the requested name.
    /// </summary>
    public enum WdSaveFormat { wdFormatPDF = 17 }

    public enum WdLineEndingType { wdCRLF = 0 }

    public class ApplicationClass
    {
        private readonly Documents documents = new Documents();

        public Documents Documents { get { return documents; } }

        // Nothing stays open: each SaveAs runs its own soffice process.
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { }
    }

    public class Documents
    {
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string path = Path.GetFullPath((string)FileName);
            if (!File.Exists(path)) throw new FileNotFoundException("Cannot open the document.", path);
            return new Document(path);
        }
    }

    public class Document
    {
        private readonly string path;

        internal Document(string path) { this.path = path; }

        /// <summary>
        /// Does nothing here, whereas Word brings the document's window to the front.
        /// </summary>
        public void Activate() { }

        // Word's SaveAs has a 16th parameter, AddBiDiMarks; the project passes only 15.
        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding)
        {
            // Any format other than PDF throws here, unlike Word, which saves in many formats; the
            // number 17 passed as a plain int also throws.
            if (!(FileFormat is WdSaveFormat) || (WdSaveFormat)FileFormat != WdSaveFormat.wdFormatPDF)
                throw new NotSupportedException("This stand-in for Word's interop saves only as wdFormatPDF.");
            string target = Path.GetFullPath(FileName as string ?? Path.ChangeExtension(path, ".pdf"));
            string outDir = Path.GetDirectoryName(target);

            // LibreOffice cannot read MHT (it would print the raw MIME text), so an .mht is unpacked to HTML first.
            string ext = Path.GetExtension(path).ToLowerInvariant();
            string tempDir = ext == ".mht" || ext == ".mhtml" ? Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) : null;
            bool html = tempDir != null || ext == ".htm" || ext == ".html";
            try
            {
                string source = tempDir == null ? path : Mht.Unpack(path, tempDir);
                string produced = Path.Combine(outDir, Path.GetFileNameWithoutExtension(source) + ".pdf");
                ConvertToPdf(source, outDir, produced, html);
                if (!string.Equals(produced, target, StringComparison.Ordinal))
                {
                    if (File.Exists(target)) File.Delete(target);
                    File.Move(produced, target);
                }
            }
            finally
            {
                if (tempDir != null && Directory.Exists(tempDir)) Directory.Delete(tempDir, true);
            }
        }

        private static void ConvertToPdf(string source, string outDir, string produced, bool html)
        {
            // HTML goes into Writer proper: LibreOffice 7.4's default Writer/Web PDF export drops a leading heading
            // and adds a blank first page.
            var start = new ProcessStartInfo("soffice", "--headless" + (html ? " --infilter=\"HTML (StarWriter)\"" : "")
                + " --convert-to pdf --outdir \"" + outDir + "\" \"" + source + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            Process process;
            try
            {
                process = Process.Start(start);
            }
            catch (Win32Exception e)
            {
                throw new InvalidOperationException("Saving as PDF needs LibreOffice (soffice) on the PATH; "
                    + "this stand-in for Word's interop hands the conversion to it.", e);
            }
            using (process)
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0 || !File.Exists(produced))
                    throw new InvalidOperationException("LibreOffice (soffice) did not convert " + source + " to PDF (exit code "
                        + process.ExitCode + "): " + output + error.Result);
            }
        }
    }
}
