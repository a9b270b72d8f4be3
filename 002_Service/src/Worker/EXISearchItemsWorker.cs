/*
 * Answers an item search from an EXI picker by building a JavaScript response. searchItems reads
 * the EXI id and search text from request parameters, looks up the EXIInfo recorded in the
 * manifest, and calls ReadList. ReadList loads a configured assembly, finds a class marked by a
 * DescriptionAttribute and invokes that class's static ReadList method. The returned text is
 * assigned to ObtaLio_EXIItems and shown in the current dialog; failures become either a
 * JavaScript alert or the literal null.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;
using System.Reflection;
using System.Text;
using System.ComponentModel;

namespace BravoRo.Service.Worker
{
    internal class EXISearchItemsWorker
    {

        public static string searchItems(Form form)
        {
            // The same ajax bracket opens and closes the whole response.
            string ajaxBracket = FormUtil.getAjaxBracket(form);
            StringBuilder buff = new StringBuilder();
            buff.Append(ajaxBracket);
            string objectName = "";
            // Under AJAX the script is returned bare; otherwise it is wrapped in a script tag, and
            // every call is prefixed with parent. so it reaches the parent window's functions.
            if (ConfigUtil.UseAJAX())
            {
                objectName = "";
            }
            else
            {
                buff.Append("<script>");
                objectName = "parent.";
            }
            // These progress-reset calls are emitted before the search, so they run whether or not
            // the search succeeds.
            buff.Append(objectName + "ObtaLio_StopProgress();");
            buff.Append(objectName + "ObtaLio_Postbacking = 0;");
            buff.Append(objectName + "ObtaLio_OnPostbackEnd();");

            try
            {
                string formId = form.HttpContext.Request.Params["xdoc_param_form_id"];
                string exiId = form.HttpContext.Request.Params["xdoc_param_exi_id"];
                string searchText = form.HttpContext.Request.Params["xdoc_param_exi_search_text"];
                // The id is the key that XSNViewFormatEXIPickerWorker.formatEXIPicker stored in
                // EXIInfoTable and wrote on the picker row. An unknown id gives a null exiInfo,
                // which makes ReadList fail inside its own catch and return "null".
                EXIInfo exiInfo = (EXIInfo)form.Manifest.EXIInfoTable[exiId];
                string itemList = "null";
                // ReadList catches its own exceptions and returns "null", so this catch mostly
                // sees lookup errors such as a missing EXIInfoTable.
                itemList = ReadList(exiInfo, searchText);
                buff.Append("var ObtaLio_EXIItems = ");
                buff.Append(itemList);
                buff.Append(";");
                buff.Append(objectName + "ObtaLio_CurrentDialog.EnableFindButton();");
                buff.Append(objectName + "ObtaLio_ShowEXIItems( ObtaLio_EXIItems );");
            }
            catch (Exception e)
            {
                // On failure the find button is still re-enabled and the exception message is
                // shown as an alert.
                buff.Append(objectName + "ObtaLio_CurrentDialog.EnableFindButton();");
                buff.Append(objectName + "alert(\"" + e.Message + "\");");
            }
            if (!ConfigUtil.UseAJAX())
            {
                buff.Append("</script>");
            }
            buff.Append(ajaxBracket);
            return buff.ToString();
        }

        public static string ReadList(EXIInfo exiInfo, string searchText)
        {
            try
            {
                string assemblyName = ConfigUtil.ItemPickerDataProviderAssembly();
                Assembly assembly = Assembly.Load(assemblyName);

                Type t = null;
                // Every type in the assembly is scanned; if several carry the marker, the last one
                // found wins. If none does, t stays null and the GetMethod call throws into the
                // catch.
                foreach (Type type in assembly.GetTypes())
                {
                    bool isClass = false;

                    foreach (Attribute attr in type.GetCustomAttributes(true))
                    {
                        if (attr is DescriptionAttribute)
                        {
                            DescriptionAttribute desAttr = (DescriptionAttribute)attr;
                            string text = desAttr.Description.Trim();
                            // The description must equal this text exactly after trimming,
                            // including case.
                            if (text.Equals("ObtaLio ItemPicker, DataProviderClass"))
                            {
                                isClass = true;
                                break;                   
                            }
                        }
                    }

                    if (isClass)
                    {
                        t = type;
                    }
                }

                Type stringType = "type".GetType();
                // The provider's ReadList must be public and static and accept these seven
                // arguments in this order, with MaxResults as an int and the search text last.
                MethodInfo readListMethod = t.GetMethod("ReadList", BindingFlags.Static | BindingFlags.Public);
                object[] parameters = new object[]{
                    exiInfo.EntityNamespace,
                    exiInfo.EntityName, 
                    exiInfo.SystemInstanceName,
                    exiInfo.EntityFinderName,
                    exiInfo.EntityBDCServerURL,
                    exiInfo.MaxResults,
                    searchText
                };
                object itemList = readListMethod.Invoke(null, parameters);
                // A return value that is not a string becomes null here.
                string retText = itemList as string;
                return retText;
            }
            catch (Exception e)
            {
                FileLog.log(e);
                return "null";
            }
        }

        /// <summary>
        /// Builds sample data shaped like the provider's output: five Headers, the first two with
        /// IsIdentifierSet true, and fifty Rows, each with five Fields and an EIR value. Row 0, for
        /// example, holds 'Field-0-0' to 'Field-4-0' and EIR 'eir0'. The JSON-like text uses single
        /// quotes.
        /// </summary>
        private static string buildTestData()
        {
            int headerCount = 5;
            int rowCount = 50;
            StringBuilder buff = new StringBuilder();
            buff.Append("{");
            buff.Append("'Headers':[");
            for (int i = 0; i < headerCount; i++)
            {
                buff.Append("{'Name':'Header" + i + "',");
                if (i <= 1)
                {
                    buff.Append("'IsIdentifierSet':true}");
                }
                else
                {
                    buff.Append("'IsIdentifierSet':false}");
                }
                if (i < headerCount - 1)
                {
                    buff.Append(",");
                }
            }
            buff.Append("],");
            buff.Append("'Rows':[");
            for (int i = 0; i < rowCount; i++)
            {
                buff.Append("{'Fields':[");
                for (int j = 0; j < headerCount; j++)
                {
                    buff.Append("'Field-" + j + "-" + i + "'");
                    if (j < headerCount - 1)
                    {
                        buff.Append(",");
                    }
                }
                buff.Append("], 'EIR':'eir" + i + "' }");
                if (i < rowCount - 1)
                {
                    buff.Append(",");
                }
            }
            buff.Append("]");
            buff.Append("}");
            return buff.ToString();
        }

    }
}
