/*
 * Rebuilds a form's XmlDocument from its posted field list, either by patching a cached XML copy
 * when field caching is enabled or by writing the fields out as an XML string and parsing it. Each
 * field has a coordinate array. An element field is found by exact coordinate match, its
 * attributes are fields named "element@attr" at the same coordinates, and its children are found
 * by asking FieldUtil.nextCoords for child indexes 0, 1, 2 and so on until one has no field. The
 * document and a namespace resolver are then stored on the form and follow-up steps run. A second
 * entry point builds the same way and then writes the changed node's old value back.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using BravoRo.Service.EscapeRule;

namespace BravoRo.Service.Worker
{
    class FormBuildXMLDocByFieldListWorker
    {
		//______________________________________________________________________

		public static void buildXMLDocByFieldList(Form form) {

			///////
			if(form.Manifest.FormFieldsCacheEnabled) {
				// Cached path: the saved XML is parsed again and only fields whose JetId starts
				// with "_0_" are written into it.
				string cachedFormXml = FormSession.restoreFormXml(form);
				XmlDocument doc = DOMUtil.buildDoc(System.Text.Encoding.UTF8.GetBytes(cachedFormXml));
				string updateId = (string)form.ParamTable[JetConstant.XDOC_PARAM_UPDATE_ID];
				if(updateId != null && updateId.Length > 0 && !updateId.StartsWith("_s_")) {
					XmlNode updatedNode = DOMUtil.findNodeByJetId(doc, updateId);
					// The old value is read before any field is applied, so it holds the value
					// from before this postback.
					form.CachedOldValue = DOMUtil.getNodeValue(updatedNode);
				}
				
				foreach(Field field in form.FieldList) {
					if(field.JetId.StartsWith("_0_")) {
						XmlNode node = DOMUtil.findNodeByJetId(doc, field.JetId);
						// Rich text is set as markup through InnerXml; other values are
						// HTML-decoded and then set as the node's value.
						if(field.IsRichText) {
							node.InnerXml = field.Value;
						} else {
							DOMUtil.setNodeValue(node, System.Web.HttpUtility.HtmlDecode(field.Value));
						}
					}
				}
				
				form.XmlDoc = doc;
				form.XmlNsResolver = new NamespaceResolver(doc);
		///////
			} else {

				StringBuilder xmlBuffer = new StringBuilder();
				xmlBuffer.Append("<?xml version='1.0' encoding='UTF-8'?>");
				buildPI(form.PiFieldList, xmlBuffer);
				
					// The root element is looked up at a one-entry coordinate array whose entry is
					// 0.
					int[] coords = new int[1];
					// False means no element or text field sits at the root coordinates, so no
					// document can be built.
					if(! buildElementOrText(form.FieldList, coords, xmlBuffer)) {
						throw new ObtaLioException("Build XML failure by paramters.", "FBXDBLW01");
					}
				//////
				
				XmlDocument doc = DOMUtil.buildDoc(System.Text.Encoding.UTF8.GetBytes(xmlBuffer.ToString()));
		
				form.XmlDoc = doc;
				form.XmlNsResolver = new NamespaceResolver(doc);
			}
			// The field list is emptied once the document exists, so later steps must read the
			// document, not the fields.
			form.FieldList = new ArrayList();
			//////////////////////

            SchemaPSVI.clearXsiNil(form);
			// These steps run in this order after the document is set: xsi:nil is cleared, the
			// changed node is checked, import parameters run, and the ready event is raised last.
			FormChangedNodeWorker.checkChangedNode(form);
            ImportParameter.ExecuteOnPostback(form);
   			form.JetContext.OnXmlDocumentReadyEvent(form);
		}
		
		/// <summary>
		/// Each field becomes "&lt;?Name Value?&gt;", written in list order after the XML
		/// declaration and before the root element.
		/// </summary>
		private static void buildPI(ArrayList piFieldList, StringBuilder xmlBuffer) {
		    for (int i = 0; i < piFieldList.Count; i++) {
			    Field field = (Field)piFieldList[i];
			    xmlBuffer.Append("<?");
			    xmlBuffer.Append(field.Name);
			    xmlBuffer.Append(" ");
			    xmlBuffer.Append(field.Value);
			    xmlBuffer.Append("?>");
			}
		}
		
		/**
		 * 成功构建表达式返回true，否则返回false
		 * @param coords
		 * @return
		 */
		private static bool buildElementOrText(ArrayList fieldList, int[] coords, StringBuilder xmlBuffer) {
		    // Recursive: returns true when an element or text field exists at coords, after
		    // appending its whole subtree.
		    Field field = findElementFieldByCoords(fieldList, coords);
		    if (field == null)
				return false;
		
		    /**
		     * 如果节点是个text的话
		     */
		    if (field.Name.Equals(":")) {
				xmlBuffer.Append(field.Value);
		    } else {
			xmlBuffer.Append("<");
			xmlBuffer.Append(field.Name);
			xmlBuffer.Append(" ");
			ArrayList attributeList = findAttributeFields(fieldList, field);
			buildAttributesByFields(attributeList, xmlBuffer);
			xmlBuffer.Append(">");
			xmlBuffer.Append(field.Value);
			
			int i = 0;
			// Children are tried at index 0, 1, 2 and so on; the first index with no field ends
			// the loop, so a gap in indexes drops every later sibling.
			while(true) {
			    int[] childCoords = FieldUtil.nextCoords(coords, i);
			    if(!buildElementOrText(fieldList, childCoords, xmlBuffer))
					break;
			    i++;
			}
			xmlBuffer.Append("</");
			xmlBuffer.Append(field.Name);
			xmlBuffer.Append(">");
		    }
		    return true;
		}
		
		private static void buildAttributesByFields(ArrayList attrFieldList, StringBuilder xmlBuffer) {
		    for (int i = 0; i < attrFieldList.Count; i++) {
			Field field = (Field)attrFieldList[i];
			// The name must split on "@" into exactly two tokens, so "item@id" gives "id"; any
			// other count throws.
			StringTokenizer stringTokenizer = new StringTokenizer(field.Name, "@");
			string attrName = null;
			if (stringTokenizer.Count == 2) {
			    attrName = stringTokenizer.NextToken();//Element
			    attrName = stringTokenizer.NextToken();
			} else {
			    throw new ObtaLioException("", "");
			}
			
			xmlBuffer.Append(attrName);
			xmlBuffer.Append("='");
			//处理特殊字符
			xmlBuffer.Append(field.Value.Replace("\n", "&#xA;").Replace("\"", "&quot;").Replace("'", "&#39;"));
			xmlBuffer.Append("'");
			// Spaces go only between attributes, and a space is already written after the element
			// name, so an element with no attributes comes out as "<name >".
			if(i < attrFieldList.Count - 1) {
			    xmlBuffer.Append(" ");
			}
		    }
		}
		
		private static Field findElementFieldByCoords(ArrayList fieldList, int[] coords) {
		    for(int i = 0; i < fieldList.Count; i++) {
				Field field = (Field)fieldList[i];
				int[] fieldCoords = field.Coords;
				// The first match in list order wins, and names containing "@" are skipped because
				// they are attribute fields.
				if(coordsEqual(fieldCoords, coords) && field.Name.IndexOf("@") < 0) {
				    return field;
				}
		    }
		    return null;
		}
		
		private static ArrayList findAttributeFields(ArrayList fieldList, Field eleField) {
		    int[] coords = eleField.Coords;
		    string namePrefix = eleField.Name + "@";
		    ArrayList attrFieldList = new ArrayList();
		    for(int i = 0; i < fieldList.Count; i++) {
				Field field = (Field)fieldList[i];
				int[] fieldCoords = field.Coords;
				// Attributes match on the same coordinates and the "name@" prefix, and keep
				// field-list order.
				if(coordsEqual(coords, fieldCoords) && field.Name.StartsWith(namePrefix)) {
				    attrFieldList.Add(field);
				}
		    }
		    return attrFieldList;
		}
		
		private static string strCoords(int[] coords) {
		    StringBuilder coordsStr = new StringBuilder();
		    for (int i = 0; i < coords.Length; i++) {
				// For {0, 2} this gives "0 2 ", with a trailing space.
				coordsStr.Append(coords[i] + " ");
		    }
		    return coordsStr.ToString();
		}
		
		private static bool coordsEqual(int[] coords1, int[] coords2) {
		    // An empty array never matches, not even another empty one.
		    if (coords1.Length == 0 || coords2.Length == 0)
				return false;
		    if (coords1.Length != coords2.Length)
				return false;
		    for (int k = 0; k < coords1.Length; k++) {
				if (coords1[k] != coords2[k])
				    return false;
		    }
		    return true;
		}

		//______________________________________________________________________

		public static void buildNonDirtyXMLDocByFieldList(Form form) {
			if(form.Manifest.FormFieldsCacheEnabled) {
				// The cached path is refused here before any work is done.
				throw new System.InvalidOperationException("ObtaLioService.RecoverNonDirtyFormXml() is not supported while FormFieldsCache is enabled.");
			}
			StringBuilder xmlBuffer = new StringBuilder();
			xmlBuffer.Append("<?xml version='1.0' encoding='UTF-8'?>");
			buildPI(form.PiFieldList, xmlBuffer);
			int[] coords = new int[1];
			if(! buildElementOrText(form.FieldList, coords, xmlBuffer)) {
				throw new ObtaLioException("Build XML failure by paramters.", "FBXDBLW02");
			}
			//////
			
			XmlDocument doc = DOMUtil.buildDoc(System.Text.Encoding.UTF8.GetBytes(xmlBuffer.ToString()));
	
			form.XmlDoc = doc;
			form.XmlNsResolver = new NamespaceResolver(doc);

            SchemaPSVI.clearXsiNil(form);

			string updateId = (string)form.ParamTable[JetConstant.XDOC_PARAM_UPDATE_ID];
			// A non-empty update id from the parameters replaces ValueChangeId; otherwise the
			// earlier value is kept.
			if(updateId != null && updateId.Length > 0) {
				form.ValueChangeId = updateId;
			}
			// Ids starting with "_s_" are skipped; otherwise the node's value is set back to the
			// old value from FormUtil.
			if(form.ValueChangeId != null && ! form.ValueChangeId.StartsWith("_s_")) {
				form.ValueChangeNode = DOMUtil.findNodeByJetId(form, form.ValueChangeId);
				if(form.ValueChangeNode != null) {
					string theDefaultValue = FormUtil.getChangedFieldOldValue(form);
					DOMUtil.setNodeValue(form.ValueChangeNode, theDefaultValue);
				}
			}
			string action = (string)form.ParamTable[JetConstant.XDOC_PARAM_XML_TO_EDIT_ACTION];
			if(action != null) {
				// For list newItem and deleteItem actions, the first context id names the
				// container, whose value is reset to the same old value.
				if(action.Equals("xTextList::newItem") || action.Equals("xTextList::deleteItem")) {
					string contextIdStr = (string)form.ParamTable[JetConstant.XDOC_PARAM_CONTEXT_ID_ARRAY];
					if(contextIdStr != null) {
						ArrayList contextIdList = ContextUtil.parseContextIdList(contextIdStr);
	        			if(contextIdList.Count > 0) {
	        				string strContainerId = (string)contextIdList[0];
	        				//Restore the container context detroyed by x:XmlToEdit newItem/deleteItem action
							XmlNode container = DOMUtil.findNodeByJetId(form, strContainerId);
							if(container != null) {
								string theDefaultValue = FormUtil.getChangedFieldOldValue(form);
								DOMUtil.setNodeValue(container, theDefaultValue);
							}
						}
					}
				}
			}
		}

    }
}
