/*
 * Builds form.MaxLengthValue, a separator-joined list that pairs each node's Jet id with its
 * maximum length, for every xField on the current view with a positive MaxLength. Each entry's
 * Item path is evaluated from the document root, and every matching node adds one id and length
 * pair, e.g. nodes A and B with lengths 10 and 20 give A, inner separator, 10, id separator, B,
 * inner separator, 20.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Summary description for FormBuildMaxLengthValueWorker.
	/// </summary>
	internal class FormBuildMaxLengthValueWorker
	{
		public static void buildMaxLengthValue(Form form)
		{
			XmlElement root = form.XmlDoc.DocumentElement;
			StringBuilder buf = new StringBuilder();
			ArrayList xmlToEditList = form.Manifest.XmlToEditList;
			foreach (XmlToEdit xmlToEdit in xmlToEditList)
			{
				if (xmlToEdit.ViewName.Equals(form.View.Name)
					&& xmlToEdit.Component.Equals(JetConstant.CMP_xField)
					&& xmlToEdit.MaxLength > 0
					)
				{
					// Rich-text fields whose MaxLength is 1 are left out of the list.
					if (xmlToEdit.Type.Equals(JetConstant.xField_Rich)
						&& xmlToEdit.MaxLength == 1
						)
						continue;
					XmlNodeList nodeList = DOMUtil.selectNodes(root, xmlToEdit.Item, 0, form.XmlNsResolver);
					foreach (XmlNode node in nodeList)
					{
						string nodeJetId = DOMUtil.getNodeJetId(node);
						buf.Append(nodeJetId);
						buf.Append(JetConstant.INNER_SEPARATOR);
						buf.Append(xmlToEdit.MaxLength + "");
						buf.Append(JetConstant.ID_SEPARATOR);
					}
				}
			}
			// With no matching nodes the buffer stays empty and MaxLengthValue becomes an empty
			// string.
			if (buf.Length > 0)
				buf.Remove(buf.Length - 1, 1); // discard the end Id separator
			form.MaxLengthValue = buf.ToString();
		}

	}
}
