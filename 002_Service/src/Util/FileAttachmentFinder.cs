/*
 * Collects the file attachments of a form. For every xml-to-edit entry in the form's manifest
 * whose component is the file-attachment constant, it selects the matching nodes under the
 * document element using the form's namespace manager. It wraps each node, together with the form,
 * in an attachment object, in manifest order and then document order.
 */
using System;
using System.Xml;
using System.Collections;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	public class FileAttachmentFinder
	{
		//--------------------------------------------------
		/// <summary>
		/// find file attachments in the form according to xml to edit
		/// </summary>
		/// <param name="form">Form</param>
		/// <returns>ObtaLioFileAttachment ArrayList</returns>
		public static ArrayList findFileAttachmentList(Form form)
		{
			ArrayList list = new ArrayList();
			ArrayList xmlToEditList = form.Manifest.XmlToEditList;
			foreach (XmlToEdit xmlToEdit in xmlToEditList)
			{
				if (xmlToEdit.Component.Equals(JetConstant.CMP_xFileAttachment))
				{
					XmlNodeList xmlNodeList = DOMUtil.selectNodes(form.XmlDoc.DocumentElement, xmlToEdit.Item, 0, form.XmlNsResolver);
					foreach (XmlNode node in xmlNodeList)
					{
						ObtaLioFileAttachment fa = new ObtaLioFileAttachment(form, node);
						list.Add(fa);
					}
				}
			}
			return list;
		}
	}
}
