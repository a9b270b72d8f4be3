/*
 * Wraps an XSLT stylesheet in either XslCompiledTransform or the older XslTransform, chosen once
 * in the constructor by the EnableXSLTC setting. Transform applies it to an element and returns
 * the output parsed as a new XmlDocument.
 */
namespace BravoRo.Service.Util {
	using System.IO;
	using System.Xml;
	using System.Xml.XPath;
	using System.Xml.Xsl;
	
	using BravoRo.Service.Entity;
	
	public class XCTransform {
		private XslTransform xTransform;
		private XslCompiledTransform cTransform;
		public XCTransform(Manifest manifest, XmlDocument xslDoc) {
			if (ConfigUtil.EnableXSLTC()) {
				// The true argument turns on XslCompiledTransform's debug mode.
				this.cTransform = new XslCompiledTransform(true);
				cTransform.Load(xslDoc.CreateNavigator());
			}
			else {
				this.xTransform = new XslTransform();
				xTransform.Load(xslDoc.CreateNavigator());
			}
		}
		public XmlDocument Transform(XmlElement root, XsltArgumentList argList) {
			XPathNavigator xpn = root.CreateNavigator();
			MemoryStream ms = new MemoryStream();
			XmlTextWriter xtw = new XmlTextWriter(ms, System.Text.Encoding.UTF8);
			if (this.cTransform != null) {
				cTransform.Transform(xpn, argList, xtw);
			}
			else {
				xTransform.Transform(xpn, argList, xtw);
			}
			
			// The output stream is rewound and parsed again, so the stylesheet must produce
			// well-formed XML with a single root element.
			ms.Seek(0, SeekOrigin.Begin);
			XmlDocument doc = new XmlDocument();
			doc.Load(ms);
			ms.Close();
			return(doc);
		}
	}
}
