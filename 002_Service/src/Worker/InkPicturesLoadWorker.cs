/*
 * Builds an HTML page that carries one URL per posted ink picture value and, once loaded, hands
 * the list to the parent window. loadInkPictures converts each "UploadInk" value through
 * getImageUrl and writes it into a div numbered by its position. The embedded FUNC_Loaded script
 * then reads those divs back in the same order and passes them to
 * parent.ObtaLio_InkPicturesLoaded.
 */
using System;
using System.Text;
using System.Web;

using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// Turns the posted ink pictures (the BASE64 GIF values of the ink picture fields, "UploadInk",
    /// one value per picture) into image files and returns their urls, in the posted order.
    /// </summary>
    internal class InkPicturesLoadWorker {
        public static String loadInkPictures(Form form) {
            string[] inkPictures = form.HttpContext.Request.Params.GetValues("UploadInk");
            if (inkPictures == null) {
                return "<html><body>No ink picture posted.</body></html>";
            }

            StringBuilder buffer = new StringBuilder();
            buffer.Append("<html><body>");
            for (int i = 0; i < inkPictures.Length; i++) {
                // HtmlEncode keeps a URL from breaking the markup. The script reads the div back
                // as text, so the caller receives the plain, decoded URL.
                buffer.Append("<div id='ink_picture_" + i + "'>" + HttpUtility.HtmlEncode(getImageUrl(form, inkPictures[i])) + "</div>");
            }
            buffer.Append(FUNC_Loaded);
            // The count tells the script how many divs to read: for three pictures it reads
            // ink_picture_0 to ink_picture_2.
            buffer.Append("<script>inkPicturesLoaded(" + inkPictures.Length + ");</script>");
            buffer.Append("</body></html>");
            return buffer.ToString();
        }

        // "" for an empty picture or when no inline file storage is configured
        private static string getImageUrl(Form form, string value) {
            value = value.Trim();
            if (value.Length <= 0) {
                return "";
            }
            // A value that already starts with the inline-file prefix is returned with the prefix
            // cut off, without any decoding.
            if (value.StartsWith(JetConstant.xdInlineFile)) {
                return value.Substring(JetConstant.xdInlineFile.Length);
            }
            // Any other value is taken as BASE64. A malformed value throws FormatException, which
            // is not caught here and propagates out of loadInkPictures.
            byte[] buffer = Convert.FromBase64String(value);
            XImageEncoder image = new XImageEncoder(form, Guid.NewGuid().ToString() + ".gif", buffer);
            return image.FilePath == null ? "" : image.FilePath;
        }

        static string FUNC_Loaded = @"
			<script>
			function inkPicturesLoaded(count){
                var isIE = false;
                if( document.all ){
                    isIE = true;
                }
                var urls = new Array();
                for( var i = 0; i < count; i++ ){
                    var urlDiv = document.getElementById( 'ink_picture_' + i );
                    if( isIE ){
                        urls[i] = urlDiv.innerText;
                    }else{
                        urls[i] = urlDiv.textContent;
                    }
                }
                parent.ObtaLio_InkPicturesLoaded( urls );
			}
			</script>
			";
    }
}
