/*
 * Moves data between a form's XML documents and SOAP envelopes for a web service data adapter.
 * buildSoapRequestDoc copies the children of the form's queryFields element into the Body of a new
 * envelope. setSoapResponseDoc takes the response envelope, flattens any DataSet diffgram in the
 * operation's Result element, and copies the Body's contents into the form's dataFields element.
 */
using System;
using System.Xml;
using BravoRo.Service.Entity;
using System.Security.Cryptography;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for DataObjectWSUtil.
	/// </summary>
	public class DataObjectWSUtil
	{
		//build soap read request
		public static string SoapBodyXml =
			"<?xml version='1.0' encoding='utf-8'?> \r\n" +
			"		<soap:Envelope \r\n" +
			"		xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/' \r\n" +
			"		xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' \r\n" +
			"		xmlns:xsd='http://www.w3.org/2001/XMLSchema'>\r\n" +
			"			<soap:Body></soap:Body>\r\n" +
			"		</soap:Envelope>";

		/// <summary>
		/// The response document's root receives the diffgr and msdata declarations, and the first
		/// element child of Body is taken as the operation response. That response is rewritten in
		/// place before the Body's children are copied into dataFields, which is the element
		/// returned.
		/// </summary>
		public static XmlElement setSoapResponseDoc(DataWSAdapter wsAdapter, XmlDocument doc, NamespaceResolver nsResolver,
			XmlDocument soapDoc, NamespaceResolver soapNsResolver)
		{
			XmlElement queryFieldsElement = doc.DocumentElement;//doc: response doc
			string[] elementNames = new string[]{"dataFields"};
			XmlElement dataFieldsElement = DOMUtil.findElementByLocalNames(doc, elementNames);
			XmlElement bodyElement = DOMUtil.findChildElementByLocalName(soapDoc.DocumentElement, "Body");
			XmlElement responseElement = DOMUtil.findFirstChildElement(bodyElement);
			moveUpDataSet(wsAdapter, queryFieldsElement, responseElement);
			CloneUtil.copyChildren(doc, dataFieldsElement, bodyElement);
			return dataFieldsElement;
		}

		private static void moveUpDataSet(DataWSAdapter wsAdapter, XmlElement root,	XmlElement responseElement)
		{
			// The result element is named after the operation, so OperationName "GetItems" looks
			// for "GetItemsResult". If that element, or a diffgram inside it, is absent, the
			// response is left unchanged.
			XmlElement resultElement = DOMUtil.findChildElementByLocalName(responseElement, wsAdapter.OperationName+"Result");
			if(resultElement != null)
			{
				XmlElement diffgramElement = DOMUtil.findChildElementByLocalName(resultElement, "diffgram");
				if(diffgramElement != null)
				{
					//remove Dataschema
					removeDataSetSchema(diffgramElement);
					//move up
					XmlElement tableElement = null;
					XmlNode node;
					// Takes the first element child outside the diffgram namespace, which is the
					// DataSet's data root. The loop breaks before any node is moved, so the child
					// list does not change while it is enumerated.
					foreach(XmlNode childNode in diffgramElement.ChildNodes)
					{
						node = childNode;
						if(node is XmlElement && !node.NamespaceURI.Equals("urn:schemas-microsoft-com:xml-diffgram-v1"))
						{
							tableElement = (XmlElement)node;
							break;
						}
					}
					if(tableElement != null)
					{
						diffgramElement.RemoveChild(tableElement);
						resultElement.AppendChild(tableElement);
						resultElement.RemoveChild(diffgramElement);
					}
					else
					{
						resultElement.RemoveChild(diffgramElement);
					}
					
					// Moved DataSet rows can carry diffgr and msdata attributes, so those prefixes
					// are declared on the response root.
					root.SetAttribute("xmlns:diffgr", JetConstant.URI_DIFFGR);
					root.SetAttribute("xmlns:msdata", JetConstant.URI_MSDATA);
				}
			}
		}

		private static void removeDataSetSchema(XmlElement diffgramElement)
		{
			XmlElement parent = diffgramElement.ParentNode as XmlElement;
			XmlElement xsdElement = null;
			foreach(XmlNode childNode in parent.ChildNodes)
			{
				if(childNode is XmlElement)
				{
					XmlElement element = childNode as XmlElement;
					if(element.LocalName.Equals("schema") && (element.NamespaceURI != null) 
						&& element.NamespaceURI.Equals("http://www.w3.org/2001/XMLSchema"))
					{
						xsdElement = element;
						break;
					}
				}
			}
			if(xsdElement != null)
			{
				parent.RemoveChild(xsdElement);
			}
		}

		/// <summary>
		/// The form document is left unmodified: its query fields are copied into the new envelope,
		/// and removeJetId runs only on that envelope.
		/// </summary>
		public static XmlDocument buildSoapRequestDoc(DataWSAdapter wsAdapter, XmlDocument doc, NamespaceResolver nsResolver)
		{
			XmlElement queryFieldsElement = DOMUtil.findChildElementByLocalName(doc.DocumentElement,"queryFields");
			XmlDocument soapDoc = new XmlDocument();
			soapDoc.LoadXml(SoapBodyXml);
			XmlElement bodyElement = DOMUtil.findChildElementByLocalName(soapDoc.DocumentElement,"Body");
			CloneUtil.copyChildren(soapDoc, bodyElement, queryFieldsElement);
			DOMUtil.removeJetId(soapDoc);
			return soapDoc;
		}
	}
}
