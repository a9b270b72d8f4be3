// Stands in for the item picker's data provider, which asks SharePoint's Business Data Catalog (the server at serverUrl)
// for an external list's items. EXISearchItemsWorker.ReadList loads the assembly the setting
// BravoRo.ItemPicker.DataProviderAssembly names (here ItemPickerDataProvider), takes its class marked
// [Description("ObtaLio ItemPicker, DataProviderClass")] and calls ReadList. It answers from the local store Entities.xml,
// built into this assembly as a resource: one <entity name> for each external list, its <column>s (the identifier marked
// identifier="true") and its <row>s (each column's value in the attribute of the column's name). The entity is found by its
// name alone (namespace, system instance, finder and server URL are not needed here); its display field is its first column
// that is not the identifier (the one obtalio.js shows as the item's name); the rows whose display field starts with the
// search text (case ignored) are kept, at most maxResults.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace ItemPickerDataProvider
{
    [Description("ObtaLio ItemPicker, DataProviderClass")]
    public class DataProvider
    {
        // the answer is a script object, as ObtaLio_ShowEXIItems (obtalio.js) reads it:
        // {'Headers':[{'Name':'id','IsIdentifierSet':true},…],'Rows':[{'Fields':['2','Bob',…],'EIR':'2'},…]}
        public static string ReadList(string entityNamespace, string entityName, string systemInstanceName, string entityFinderName, string serverUrl, int maxResults, string searchText)
        {
            XmlDocument store = new XmlDocument();
            using (var stream = typeof(DataProvider).Assembly.GetManifestResourceStream("Entities.xml")) store.Load(stream);
            XmlElement entity = null;
            foreach (XmlElement e in store.DocumentElement.SelectNodes("entity"))
                if (e.GetAttribute("name") == entityName) entity = e;
            if (entity == null) throw new ArgumentException("Entity does not exist: " + entityName);

            var columns = new List<string>();
            var headers = new List<string>();
            string id = null, display = null;
            foreach (XmlElement column in entity.SelectNodes("column"))
            {
                string name = column.GetAttribute("name");
                bool identifier = column.GetAttribute("identifier") == "true";
                if (identifier && id == null) id = name;
                if (!identifier && display == null) display = name;
                columns.Add(name);
                headers.Add("{'Name':" + Quote(name) + ",'IsIdentifierSet':" + (identifier ? "true" : "false") + "}");
            }
            var rows = new List<string>();
            foreach (XmlElement row in entity.SelectNodes("row"))
            {
                if (rows.Count >= maxResults) break;
                if (!row.GetAttribute(display ?? id).StartsWith(searchText ?? "", StringComparison.OrdinalIgnoreCase)) continue;
                rows.Add("{'Fields':[" + string.Join(",", columns.ConvertAll(c => Quote(row.GetAttribute(c)))) + "],'EIR':" + Quote(row.GetAttribute(id)) + "}");
            }
            return "{'Headers':[" + string.Join(",", headers) + "],'Rows':[" + string.Join(",", rows) + "]}";
        }

        // a script string in single quotes; "<" too, so that no value ends the <script> the answer is sent in
        static string Quote(string text)
        {
            return "'" + text.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n").Replace("<", "\\x3c") + "'";
        }
    }
}
