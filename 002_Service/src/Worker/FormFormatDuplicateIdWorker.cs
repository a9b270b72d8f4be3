/*
 * Renames repeated HTML id attributes in the form's HTML so each is unique and marks some of their
 * owner elements as duplicates. The first pass groups id attributes by original value and renames
 * every later occurrence as it goes. The second pass looks at groups with more than one member and
 * sets HTML_DUPLICATE_ID to YES on the non-div, non-span owners, unless exactly one owner in the
 * group is not a section-type div.
 */
using System;
using System.Collections;
using System.Xml;

using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
    internal class FormFormatDuplicateIdWorker
	{
        public static void formatDuplicateId(Form form)
		{
			XmlDocument htmlDoc = form.HtmlDoc;
			XmlElement htmlElement = htmlDoc.DocumentElement;
            String xctname = NamespaceUtil.toFullName(form.XdPrefix, JetConstant.XD_xctname);
       
			Hashtable idAttrGroupTable = new Hashtable();
			String xPath = "//@" + JetConstant.HTML_id;
            XmlNodeList idAttrList = DOMUtil.selectNodes(htmlElement, xPath, 0, form.HtmlNsResolver);
			foreach ( XmlAttribute idAttr in idAttrList ){
				String value = idAttr.Value;
				if ( idAttrGroupTable.ContainsKey( value ) ){
					ArrayList groupList = (ArrayList)idAttrGroupTable[value];
					// Example: three attributes with id "a" become "a", then "a" + INNER_SEPARATOR
					// + "1", then "a" + INNER_SEPARATOR + "2", because the count is taken before
					// each new attribute is added to its group.
					String newDupId = value + JetConstant.INNER_SEPARATOR + groupList.Count;
					idAttr.Value = newDupId;
					groupList.Add( idAttr );
				}
				else{
					ArrayList list = new ArrayList();
					list.Add( idAttr );
					idAttrGroupTable.Add( value, list );
				}
			}
			foreach ( ArrayList dupIdAttrList in idAttrGroupTable.Values ){
				if ( dupIdAttrList.Count > 1 ){
					if ( isGroupNeedRefreshAfterUpdate( dupIdAttrList, xctname ) ){
						foreach ( XmlAttribute idAttr in dupIdAttrList ){
							formatDuplicateIdOwnerElement( idAttr, xctname );
						}
					}
				}
			}
		}

		/// <summary>
		/// Only owners that are neither div nor span get the marker; the xctname argument is not
		/// consulted by the check.
		/// </summary>
		private static void formatDuplicateIdOwnerElement( XmlAttribute idAttr, String xctnameAttr )
		{
			XmlElement ownerElement = idAttr.OwnerElement;
			if ( ownerElement != null ){
				if ( isElementNeedRefreshAfterUpdate( ownerElement, xctnameAttr ) ){
					ownerElement.SetAttribute( JetConstant.HTML_DUPLICATE_ID, JetConstant.YES );
				}	
			}
		}

		private static bool isElementNeedRefreshAfterUpdate( XmlElement element, String xctnameAttr )
		{
			String name = element.Name.ToLower();
			if ( name.Equals( JetConstant.HTML_div ) || name.Equals( JetConstant.HTML_span )  )
				return false;
			return true;
		}

		/// <summary>
		/// Returns false when removing the section divs from the group leaves exactly one element,
		/// e.g. two repeating-section divs plus one input; any other split marks the group.
		/// </summary>
		private static bool isGroupNeedRefreshAfterUpdate( ArrayList dupIdAttrList, String xctnameAttr )
		{
			ArrayList ownerElementList = new ArrayList();
			foreach (XmlAttribute dupIdAttr in dupIdAttrList){
				ownerElementList.Add( dupIdAttr.OwnerElement );
			}
			int cnt = countSectionCount( ownerElementList, xctnameAttr );
			if ( ownerElementList.Count - cnt == 1 )
				return false;
			return true;
		}

		/// <summary>
		/// Counts div owners whose xctname attribute names a repeating section, section or choice
		/// group; other elements and other divs are not counted.
		/// </summary>
		private static int countSectionCount( ArrayList elementList, String xctnameAttr )
		{
			int count = 0;
			foreach (XmlElement element in elementList){
				if ( element.Name.ToLower().Equals( JetConstant.HTML_div ) ){
					String xctname = element.GetAttribute(xctnameAttr);
					if ( xctname != null ){
                        if (xctname.Equals(JetConstant.XCT_RepeatingSection) || xctname.Equals(JetConstant.XCT_Section) || xctname.Equals(JetConstant.XCT_choicegroup))
							++count;
					}
				}	
			}
			return count;
		}
	}
}
