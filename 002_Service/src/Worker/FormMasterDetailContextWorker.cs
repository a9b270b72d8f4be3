/*
 * After an XmlToEdit change, finds the 1-based position of the current element among its
 * same-named siblings. It then writes that row number into the master-detail parameter, under the
 * entry whose id matches the control name. The control is looked up in the view's MasterLinkTable
 * by ViewContext, and ViewContext itself is used when the table has no entry.
 */
using System;
using System.Web.SessionState;

using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    class FormMasterDetailContextWorker
    {
		//______________________________________________________________________

    	public static void updateMasterDetailContext(Form form, XmlToEditContext context, XmlElement curElement, bool isDelete) {

			if (context.XmlToEdit.ViewContext != null && context.XmlToEdit.ViewContext.Length > 0) {
				
				int rowNumber = getMasterDetailRowNumber(form, curElement, isDelete);
				// A result of -1 means the element was not found among its siblings, and nothing
				// is updated then.
				if(rowNumber >= 0) { 
					View view = form.Manifest.getView(form.ViewId);
					string controlName =(string)view.MasterLinkTable[context.XmlToEdit.ViewContext];
					if(controlName != null) {
						updateMasterDetialRowNumber(form, controlName, rowNumber);
					} else {
						updateMasterDetialRowNumber(form, context.XmlToEdit.ViewContext, rowNumber);
						
					}
				}
				
				
			}
			

		}
    	//______________________________________________________________________
		
    	private static int getMasterDetailRowNumber(Form form, XmlElement curElement, bool isDelete) {

    		XmlElement parent = curElement.ParentNode as XmlElement;
    		// Rows are the parent's children with the same name, selected through the form's
    		// resolver and counted from 1.
    		XmlNodeList nodeList = parent.SelectNodes(curElement.Name, form.XmlNsResolver);
			int rowNumber = 0;
			foreach(XmlElement element in nodeList) {
				rowNumber++;
				if((object)element == (object)curElement) {
					if(isDelete) {
						// When the deleted row is the last one, the number steps back to the
						// previous row. With three rows, deleting row 3 gives 2 and deleting row 2
						// also gives 2. Deleting the only row gives 0.
						if((object)curElement == (object)nodeList[nodeList.Count - 1]) {
							rowNumber--;
							return rowNumber;
						} else {
							return rowNumber;
						}
					}
					return rowNumber;
			    }
			}
			return -1;
			
		}
    	//______________________________________________________________________
		
    	private static void updateMasterDetialRowNumber(Form form, string controlName, int rowNumber) {
    		
    		string previousContextIds = (string)form.ParamTable[JetConstant.XDOC_PARAM_MASTER_DETIAL];
			// The parameter holds entries of the form "id<INNER_SEPARATOR>row", joined by
			// ID_SEPARATOR.
			StringTokenizer st = new StringTokenizer(previousContextIds, JetConstant.ID_SEPARATOR);
			while(st.HasMoreTokens()) {
				string contextIdAndRow = st.NextToken();
				StringTokenizer st2 = new StringTokenizer(contextIdAndRow, JetConstant.INNER_SEPARATOR);
				string contextId = st2.NextToken();
				string oldRowNumber = st2.NextToken();
				if(contextId.Equals(controlName)) {
					// String.Replace swaps every occurrence of that exact entry text. If no entry
					// id matches, the parameter is left unchanged.
					string newContextIds = previousContextIds.Replace(contextIdAndRow, contextId + JetConstant.INNER_SEPARATOR + rowNumber);
					form.ParamTable[JetConstant.XDOC_PARAM_MASTER_DETIAL] = newContextIds;
					break;
				}
			}
    	}
    	//______________________________________________________________________
		
    }
}
