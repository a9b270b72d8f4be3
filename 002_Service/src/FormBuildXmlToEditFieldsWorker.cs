/*
 * Builds name/value fields for the current view that describe where certain xmlToEdit entries sit
 * in the form's XML. This covers optional, collection, replace and file-attachment entries. For
 * each one it adds "<name>_container" and "<name>_item" fields, whose values are the
 * separator-joined jet ids of the nodes matching those paths. A final field lists the names of all
 * the entries covered, and the whole list replaces form.XmlToEditFieldList.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service
{
    namespace Worker
    {
        /// <summary>
        /// Responsible for building xml fields of form.
        /// </summary>
        internal class FormBuildXmlToEditFieldsWorker
        {
            public static void buildXmlToEditFields(Form form)
            {
                ArrayList fieldList = new ArrayList();
                StringBuilder xmlToEditNames = new StringBuilder();
                ArrayList xmlToEditList = form.Manifest.XmlToEditList;    
                foreach (XmlToEdit xmlToEdit in xmlToEditList)
                {                    
                    // Only entries whose ViewName equals the current view's name are used; other
                    // views contribute nothing.
                    if (xmlToEdit.ViewName.Equals(form.View.Name))
                    {
                        string comp = xmlToEdit.Component;                        
                        if (comp.Equals(JetConstant.CMP_xOptional) || comp.Equals(JetConstant.CMP_xCollection) ||
                            comp.Equals(JetConstant.CMP_xReplace) || comp.Equals(JetConstant.CMP_xFileAttachment))
                        {
                            buildFieldsByXmlToEdit(fieldList, xmlToEdit, form);
                            xmlToEditNames.Append(xmlToEdit.Name + JetConstant.ID_SEPARATOR);
                        }
                    }                    
                }
                string namesArray = xmlToEditNames.ToString();
                // Every name was appended with a trailing separator, and this drops one final
                // character. For example, names A and B give "A<sep>B<sep>", which becomes
                // "A<sep>B" when the separator is one character.
                if (namesArray.EndsWith(JetConstant.ID_SEPARATOR))
                {
                    namesArray = namesArray.Substring(0, namesArray.Length - 1);
                }
                // The names field is added even when no entry matched, in which case its value is
                // an empty string.
                Field namesArrayField = new Field(JetConstant.XDOC_DATA_XMLTOEDIT_NAME_ARRAY, namesArray);
                fieldList.Add(namesArrayField);
                form.XmlToEditFieldList = fieldList;
            }
            private static void buildFieldsByXmlToEdit(ArrayList xmlToEditFieldList, XmlToEdit xmlToEdit, Form form)
            {
                string container = xmlToEdit.Container;
                string strContainer = "";
                // An empty container path still produces the field, with an empty value, so each
                // entry always adds both a container field and an item field.
                if (container.Length > 0)
                {
                    strContainer = buildIdArray(container, form);
                }
                Field namesContaienrField = new Field(xmlToEdit.Name + "_container", strContainer);
                xmlToEditFieldList.Add(namesContaienrField);
                string item = xmlToEdit.Item;
                string strItem = "";
                if (item.Length > 0)
                {
                    strItem = buildIdArray(item, form);
                }
                Field namesItemField = new Field(xmlToEdit.Name + "_item", strItem);
                xmlToEditFieldList.Add(namesItemField);
            }
            /// <summary>
            /// Evaluates the path from the document element and joins each node's jet id, putting
            /// the separator only between ids. Three matches give
            /// "id1&lt;sep&gt;id2&lt;sep&gt;id3"; no matches give an empty string.
            /// </summary>
            private static string buildIdArray(string filter, Form form)
            {
                XmlElement root = form.XmlDoc.DocumentElement;
                StringBuilder idArray = new StringBuilder();
                XmlNodeList selectedNodes = DOMUtil.selectNodes(root, filter, 0,
                    form.XmlNsResolver);
                for (int i = 0; i < selectedNodes.Count; i++)
                {
                    XmlNode node = selectedNodes[i];
                    string jetId = DOMUtil.getNodeJetId(node);
                    idArray.Append(jetId);
                    if (i < selectedNodes.Count - 1)
                    {
                        idArray.Append(JetConstant.ID_SEPARATOR);
                    }
                }
                return idArray.ToString();
            }
        }
    }
}
