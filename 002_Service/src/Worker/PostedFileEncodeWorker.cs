/*
 * Handles a file upload or a Base64 ink image posted to the form and returns an HTML page for a
 * popup window. Uploaded files are first checked against a list of denied extensions. The bytes
 * are then passed to the attachment or image encoder chosen by the upload type parameter, which
 * yields the stored path. The returned page writes name, path, size and inline content into divs.
 * The embedded script reads them back into window.returnValue and closes the window.
 */
using System;
using System.IO;
using System.Text;
using System.Web;

using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
    internal class PostedFileEncodeWorker {
        public static String encodePostedFile(Form form) {
            string name = null;
            byte[] buffer = null;
            long length = 0;

            // HttpPostedFile class provides access to a file that has been uploaded by a client to the server.

            HttpPostedFile uploadedFile = form.HttpContext.Request.Files["UploadFile"];
            if (uploadedFile != null && uploadedFile.FileName.Length > 0) {
                string lower = uploadedFile.FileName.ToLower();

                // A configured deny list replaces the built-in extension list entirely; the
                // built-in list applies only when configuration returns null.
                string[] deniedUploadFileTypes = ConfigUtil.DeniedUploadFileTypes();
                if (deniedUploadFileTypes != null) {
                    for (int i = 0; i < deniedUploadFileTypes.Length; ++i) {
                        // Both sides are lowercased and the dot is prepended, so an entry "exe"
                        // blocks "setup.EXE" but not "myexe".
                        if (lower.EndsWith("." + deniedUploadFileTypes[i].ToLower())) {
                            return "<html><body>" + HttpUtility.HtmlEncode(uploadedFile.FileName) + " is denied for upload.</body></html>";
                        }
                    }
                }
                else if (lower.EndsWith(".aspx") || lower.EndsWith(".asmx") || lower.EndsWith(".asax")
                    || lower.EndsWith(".asp") || lower.EndsWith(".exe")
                    || lower.EndsWith(".msi") || lower.EndsWith(".dll")) {
                    return "<html><body>" + HttpUtility.HtmlEncode(uploadedFile.FileName) + " is denied for upload.</body></html>";
                }

                // Path.GetFileName strips any client-side directory that some browsers include in
                // FileName.
                name = Path.GetFileName(uploadedFile.FileName);
                BinaryReader reader = new BinaryReader( uploadedFile.InputStream );
                buffer = reader.ReadBytes( uploadedFile.ContentLength );
                reader.Close();
                length = buffer.Length;
            }

            // An ink upload replaces any file read above, using its decoded bytes and a fresh
            // GUID-based .gif name.
            string inkFile = form.HttpContext.Request["UploadInk"];
            if (inkFile != null) {
                buffer = System.Convert.FromBase64String(inkFile);
                name = Guid.NewGuid().ToString() + ".gif";
                length = buffer.Length;
            }

            if (name != null && buffer != null) {
                // Size is the byte count with a "b" suffix, e.g. a 2048-byte file gives "2048b".
                string fileSize = length + "b";
                string filePath = null;
                string html = null;
                
                string uploadType = form.HttpContext.Request[JetConstant.XDOC_PARAM_UPLOADFILE_TYPE];

                // The branch decides which page script runs on load: fileUploaded for attachments,
                // pictureUploaded for images.
                if( uploadType.Equals( JetConstant.CMP_xFileAttachment ) ){
                    XFileAttachmentEncoder fileAtt = new XFileAttachmentEncoder(form,
                        name, buffer);
                    string content = fileAtt.Base64Content;
                    filePath = fileAtt.FilePath;
                    html = "<script>fileUploaded();</script>";
                }
                else if( uploadType.Equals( JetConstant.CMP_xImage ) ){
                    XImageEncoder image = new XImageEncoder( form,
                        name, buffer);
                    string content = image.Base64Content;
                    filePath = image.FilePath;
                    html = "<script>pictureUploaded();</script>";
                }

                StringBuilder buffer2 = new StringBuilder();
                buffer2.Append("<html><body>");
                buffer2.Append("<div id='file_name'>" + HttpUtility.HtmlEncode(name) + "</div>"); 
                buffer2.Append("<div id='file_path'>" + HttpUtility.HtmlEncode(filePath) + "</div>");
                buffer2.Append("<div id='file_size'>" + fileSize + "</div>");
                // file_content holds the xdInlineFile prefix joined to the stored path, which the
                // page script returns as the content value.
                buffer2.Append("<div id='file_content'>" + HttpUtility.HtmlEncode(JetConstant.xdInlineFile + filePath) + "</div>");
                buffer2.Append(FUNC_Uploaded);
                buffer2.Append(html);
                buffer2.Append("</body></html>");

                return buffer2.ToString();
            }
            else
            {
                return "<html><body>No file uploaded.</body></html>";
            }
        }

		/// <summary>
		/// Script appended to every upload result page; each function reads the named divs, using
		/// innerText where document.all exists and textContent otherwise, then hands the values
		/// back through window.returnValue and closes the window.
		/// </summary>
		static string FUNC_Uploaded = @"
			<script>
			function fileUploaded(){
                var isIE = false;
                if( document.all ){
                    isIE = true;
                }
                var path = null;
                var pathDiv = document.getElementById( 'file_path' );
				if( isIE ){
                    path = pathDiv.innerText;
                }else{
                    path = pathDiv.textContent;
                }
                var name = null;
                var nameDiv = document.getElementById( 'file_name' )
                if( isIE ){
                    name = nameDiv.innerText;
                }else{
                    name = nameDiv.textContent;
                }
                var size = null;
                var sizeDiv = document.getElementById( 'file_size' );
                if( isIE ){
                    size = sizeDiv.innerText;
                }else{
                    size = sizeDiv.textContent;
                }
				var content = null;
                var contentDiv = document.getElementById( 'file_content' );
                if( isIE ){
                    content = contentDiv.innerText;
                }else{
                    content = contentDiv.textContent;
                }
				window.returnValue = { 'path':path, 'name':name, 'size':size, 'content':content };
                window.close();
			}
			function pictureUploaded(){
				var isIE = false;
                if( document.all ){
                    isIE = true;
                }
                var path = null;
                var pathDiv = document.getElementById( 'file_path' );
                if( isIE ){
                    path = pathDiv.innerText;
                }else{
                    path = pathDiv.textContent;
                }
				var content = null;
                var contentDiv = document.getElementById( 'file_content' );
                if( isIE ){
                    content = contentDiv.innerText;
                }else{
                    content = contentDiv.textContent;
                }
				window.returnValue = { 'path':path, 'content':content };
				window.close();
			}
			</script>
			";
    }
}
