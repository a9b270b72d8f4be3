/*
 * Plain holder pairing a node name with an onChange string. Both are get/set properties with no
 * checks and default to null.
 */
using System;

namespace BravoRo.Service.EscapeRule
{
    public class HtmlOnChange
    {
        private String nodeName;
        public String NodeName
        {
            get { return nodeName; }
            set { nodeName = value; }
        }

        private String onChange;
        public String OnChange
        {
            get { return onChange; }
            set { onChange = value; }
        }
    }
}
