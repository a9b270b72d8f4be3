/*
 * Reads master/detail markup from a view's document and stores the results on the view. The
 * distinct masterName attribute values become MasterNameList. A table from each linkedToMaster
 * owner element's CtrlId to the linkedToMaster value becomes MasterLinkTable. Attribute names
 * carry the view's XdPrefix.
 */
using System;
using System.Xml;
using System.Collections;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
	internal class XSNViewParseMasterDetialWorker
	{
		public static void parseMasterDetial(View view)
		{
			string ppxd = view.XdPrefix;
			XmlElement root = view.Doc.DocumentElement;
			// With the prefix "xd" this becomes "//@xd:masterName", meaning every such attribute
			// anywhere in the document.
			string strMaster = "//@" + NamespaceUtil.toFullName(ppxd, "masterName");
			XmlNodeList masterNameList = DOMUtil.selectNodes(root, strMaster, 0, view.NsResolver);
			ArrayList list = new ArrayList();
			foreach (XmlAttribute attr in masterNameList)
			{
				string val = attr.Value;
				bool exist = false;
				// A linear duplicate check keeps first-seen order: the values A, B, A give the
				// list A, B.
				foreach (string value in list)
				{
					if (val.Equals(value))
					{
						exist = true;
						break;
					}
				}
				if (exist == false)
				{
					list.Add(val);
				}
			}
			view.MasterNameList = list;
			//process detail
			string strDetail = "//@" + NamespaceUtil.toFullName(ppxd, "linkedToMaster");
			XmlNodeList detailList = DOMUtil.selectNodes(root, strDetail, 0, view.NsResolver);
			Hashtable detailTable = new Hashtable();
			foreach (XmlAttribute attr in detailList)
			{
				string value = attr.Value;	
				XmlAttribute attrKey = attr.OwnerElement.GetAttributeNode(NamespaceUtil.toFullName(ppxd, "CtrlId"));
				// Elements that have linkedToMaster but no CtrlId attribute are left out of the
				// table.
				if (attrKey != null)
				{
					HashtableUtil.addSafety(detailTable, attrKey.Value, value);
				}						
			}
			view.MasterLinkTable = detailTable;
		}
	}
}
