/*
 * Opens a form from supplied XML text. buildXMLDoc parses the text and, when the manifest has an
 * upgrade setting and the document's solution version is older than the manifest's, upgrades it.
 * It does this either through form upgrade code or through an XSLT that rewrites the document and
 * its solutionVersion. buildXMLDocByXML then unifies namespaces, rebuilds the resolver, runs the
 * open-time steps and events, and refreshes the script context so scripts see the final document.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.EscapeRule;

namespace BravoRo.Service.Worker
{
	class FormBuildXMLDocByXMLWorker
	{
		//______________________________________________________________________

	    public static void buildXMLDocByXML(Form form, String xml) {

			buildXMLDoc(form, xml);
			
			NamespaceUtil.unifyNamespaces(form.XmlDoc, form.Manifest);//后面代码会用到命名空间参数
			// The resolver is rebuilt after namespace unification so that later XPath lookups use
			// the unified prefixes.
			form.XmlNsResolver = new NamespaceResolver(form.XmlDoc);
			
			FormConfigContextValue.UpdateWhileOpenXml(form);
            FormUtil.formatPiHref(form);
            SchemaPSVI.clearXsiNil(form);
            ImportParameter.ExecuteOnOpen(form);
   			form.JetContext.OnXmlDocumentReadyEvent(form);
			form.JetContext.OnXmlDocumentCompletedEvent(form);
		
			// This refreshes an existing script context only; it does nothing if none was built.
			ScriptControlContext.updateContext(form);
			

	    }

		public static void buildXMLDoc(Form form, String xml) {

			XmlDocument doc = DOMUtil.buildDoc(System.Text.Encoding.UTF8.GetBytes(xml));
			form.XmlDoc = doc;
			form.XmlNsResolver = new NamespaceResolver(doc);
			if(form.Manifest.Upgrade == null) {
				return;
			}
			// A null upgrade setting or DoNothing leaves the parsed document untouched.
			if(form.Manifest.Upgrade.DoNothing) {
				return;
			}
			if(form.Manifest.Upgrade.UseScript) {
				/////////////
				//run version upgrade script
				/////////////
				VersionCode xmlVersionCode = getSolutionVersion(doc);
				// A negative compare means the document's version is older than the manifest's,
				// and only then is the upgrade run.
				if( (xmlVersionCode.compare(form.Manifest.SolutionVersion)) < 0 && form.Manifest.Upgrade != null) {
		  			FormCodeDispatchWorker.OnVersionUpgrade(form, xmlVersionCode);
				}
				// The resolver is rebuilt from form.XmlDoc rather than the local doc, so that it
				// tracks whatever document form.XmlDoc now points to.
				form.XmlNsResolver = new NamespaceResolver(form.XmlDoc);
			} else {
				/////////////
				//run version upgrade xslt
				/////////////
				VersionCode xmlVersionCode = getSolutionVersion(doc);
				if( (xmlVersionCode.compare(form.Manifest.SolutionVersion)) < 0 && form.Manifest.Upgrade != null) {
					XmlDocument upgradeXslt = form.Manifest.Upgrade.Doc;
					XslTransform xslt = new XslTransform();
					xslt.Load(upgradeXslt.CreateNavigator());
	
					XmlElement ele = doc.DocumentElement;
					XPathNavigator xPathNav = ele.CreateNavigator();
					
					MemoryStream memStream = new MemoryStream();
					XmlTextWriter writer = new XmlTextWriter(memStream, System.Text.Encoding.UTF8);
					xslt.Transform(xPathNav, null, writer);
					// The stream is rewound so that Load reads the transform output from the
					// start.
					memStream.Seek(0, SeekOrigin.Begin);
					doc = new XmlDocument();
					doc.Load(memStream);
					memStream.Close();
					/////////////
					//replace solutionVesion proc instruction value
					////////////
					foreach(XmlNode node in doc.ChildNodes) {
						if (node is XmlProcessingInstruction) {
							XmlProcessingInstruction pi = (XmlProcessingInstruction)node;
							replaceSolutionVersion(pi, form.Manifest.SolutionVersion.Value());
						}
					}
					form.XmlDoc = doc;
					form.XmlNsResolver = new NamespaceResolver(doc);
				}
			}
		}

		private static void replaceSolutionVersion(XmlProcessingInstruction pi, string newSolutionVersion) {
			string value_Renamed = pi.Value;
			string seg1 = "solutionVersion=\"";
			string seg3 = "\"";
			
			int idx = value_Renamed.IndexOf(seg1);
			if(idx < 0) {
				seg1 = "solutionVersion='";
				idx = value_Renamed.IndexOf(seg1);
				seg3 = "'";
			}
			if(idx >= 0) {
				int idx2 = value_Renamed.IndexOf(seg3, idx + seg1.Length);
				// A missing closing quote makes idx2 -1, so the value is left as it is.
				if(idx < idx2) {
					string str1 = value_Renamed.Substring(0, idx + seg1.Length);
					string str3 = value_Renamed.Substring(idx2);
					string pi_modified = str1 + newSolutionVersion + str3;
					pi.Value = pi_modified;
				}
			}
		}
		private static VersionCode getSolutionVersion(XmlDocument xmlDoc) {
			
	    	XmlNodeList list = xmlDoc.ChildNodes;
	    	
		    // Only top-level children are searched. The first mso-infoPathSolution instruction is
		    // used, and the method throws if there is none.
		    foreach (XmlNode node in list) {
				if (node is XmlProcessingInstruction) {
		            XmlProcessingInstruction pi = (XmlProcessingInstruction) node;
					if(pi.Name.Equals("mso-infoPathSolution")) {
						
			            string value_Renamed = pi.Value;
						string solutionVersionStr = parseSolutionValue(value_Renamed);
						
						return new VersionCode(solutionVersionStr);
	 				}
				}
		    }
		    throw new ObtaLioException("No solutionVersion.", "FBXDByXW01");
		}
		
		private static string parseSolutionValue(string value_Renamed) {
			
			string result = "";
			
			// Tokens are split on spaces. This accepts solutionVersion="1.2", solutionVersion =
			// "1.2" and solutionVersion ="1.2", strips the quotes, and returns "" when the value
			// is missing or malformed.
			StringTokenizer st = new StringTokenizer(value_Renamed, " ");
			while (st.HasMoreElements()) {
				string s = st.NextToken();
				if (s.IndexOf("solutionVersion=") == 0) {
					result = s.Substring("solutionVersion=".Length);
					result = result.Replace("\"", "");
					result = result.Replace("'", "");
					break;
				} else if (s.Equals("solutionVersion")) {
					if (st.HasMoreTokens()) {
						s = st.NextToken();
						if (s.Equals("=")) {
							if (st.HasMoreTokens()) {
								s = st.NextToken();
								result = s;
								result = result.Replace("\"", "");
								result = result.Replace("'", "");
								break;
							} else {
								return "";
							}
						} else if (s.IndexOf("=") == 0) {
							// There is no break here, so scanning continues and a later matching
							// token can replace this result.
							result = s.Substring(1);
							result = result.Replace("\"", "");
							result = result.Replace("'", "");
						}
						else
						{
							return "";
						}
					} else {
						return "";
					}
				}
			}
			return result;
		}

    }
}
