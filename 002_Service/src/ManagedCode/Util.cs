/*
 * Gives semi-trust form code a regular-expression match and a Date helper object, created once per
 * instance and returned on every read of Date.
 */
using System;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using System.Text.RegularExpressions;
using BravoRo.Service.Entity;

namespace BravoRo.Service.ManagedCode
{
    public class Util : UtilObject, Microsoft.Office.Interop.InfoPath.SemiTrust.Util
    {
        private Form form;
        private Date date;

        public Util(Form frm)
            : base()
        {
            this.form = (Form)frm;
            this.date = new Date();
        }

        public bool Match(string bstrValue, string bstrPattern)
        {
            // Regex.IsMatch succeeds on a match anywhere in the value unless the pattern is
            // anchored, e.g. Match("ab12", "\\d+") is true while Match("ab12", "^\\d+$") is false.
            return Regex.IsMatch(bstrValue, bstrPattern);
        }

        public DateObject Date
        {
            get
            {
                return this.date;
            }
        }

        public MathObject Math
        {
            get
            {
                return null;
            }
        }
    }
}
