/*
 * Sets border="0" on every table in the view whose class contains "xdLayout", so layout tables
 * render without borders; all other tables are left as they are.
 */
using System;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker    
{
    /// <summary>
    /// XSNViewFormatXdLayoutWorker
    /// </summary>
    class XSNViewFormatXdLayoutWorker
    {
        #region public methods

        /// <summary>
        /// formatXdLayout
        /// </summary>
        /// <param name="view"></param>
        public static void formatXdLayout(View view)
        {
            XmlElement viewNode = view.Doc.DocumentElement;

            string xctname = NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_xctname);

            //set border of layout tables to 0
            string strExpr = "//table";
            XmlNodeList nodeList = DOMUtil.selectNodes(viewNode, strExpr, 0, view.NsResolver);
            foreach (XmlElement tableNode in nodeList)
            {
                string attrClass = tableNode.GetAttribute("class");
                // IndexOf is a case-sensitive substring test, so a class such as "xdLayout wide"
                // matches; a missing class reads as an empty string and is skipped.
                if (attrClass != null && attrClass.IndexOf("xdLayout") >= 0)
                {
                    tableNode.SetAttribute("border", "0");
                }
            }
        }
        #endregion    	
    }
}
