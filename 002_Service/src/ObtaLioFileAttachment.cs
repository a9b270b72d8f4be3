/*
 * Wraps a file-attachment node of a form. Once Decode has run, it exposes the file name, size and
 * bytes that XFileAttachmentDecoder produces from the node's text value.
 */
using System.Xml;
using System.Xml.XPath;
using BravoRo.Service.Entity;

using BravoRo.Service.Worker;
using BravoRo.Service.Util;

namespace BravoRo.Service {
	public class ObtaLioFileAttachment {
		private Form form;
		private XmlNode fileAttachmentNode;
		private XFileAttachmentDecoder decoder;

		public ObtaLioFileAttachment(Form innerForm, XmlNode xmlFileNode) {
			form = innerForm;
			fileAttachmentNode = xmlFileNode;
		}
		
		/// <summary>
		/// Decode must be called before FileName, FileSize or DecodedAttachment, because those
		/// properties read the decoder this method creates.
		/// </summary>
		public void Decode() {
			decoder = new XFileAttachmentDecoder(form, DOMUtil.getNodeValue(fileAttachmentNode), false);
		}
		
		public XmlNode XmlNode {
			get { return fileAttachmentNode; }
		}
		
		public string FileName {
			get { return decoder.FileName; }
		}
		
		public int FileSize
		{
			get { return decoder.FileSize; }
		}
		
		public byte[] DecodedAttachment {
			get { return decoder.DecodedAttachment; }
		}
		
	}
}
