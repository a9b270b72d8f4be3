/*
 * Holds one cached entry as a key, a name, a refresh setting kept as text and a DataObject, each
 * behind a plain get/set property that stores whatever it is given without checks. Two shared
 * strings, "template" and "form", sit alongside as possible kinds of entry.
 */
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
    public class FormConfigDataObjectCache
    {
        /// <summary>
        /// These are public static fields, not constants, so any code can reassign them for the
        /// whole process.
        /// </summary>
        public static string Template = "template";
        public static string Form = "form";

        private string key;
        private string name;
        private string refresh;
        private DataObject dataObject;

        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                this.key = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                this.name = value;
            }
        }

        public string Refresh
        {
            get
            {
                return refresh;
            }
            set
            {
                this.refresh = value;
            }
        }

        public DataObject DataObject
        {
            get
            {
                return dataObject;
            }
            set
            {
                this.dataObject = value;
            }
        }



    }
}
