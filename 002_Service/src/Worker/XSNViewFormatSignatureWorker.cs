/*
 * Removes signature blocks from a view's document: it forms the SignatureBlock attribute name with
 * the view's xd prefix, selects every div anywhere in the document carrying that attribute, and
 * detaches each one from its parent.
 */
using System;
using System.Xml;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker {
	class XSNViewFormatSignatureWorker {
		
		public static void removeSignature(View view) {
			XmlElement docElem = view.Doc.DocumentElement;
			String xdTable = NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_xctname);
			String xdSignature = NamespaceUtil.toFullName(view.XdPrefix, "SignatureBlock");
			String xpathSignature = "//div[@" + xdSignature + "]";
			XmlNodeList signatureList = DOMUtil.selectNodes(docElem, xpathSignature, 0, view.NsResolver);
			foreach (XmlElement signatureElem in signatureList) {
				signatureElem.ParentNode.RemoveChild(signatureElem);
			}
		}

	}
}
