/*
 * Carries the id, value, style, read-only and disabled strings of one HTML field, filled either by
 * the five-argument constructor or through the setters.
 */
using System;

namespace BravoRo.Service.Entity
{
    /// <summary>
    /// Summary description for HtmlField.
    /// </summary>
    public class HtmlField
    {
        /// <summary>
        /// Leaves all five fields null, for callers that fill the object through the properties.
        /// </summary>
        public HtmlField() { }

        /// <summary>
        /// Arguments are stored as given, in the order id, value, style, read-only, disabled, with
        /// no null or empty checks.
        /// </summary>
        public HtmlField(String id, String val, String style, String readonlyVal, String disabledVal)
        {
            this.id = id;
            this.val = val;
            this.style = style;
            this.readonlyValue = readonlyVal;
            this.disabledValue = disabledVal;
        }

        private String id;
        private String val;
        private String style;
        private String readonlyValue;
        private String disabledValue;

        public String Id
        {
            get { return id; }
            set { id = value; }
        }
        public String Value
        {
            get { return val; }
            set { val = value; }
        }
        public String Style
        {
            get { return style; }
            set { style = value; }
        }
        public String Readonly
        {
            get { return readonlyValue; }
            set { readonlyValue = value; }
        }
        public String Disabled
        {
            get { return disabledValue; }
            set { disabledValue = value; }
        }
    }
}
