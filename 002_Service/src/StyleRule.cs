namespace BravoRo.Service
{
    namespace Util
    {
        /// <summary>
        /// Defines a helper class for inspect style rule.
        /// </summary>
        public class StyleRule
        {
            #region properties
            private string selector;
            /// <summary>
            /// Gets or sets the css selector of the current style rule.
            /// </summary>
            /// <value>The css selector of the current style rule.</value>
            public string Selector
            {
                get { return selector; }
                set { selector = value; }
            }
            private string style;
            /// <summary>
            /// Gets or sets the style rule of the current style rule.            
            /// </summary>
            /// <value>The style rule of the current style rule.</value>
            public string Style
            {
                get { return style; }
                // The ';' check runs on the raw value, before line breaks are removed and the
                // value is trimmed.
                set
                {
                    style = value;
                    if (!style.EndsWith(";"))
                    {
                        style += ";";
                    }
                    style = style.Replace("\r\n", "").Replace("\n", "").Trim();
                }
            }
            private string rule;
            /// <summary>
            /// Gets or sets the style class rule.
            /// </summary>
            /// <value>The style class rule.</value>
            public string Rule
            {
                get { return rule; }
                set { rule = value; }
            }
            private string ruleElement;
            /// <summary>
            /// Gets or sets the element of the current style rule.
            /// </summary>
            /// <value>The style element of the current style rule.</value>
            public string RuleElement
            {
                get { return ruleElement; }
                set { ruleElement = value; }
            }
            private string element;
            /// <summary>
            /// Gets or sets the element in the "element class" format.
            /// </summary>
            /// <value>The element in the element class format.</value>
            public string Element
            {
                get { return element; }
                set { element = value; }
            }
            #endregion
            /// <summary>
            /// Intializes a new instance of the <see cref="StyleRule"/> class.
            /// </summary>
            /// <param name="_selector">The _selector.</param>
            /// <param name="_style">The _style.</param>
            public StyleRule(string _selector, string _style)
            {
                selector = _selector;
                style = _style;
                if (!style.EndsWith(";"))
                {
                    style += ";";
                }
                // Only the first space splits the selector, and Element gets the whole remainder
                // lowercased. Because index must be > 0, a leading space does not split.
                int index = selector.IndexOf(" ");
                if (index > 0)
                {
                    string ruleName = selector.Substring(0, index);
                    element = selector.Substring(index + 1).ToLower();
                    int indexOfClass = ruleName.IndexOf(".");
                    if (indexOfClass == 0)
                    {
                        rule = ruleName;
                    }
                    else if (indexOfClass > 0)
                    {
                        ruleElement = ruleName.Substring(0, indexOfClass).ToLower();
                        rule = ruleName.Substring(indexOfClass);
                    }
                    else
                    {
                        // A first part without a class, as in "div span", is stored as Rule, not
                        // as RuleElement.
                        rule = ruleName;
                    }
                }
                else
                {
                    int indexOfClass = selector.IndexOf(".");
                    if (indexOfClass == 0)
                    {
                        rule = selector;
                    }
                    else if (indexOfClass > 0)
                    {
                        ruleElement = selector.Substring(0, indexOfClass).ToLower();
                        rule = selector.Substring(indexOfClass);
                    }
                    else
                    {
                        // A bare tag such as "P" sets RuleElement "p" and leaves Rule null. Tag
                        // names are lowercased, but class names keep their case.
                        ruleElement = selector.ToLower();
                    }
                }
            }
        }
    }
}
