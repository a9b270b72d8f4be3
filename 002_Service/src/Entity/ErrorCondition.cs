/*
 * Plain data object describing one error condition: an id, an expression with its context and
 * match, where and how the error is shown, and an attached QueryXslt. It holds values only;
 * nothing here evaluates the expression or checks the fields, and every property is null until
 * set.
 */
using System.Text.RegularExpressions;
using System;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using System.Data.OleDb;
using BravoRo.Service.Util;

namespace BravoRo.Service.Entity
{
    /// <summary>
    /// Summary description for ErrorCondition.
    /// </summary>
    public class ErrorCondition
    {
        private String id;
        private String expression;
        private String expressionContext;
        private String match;
        /// <summary>
        /// Kept as free text; no set of allowed values is enforced here.
        /// </summary>
        private String showErrorOn;

        private String shortMessage;
        private String type;
        /// <summary>
        /// Separate from shortMessage; the class does not derive one from the other.
        /// </summary>
        private String errorMessage;

        /// <summary>
        /// Only stored and returned here; no other member reads or changes it.
        /// </summary>
        private QueryXslt queryXslt;

        #region Properties
        public String Id
        {
            get { return id; }
            set { id = value; }
        }
        public String ErrorMessage
        {
            get { return this.errorMessage; }
            set { this.errorMessage = value; }
        }
        public String Expression
        {
            set { expression = value; }
            get { return expression; }
        }
        public String ExpressionContext
        {
            set { expressionContext = value; }
            get { return expressionContext; }
        }
        public String Match
        {
            set { match = value; }
            get { return match; }
        }
        public String ShortMessage
        {
            get { return shortMessage; }
            set { shortMessage = value; }
        }
        public String ShowErrorOn
        {
            get { return showErrorOn; }
            set { showErrorOn = value; }
        }
        public String Type
        {
            set { type = value; }
            get { return type; }
        }
        public QueryXslt QueryXslt
        {
            set { queryXslt = value; }
            get { return queryXslt; }
        }
        #endregion
    }
}
