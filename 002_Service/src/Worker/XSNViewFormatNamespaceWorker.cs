/*
 * Copies prefixed namespace declarations from the input source document of each web service data
 * object onto the root of a view's document. Each source document is parsed from SourceContent on
 * first use and cached in SourceDoc. A prefix already declared on the view root keeps its existing
 * URI.
 */
using System.Xml;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// Summary description for XSNViewFormatNamespaceWorker.
	/// </summary>
	class XSNViewFormatNamespaceWorker
	{
		public static void formatNamespace(Manifest manifest, View view)
		{
			foreach(DataObject dataObject in manifest.DataObjectList)
			{
				if(dataObject.WSAdapter != null && dataObject.WSAdapter.Input != null)
				{
					DataInput input = dataObject.WSAdapter.Input;
					if(input.SourceDoc == null)
					{
						input.SourceDoc = DOMUtil.buildDoc(input.SourceContent);
					}
					applyNamespace(view, input.SourceDoc);
				}
			}
		}

		private static void applyNamespace(View view, XmlDocument doc)
		{
			foreach (XmlAttribute attr in doc.DocumentElement.Attributes)
			{
				// A default xmlns="..." attribute has an empty prefix, so it fails this test and
				// is never copied.
				if(attr.NamespaceURI.Equals(JetConstant.URI_XMLNS) && attr.Prefix != null 
					&& attr.Prefix.Equals("xmlns") && attr.LocalName.Length > 0)
				{
					//get
					XmlAttribute existAttr = view.Doc.DocumentElement.GetAttributeNode(
						attr.LocalName, JetConstant.URI_XMLNS);
					if(existAttr == null)
					{
						//set
						existAttr = view.Doc.CreateAttribute("xmlns", 
							attr.LocalName, JetConstant.URI_XMLNS);
						existAttr.Value = attr.Value;
						view.Doc.DocumentElement.SetAttributeNode(existAttr);
					}					
				}
			}
		}
	}
}
