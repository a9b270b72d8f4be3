/*
 * String helpers that prepare text for output. formatHtml and formatMessage escape backslashes,
 * line breaks and single quotes in the way a single-quoted script string literal expects.
 * formatText turns CRLF pairs into <BR>. formatWebContext trims a web context path, ensures it
 * ends in a slash, and replaces "~" with the application path.
 */
using System;
using System.Web;

namespace BravoRo.Service
{
    namespace Util
    {
        /// <summary>
        /// Defines a helper class that helps format html.
        /// </summary>
        internal class ScriptHtmlUtil
        {
            /// <summary>
            /// Formats the html.
            /// </summary>
            /// <param name="html">The html.</param>
            /// <returns></returns>
            public static string formatHtml(string html)
            {
                // Backslashes are doubled first; doing this later would double the backslashes
                // added by the other replacements. CRLF is replaced before LF so a pair becomes
                // one "\n" escape rather than two. A lone CR is left unescaped.
                html = html.Replace("\\", "\\\\");
                html = html.Replace("\r\n", "\\n");
                html = html.Replace("\n", "\\n");
                html = html.Replace("'", "\\'");
                return html;
            }
            /// <summary>
            /// Formats the message.
            /// </summary>
            /// <param name="message">The message.</param>
            /// <returns></returns>
            public static String formatMessage(String message)
            {
                // Unlike formatHtml, CR and LF are escaped separately here, so a CRLF pair becomes
                // the two escapes "\r\n". Single quotes are escaped last, on the assembled buffer.
                message = message.Replace("\\", "\\\\");
                int start = 0;
                System.Text.StringBuilder buffer = new System.Text.StringBuilder();
                System.Text.StringBuilder s = new System.Text.StringBuilder(message);
                for (int i = 0; i < s.Length; i++)
                {
                    char c = s[i];
                    if (c == '\n')
                    {
                        String previous = s.ToString(start, i - start);
                        buffer.Append(previous);
                        buffer.Append("\\n");
                        start = i + 1;
                    }
                    if (c == '\r')
                    {
                        String previous = s.ToString(start, i - start);
                        buffer.Append(previous);
                        buffer.Append("\\r");
                        start = i + 1;
                    }
                }
                // Copies any text after the last line break; text ending in a break has nothing
                // left to copy.
                if (start < s.Length)
                    buffer.Append(s.ToString(start, s.Length - start));
                buffer = buffer.Replace("'", "\\'");
                return buffer.ToString();
            }
            /// <summary>
            /// Formats the text.
            /// </summary>
            /// <param name="text">The text.</param>
            /// <returns></returns>
            public static String formatText(String text)
            {
                // A null input yields an empty string, and a lone LF is not converted.
                if (text == null)
                    return "";
                return text.Replace("\r\n", "<BR>");
            }
            /// <summary>
            /// Formats the web context.
            /// </summary>
            /// <param name="httpContext">The HTTP context.</param>
            /// <param name="webContext">The web context.</param>
            /// <returns></returns>
            public static string formatWebContext(HttpContext httpContext, string webContext)
            {
                // For example, " ~/forms " is trimmed, becomes "~/forms/", and with app path
                // "/app" ends as "/app/forms/"; at the application root it ends as "/forms/".
                // Replace changes every "~", not only a leading one. An empty or null input
                // returns an empty string.
                if (webContext == null)
                {
                    webContext = "";
                }
                webContext = webContext.Trim();
                if (!webContext.EndsWith("/") && !webContext.EndsWith("\\") && webContext.Length > 0)
                {
                    webContext += "/";
                }
                if (webContext.StartsWith("~"))
                {
                    webContext = webContext.Replace("~", PathUtil.getAppPath(httpContext));
                }
                return webContext;
            }
        }
    }
}
