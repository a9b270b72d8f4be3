/*
 * Builds a hidden block of HTML in the form's HtmlDoc that carries the form's request state as
 * hidden inputs. A div with the form id and display:none is appended to the document element.
 * Hidden inputs are then added for the action, the XSN URI, the form id, the read-only flag, the
 * view id and a set of blank slots, followed by one input per PI field and per data field. When
 * either field list is null, the method returns after the fixed inputs and skips the master-detail
 * input, the page-cached data objects, the Ajax bracket and both context-menu flags.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using BravoRo.Service.Util;
using BravoRo.Service.Entity;
using MSouce = Microsoft.Office.Interop;
using System.Collections;
using XDoc = Microsoft.Office.Interop.InfoPath.SemiTrust;
using System.Text;

namespace BravoRo.Service.Worker
{
    class FormBuildHTMLFormWorker
    {
        public static void buildHTMLForm(Form form)
        {
           XmlDocument doc = form.HtmlDoc;
           XmlElement htmlElement = doc.DocumentElement;

           // The div is hidden with an inline style, so none of the inputs placed inside it are
           // displayed.
           XmlElement rootDiv = doc.CreateElement("div");
           rootDiv.SetAttribute("id", JetConstant.FormId);
           rootDiv.SetAttribute("style", "display:none;");

           htmlElement.AppendChild(rootDiv);
           
           XmlElement actionInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_ACTION,
               form.Action);
           rootDiv.AppendChild(actionInput);

            XmlElement uriInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_XSN_URI,
                form.XsnURI);
            rootDiv.AppendChild(uriInput);
            

            // These inputs are written with empty values, so their names are present in the output
            // even when nothing has set them.
            XmlElement commandInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_COMMAND, "");
            rootDiv.AppendChild(commandInput);

            XmlElement rebuildCommandInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_REBUILD_COMMAND, "");
            rootDiv.AppendChild(rebuildCommandInput);



            XmlElement xCollectionNameInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_XML_TO_EDIT_NAME, "");
            rootDiv.AppendChild(xCollectionNameInput);

            XmlElement xCollectionActionInput = FormUtil.createHiddenInput(doc, JetConstant.
                XDOC_PARAM_XML_TO_EDIT_ACTION, "");
            rootDiv.AppendChild(xCollectionActionInput);

            XmlElement containerIdArrayInput = FormUtil.createHiddenInput(doc, JetConstant.
                XDOC_PARAM_CONTEXT_ID_ARRAY, "");
            rootDiv.AppendChild(containerIdArrayInput);

            XmlElement updateIdXMLInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_UPDATE_ID, "");
            rootDiv.AppendChild(updateIdXMLInput);

            XmlElement updateFormatInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_UPDATE_FORMAT, "");
            rootDiv.AppendChild(updateFormatInput);

            XmlElement xmlFormatedInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_XML_VALUE_FORMATTED, "");
            rootDiv.AppendChild(xmlFormatedInput);

            XmlElement auxdomInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_AUXDOM, "");
            rootDiv.AppendChild(auxdomInput);

            XmlElement menuButtonInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_BUTTON, "");
            rootDiv.AppendChild(menuButtonInput);

            XmlElement buttonSouceInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_BUTTON_SOURCE, "");
            rootDiv.AppendChild(buttonSouceInput);



            XmlElement formIDInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_FORM_ID, form.Id);
            rootDiv.AppendChild(formIDInput);

            // Concatenating with "" turns the isReadonly result into its string form for the input
            // value.
            XmlElement readonlyInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_READONLY, 
                FormUtil.isReadonly(form) +"");
            rootDiv.AppendChild(readonlyInput);

            XmlElement oldValueInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_OLD_VALUE, "");
            rootDiv.AppendChild(oldValueInput);


            // When the form has no view id, the manifest's default view is used, so the view-id
            // input is never built from null.
            string viewId = form.ViewId;
            if(viewId == null)
            {
                viewId = form.Manifest.DefaultView.Id;
            }
            XmlElement viewIdElement = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_VIEW_ID, 
                viewId);
            rootDiv.AppendChild(viewIdElement);

            // A build-by-template command always sets the initiator flag to YES. Otherwise the
            // flag is carried forward as YES whenever the request already had that parameter,
            // whatever its value was.
            if (form.Command.Equals(JetConstant.CMD_BUILD_BY_TEMPLATE))
            {
                XmlElement initiatorFormInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_INITIATOR_FORM, 
                    JetConstant.YES);
                rootDiv.AppendChild(initiatorFormInput);

            }
            else
            {
                string initiatorForm = (string)form.ParamTable[JetConstant.XDOC_PARAM_INITIATOR_FORM];
                if(initiatorForm != null)
                {
                    XmlElement initiatorFormInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_INITIATOR_FORM,
                       JetConstant.YES);
                    rootDiv.AppendChild(initiatorFormInput);
                }
            }

            //initial form fields
            ArrayList piFieldList = form.PiFieldList;
            ArrayList fieldList = form.FieldList;

            ArrayList inputList = new ArrayList();

            // Returning here leaves out everything below, not just the field inputs.
            if(piFieldList == null || fieldList == null)
            {
                return;
            }

            // PI field inputs are named PIPREFIX plus the field name, while the data field inputs
            // below use DocId plus the name.
            for(int i = 0; i < piFieldList.Count; i++)
            {
                Field piField = (Field) piFieldList[i];
                XmlElement piFieldInput = FormUtil.createHiddenInput(doc, JetConstant.PIPREFIX
                    + piField.Name, piField.Value);
                rootDiv.AppendChild(piFieldInput);

                inputList.Add(piFieldInput);
            }

            for(int i = 0; i < fieldList.Count; i++)
            {
                Field field = (Field)fieldList[i];
                // A rich-text value goes into a hidden textarea instead of a hidden input, and
                // both kinds are added to inputList in field order.
                if (field.IsRichText)
                {
                    XmlElement fieldInput = FormUtil.createHiddenTextArea(doc, JetConstant.DocId
                        + field.Name, field.Value);
                    rootDiv.AppendChild(fieldInput);

                    inputList.Add(fieldInput);
                }
                else
                {
                    XmlElement fieldInput = FormUtil.createHiddenInput(doc, JetConstant.DocId
                        + field.Name, field.Value);
                    rootDiv.AppendChild(fieldInput);

                    inputList.Add(fieldInput);
                }
            }

            // inputList holds the PI inputs first and then the data field inputs. It is kept on
            // the form only when the manifest enables the form-fields cache.
            if(form.Manifest.FormFieldsCacheEnabled)
            {
                form.FormFieldHTMLElementList = inputList;
            }


            //master detail
            string masterDetail = (string)form.ParamTable[JetConstant.XDOC_PARAM_MASTER_DETIAL];
            // When the request has no master-detail value, a default is built from the current
            // view by pairing each master repeat name with "1". For names A and B the result is A,
            // INNER_SEPARATOR, 1, ID_SEPARATOR, B, INNER_SEPARATOR, 1, and an empty name list
            // gives an empty string.
            if (masterDetail == null || masterDetail.Length <= 0)
            {
                View currentView = form.Manifest.getView(form.ViewId);

                ArrayList masterDetailList = currentView.MasterNameList;
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < masterDetailList.Count; i++)
                {
                    string masterRepeatName = (string)masterDetailList[i];
                    builder.Append(masterRepeatName + JetConstant.INNER_SEPARATOR + "1");
                    // The ID separator goes only between pairs, so nothing trails the last one.
                    if (i < masterDetailList.Count - 1)
                    {
                        builder.Append(JetConstant.ID_SEPARATOR);
                    }
                }
                masterDetail = builder.ToString();
            }
            XmlElement masterDetailInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_MASTER_DETIAL,
                masterDetail);
            rootDiv.AppendChild(masterDetailInput);

            //Page Data Obejct cache
            if (!ConfigUtil.EnabledSessionCache())
            {
                // Without the session cache, data objects marked for page caching are written into
                // the page. The counter advances only for cached objects, so the input names get
                // consecutive suffixes starting at 1, in the order the DataTable keys are
                // enumerated.
                int pdoxml = 1;

                foreach (string dataObject in form.DataTable.Keys)
                {
                    if (form.Manifest.FormConfiguration.IsDataObjectPageCache(dataObject))
                    {
                        XmlDocument objXml = (XmlDocument)form.DataTable[dataObject];

                        // The value is the data object name, a newline, then the object's full
                        // XML, so the name can be read up to the first newline.
                        string cacheValue = dataObject + "\n" + objXml.OuterXml;

                        XmlElement doXmlInput = FormUtil.createHiddenInput(doc, JetConstant.XDOC_PARAM_DATAOBJECT_XML + pdoxml, cacheValue);
                        rootDiv.AppendChild(doXmlInput);

                        pdoxml++;
                    }
                }

            }

            //Ajax bracket
            string ajaxBracket = FormUtil.parseAjaxBracket(form);
            // Whenever the method gets this far, the Ajax bracket input is written.
            XmlElement ajaxBracketInput = FormUtil.createHiddenInput(doc,
                JetConstant.XDOC_PARAM_AJAX_BRACKET, ajaxBracket);
            rootDiv.AppendChild(ajaxBracketInput);


            //replace_context_menu
            if(!form.JetContext.ReplaceBrowserContextMenu ||
                form.ParamTable[JetConstant.XDOC_PARAM_REPLACE_CONTEXT_MENU] != null)
            {
                // The false flag is written when the context turns off context-menu replacement,
                // or when the request carries this parameter at all; the parameter's value is not
                // checked.
                XmlElement context_menu_disable = FormUtil.createHiddenInput(doc,
                    JetConstant.XDOC_PARAM_REPLACE_CONTEXT_MENU, JetConstant.HTML_false);
                rootDiv.AppendChild(context_menu_disable);
            }

            //arrow_context_menu
            if (!form.JetContext.DisplayMenuArrow ||
                form.ParamTable[JetConstant.XDOC_PARAM_DISPLAY_MENU_ARROW] != null)
            {
                // The menu arrow follows the same rule: if the context setting is off, or the
                // parameter is present with any value, false is written.
                XmlElement context_menu_disable = FormUtil.createHiddenInput(doc,
                    JetConstant.XDOC_PARAM_DISPLAY_MENU_ARROW, JetConstant.HTML_false);
                rootDiv.AppendChild(context_menu_disable);
            }


        }
    
    }
}
