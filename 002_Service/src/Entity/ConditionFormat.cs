/*
 * Plain holder of an HTML element id, a style string and a read-only value, each exposed as a
 * get/set property with no checks, defaults or derived values.
 */
using System;

namespace BravoRo.Service.Entity
{
    public class ConditionFormat
    {
        private String htmlId;
        private String style;
        private String readonly_Renamed;

        public String Readonly
        {
            get { return readonly_Renamed; }
            set { readonly_Renamed = value; }
        }
        public String HtmlId
        {
            get { return htmlId; }
            set { htmlId = value; }
        }
        public String Style
        {
            get { return style; }
            set { style = value; }
        }
    }
}
