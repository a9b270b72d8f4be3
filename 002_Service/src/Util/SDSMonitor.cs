/*
 * Watches the data documents of data objects that appear in any view's SDS list. Each element
 * inserted into those documents gets a JetId built from the data object id, a GUID fixed per
 * monitor and a running counter. Stop detaches the handlers again.
 */
using System;
using BravoRo.Service.Entity;
using System.Xml;
using System.Collections.Generic;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for SDSMonitor.
	/// </summary>
	internal class SDSMonitor
	{
		private Form form;
		private Dictionary<XmlDocument, DataObject> sdsDataTable;
		/// <summary>
		/// Together with index this keeps ids unique within a monitor, e.g. "_s_7_&lt;guid&gt;_0"
		/// and then "_s_7_&lt;guid&gt;_1".
		/// </summary>
		private string newId = Guid.NewGuid().ToString();
		private int index;

		public SDSMonitor(Form frm)
		{
			this.form = frm;
			this.sdsDataTable = new Dictionary<XmlDocument, DataObject>();
			foreach(DataObject dataObj in this.form.Manifest.DataObjectList){
				foreach(View view in this.form.Manifest.ViewList){
					if(view.SDSInView.SDSList != null && view.SDSInView.SDSList.Contains(dataObj.Name)){
						// The form's data entry must be an XmlDocument; if it is not, the null key
						// makes the dictionary throw.
						XmlDocument doc = this.form.DataTable[dataObj.Name] as XmlDocument;
						this.sdsDataTable[doc] = dataObj;
						doc.NodeInserted += new XmlNodeChangedEventHandler(DataDoc_NodeInserted);
						// The break subscribes a data object only once, even when several views
						// list it.
						break;
					}
				}
			}//dataObj
		}

		public void Stop(){
			foreach(XmlDocument doc in this.sdsDataTable.Keys){
				// A new delegate over the same target and method compares equal to the one that
				// was added, so this removes the earlier subscription.
				doc.NodeInserted -= new XmlNodeChangedEventHandler(DataDoc_NodeInserted);
			}
		}

		private void DataDoc_NodeInserted(object sender, XmlNodeChangedEventArgs e){
			// Only inserted elements are stamped; other node types are ignored.
			if(e.Node is XmlElement){
				XmlElement element = e.Node as XmlElement;
				XmlDocument doc = element.OwnerDocument;
				DataObject dataObj = (DataObject)this.sdsDataTable[doc];
				element.SetAttribute(JetConstant.JetId, "_s_" + dataObj.Id + "_" + newId + "_"+(this.index++));
			}
		}
	}
}
