/*
 * Loads the form's script code from the manifest. It finds the scripts element under the root and
 * reads its language. For each script element, it takes the CAB file with a matching name, decodes
 * it as UTF-8, and rewrites JScript or VBScript text. The ScriptSource is stored on the manifest
 * only when at least one script was loaded. A missing scripts element leaves the manifest
 * unchanged, while a missing language or src attribute throws ObtaLioException.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;
using System.Collections;


namespace BravoRo.Service.Worker
{
    class ScriptCodeLoadWorker
    {
        public static void loadScriptSource(Manifest manifest)
        {
            string xsfPrefix = manifest.XsfPrefix;

            // /xDocumentClass/scripts/script
            XmlElement rootElement = manifest.Doc.DocumentElement;
            StringBuilder sb = new StringBuilder();
            sb.Append("/");
            sb.Append(NamespaceUtil.toFullName(xsfPrefix, "xDocumentClass"));
            sb.Append("/");
            sb.Append(NamespaceUtil.toFullName(xsfPrefix, "scripts"));
            XmlElement scriptsElement = (XmlElement)DOMUtil.selectANode(rootElement, sb.ToString(), manifest.NsResolver);
            if (scriptsElement == null)
            {
                return;
            }
            else
            {
                //firstly build script source
                string language = scriptsElement.GetAttribute("language");
                // GetAttribute returns an empty string when the attribute is absent, so the length
                // test is what catches a missing language.
                if (language == null || language.Length <= 0)
                {
                    throw new ObtaLioException("No scripts language attribute.", "SCLW01");
                }
                
                ScriptSource scriptSource = new ScriptSource();
                scriptSource.Language = language;
                scriptSource.ScriptList = new ArrayList();

                //secondly fill script
                XmlNodeList scriptNodeList = DOMUtil.selectNodes(scriptsElement, NamespaceUtil.toFullName(xsfPrefix, "script"), 0, manifest.NsResolver);
                foreach (XmlElement element in scriptNodeList)
                {
                    string src = element.GetAttribute("src");
                    if (src == null || src.Length <= 0)
                    {
                        throw new ObtaLioException("No script src attribute.", "SCLW01");
                    }

                    // Names are compared case-insensitively. Every matching CAB entry is added,
                    // and a src with no match adds nothing and raises no error.
                    foreach(CABFile cabFile in manifest.CabFileList)
                    {
                        if(cabFile.Name.ToLower().Equals(src.ToLower()))
                        {
                            string script = Encoding.UTF8.GetString(cabFile.ByteOutput);
                            // The language test is also case-insensitive; languages other than
                            // JScript and VBScript are stored unchanged.
                            if (scriptSource.Language.ToLower().Equals("jscript"))
                            {
                                scriptSource.ScriptList.Add(formatJScript(script));
                            }
                            else if (scriptSource.Language.ToLower().Equals("vbscript"))
                            {
                                scriptSource.ScriptList.Add(formatVBScript(script));
                            }
                            else
                            {
                                scriptSource.ScriptList.Add(script);
                            }
                        }
                    }
                }
                if(scriptSource.ScriptList.Count > 0)
                {
                    manifest.ScriptSource = scriptSource;
                }
            }
        }

        /// <summary>
        /// Removes the namespaces-definition block and comments out XDocument.DOM.setProperty
        /// calls. It also turns handler names of the form name::OnEvent( into name_OnEvent(, so
        /// they become plain function names. For example, "function btn::OnClick(eventObj)" becomes
        /// "function btn_OnClick(eventObj)".
        /// </summary>
        public static string formatJScript(string source)
        {
            StringBuilder sb = formatIgnoredStatements(source,
                "//<namespacesDefinition>", "//</namespacesDefinition>");

            // Only the start of the call is prefixed with //, which comments out the rest of that
            // line as well; a call spread over several lines is only partly disabled.
            sb.Replace("XDocument.DOM.setProperty(", "//XDocument.DOM.setProperty(");
            //further transformation
            sb.Replace("::OnLoad(", "_OnLoad(");
            sb.Replace("::OnVersionUpgrade(", "_OnVersionUpgrade(");
            sb.Replace("::OnMergeRequest(", "_OnMergeRequest(");
            sb.Replace("::OnAfterImport(", "_OnAfterImport(");
            sb.Replace("::OnSwitchView(", "_OnSwitchView(");
            sb.Replace("::OnContextChange(", "_OnContextChange(");
            sb.Replace("::OnSign(", "_OnSign(");
            sb.Replace("::OnBeforeChange(", "_OnBeforeChange(");
            sb.Replace("::OnValidate(", "_OnValidate(");
            sb.Replace("::OnAfterChange(", "_OnAfterChange(");
            sb.Replace("::OnClick(", "_OnClick(");
            sb.Replace("::OnSubmitRequest(", "_OnSubmitRequest(");
            sb.Replace("::OnSaveRequest(", "_OnSaveRequest(");
            return sb.ToString();
        }

        public static string formatVBScript(string source)
        {
            StringBuilder sb = formatIgnoredStatements(source, 
                "'<namespacesDefinition>", "'</namespacesDefinition>");

            // VBScript gets only the block removal and setProperty commenting; handler names are
            // not rewritten.
            sb.Replace("XDocument.DOM.setProperty", "'XDocument.DOM.setProperty");
            return sb.ToString();
        }

        /// <summary>
        /// Filters line by line. A line whose trimmed text starts with start turns skipping on, and
        /// one starting with end turns it off; neither marker line is kept. The output lines are
        /// rejoined with "\n" whatever the input line endings were, and a start marker with no end
        /// marker drops the rest of the script.
        /// </summary>
        private static StringBuilder formatIgnoredStatements(string source, string start, string end)
        {
            StringBuilder sb = new StringBuilder();
            
            StringReader  reader = new StringReader(source);
            string line = reader.ReadLine();

            bool ignore = false;

            while (line != null)
            {
                if (line.Trim().StartsWith(start))
                {
                    ignore = true;
                }
                else if (line.Trim().StartsWith(end))
                {
                    ignore = false;
                }
                else if (!ignore)
                {
                    sb.Append(line);
                    sb.Append("\n");
                }

                line = reader.ReadLine();
            }
            reader.Close();
            return sb;
        }
    }
}
