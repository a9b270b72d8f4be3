// Plain stand-in for Microsoft Word's interop (Microsoft.Office.Interop.Word), handing PDF conversion to LibreOffice.
// Word opens MHT (MIME HTML) itself; LibreOffice does not, so this unpacks it into an HTML file and its resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Word
{
    internal static class Mht
    {
        // Writes the HTML part (named after the .mht) and the other parts into dir; returns the HTML file's path.
        internal static string Unpack(string mhtPath, string dir)
        {
            Directory.CreateDirectory(dir);
            var root = new Part(File.ReadAllText(mhtPath).Replace("\r\n", "\n"));
            var parts = new List<Part>();
            string boundary = root.Param("boundary");
            if (boundary == null) parts.Add(root);
            else
            {
                string[] chunks = root.Body.Split(new[] { "--" + boundary }, StringSplitOptions.None);
                for (int i = 1; i < chunks.Length && !chunks[i].StartsWith("--"); i++)
                    parts.Add(new Part(chunks[i].Substring(chunks[i].IndexOf('\n') + 1)));
            }

            Part page = parts.Find(p => p.Header("Content-Type").StartsWith("text/html", StringComparison.OrdinalIgnoreCase));
            if (page == null) throw new InvalidDataException("No text/html part in " + mhtPath);
            Encoding charset;
            try { charset = Encoding.GetEncoding(page.Param("charset") ?? "utf-8"); }
            catch (ArgumentException) { charset = Encoding.UTF8; }
            string html = charset.GetString(page.Decode()).TrimStart('\uFEFF');

            for (int i = 0; i < parts.Count; i++)
            {
                if (parts[i] == page) continue;
                string type = parts[i].Header("Content-Type").Split(';')[0].Trim();
                string file = "part" + i + (type.Contains("/") ? "." + type.Substring(type.IndexOf('/') + 1) : "");
                File.WriteAllBytes(Path.Combine(dir, file), parts[i].Decode());
                // The page refers to a part by its Content-Location or Content-ID, with or without "cid:".
                foreach (string key in new[] { parts[i].Header("Content-Location"), parts[i].Header("Content-ID").Trim('<', '>') })
                    if (key.Length > 0)
                        html = Regex.Replace(html, "(?<=[\"'(])(cid:)?" + Regex.Escape(key) + "(?=[\"')])", file);
            }
            string htmlPath = Path.Combine(dir, Path.GetFileNameWithoutExtension(mhtPath) + ".htm");
            File.WriteAllText(htmlPath, html, new UTF8Encoding(true));
            return htmlPath;
        }

        private class Part
        {
            private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            internal readonly string Body;

            internal Part(string text)
            {
                int end = text.IndexOf("\n\n", StringComparison.Ordinal);
                if (end < 0) end = text.Length;
                foreach (string line in Regex.Replace(text.Substring(0, end), "\n[ \t]+", " ").Split('\n'))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
                Body = end + 2 <= text.Length ? text.Substring(end + 2) : "";
            }

            internal string Header(string name)
            {
                string value;
                return headers.TryGetValue(name, out value) ? value : "";
            }

            internal string Param(string name)
            {
                Match m = Regex.Match(Header("Content-Type"), name + "\\s*=\\s*(\"([^\"]*)\"|[^;\\s]+)", RegexOptions.IgnoreCase);
                return !m.Success ? null : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[1].Value;
            }

            internal byte[] Decode()
            {
                string encoding = Header("Content-Transfer-Encoding").ToLowerInvariant();
                if (encoding == "base64") return Convert.FromBase64String(Regex.Replace(Body, "\\s", ""));
                if (encoding != "quoted-printable") return Encoding.UTF8.GetBytes(Body);
                var bytes = new List<byte>();
                string body = Regex.Replace(Body, "=[ \t]*\n", "");
                for (int i = 0; i < body.Length; i++)
                {
                    if (body[i] == '=' && i + 2 < body.Length && Uri.IsHexDigit(body[i + 1]) && Uri.IsHexDigit(body[i + 2]))
                    {
                        bytes.Add(Convert.ToByte(body.Substring(i + 1, 2), 16));
                        i += 2;
                    }
                    else bytes.AddRange(Encoding.UTF8.GetBytes(body[i].ToString()));
                }
                return bytes.ToArray();
            }
        }
    }
}
