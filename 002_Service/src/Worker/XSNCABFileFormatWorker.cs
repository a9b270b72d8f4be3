using System;
using System.IO;
using System.Text;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// Prepares the files extracted from the XSN for the parse steps that read them as UTF-8 text:
    /// ScriptCodeLoadWorker decodes the scripts and XSNManifestSubmitParseWorker the schemas
    /// with Encoding.UTF8.GetString, which keeps a byte order mark and cannot read UTF-16.
    /// The file names need no change: CABFileFinder looks them up case-insensitively.
    /// </summary>
    internal class XSNCABFileFormatWorker
    {
        private static string[] scriptPostfixes = { ".js", ".vbs" };
        private static byte[] utf8Preamble = Encoding.UTF8.GetPreamble();

        public static void formatCABFile(Manifest manifest)
        {
            foreach (CABFile cabFile in manifest.CabFileList)
            {
                // Lower-cased once, so names ending in ".JS", ".Vbs" or ".XSD" also match the
                // extension checks.
                string name = cabFile.Name.ToLower();
                if (isScriptFile(name))
                {
                    // any encoding marked by a byte order mark, UTF-8 otherwise
                    StreamReader reader = new StreamReader(new MemoryStream(cabFile.ByteOutput), Encoding.UTF8, true);
                    string script = reader.ReadToEnd();
                    reader.Close();
                    // Written back as UTF-8 without a byte order mark, so each script reaches the
                    // parser as plain UTF-8 whatever its original encoding.
                    cabFile.ByteOutput = new UTF8Encoding(false).GetBytes(script);
                }
                else if (name.EndsWith(".xsd") && startsWithUTF8Preamble(cabFile.ByteOutput))
                {
                    // a UTF-16 schema stays as it is: its encoding declaration must match its bytes
                    byte[] bytes = new byte[cabFile.ByteOutput.Length - utf8Preamble.Length];
                    // Drops only the three preamble bytes; for example, a 1,003-byte schema
                    // becomes 1,000 bytes with the rest unchanged.
                    Array.Copy(cabFile.ByteOutput, utf8Preamble.Length, bytes, 0, bytes.Length);
                    cabFile.ByteOutput = bytes;
                }
            }
        }

        private static bool isScriptFile(string name)
        {
            foreach (string postfix in scriptPostfixes)
            {
                if (name.EndsWith(postfix))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool startsWithUTF8Preamble(byte[] bytes)
        {
            // A file shorter than the preamble, including an empty one, has no byte order mark and
            // is left as it is.
            if (bytes.Length < utf8Preamble.Length)
            {
                return false;
            }
            for (int i = 0; i < utf8Preamble.Length; i++)
            {
                if (bytes[i] != utf8Preamble[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
