/*
 * Turns an HTML-shaped view into a fragment that can be embedded in a page. The html, head and
 * body elements are each renamed to div and given ids, and the former head is hidden. Body is then
 * moved under a new view div, which carries the view width when one is set.
 */
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker    
{
    /// <summary>
    /// XSNViewFormatHTMLWorker
    /// </summary>
    class XSNViewFormatHTMLWorker
    {
        #region public methods

        /// <summary>
        /// formatHTML
        /// </summary>
        /// <param name="view"></param>
        public static void formatHTML(View view)
        {
            XmlElement viewNode = view.Doc.DocumentElement;

            XmlElement htmlNode = (XmlElement)DOMUtil.selectOneNode(viewNode, "//html", view.NsResolver);
            XmlElement headNode = (XmlElement)DOMUtil.selectOneNode(viewNode, "//html/head", view.NsResolver);
            XmlElement bodyNode = (XmlElement)DOMUtil.selectOneNode(viewNode, "//html/body", view.NsResolver);

            // change html to div
            // div xdoc

            htmlNode = DOMUtil.renameElementName(htmlNode, "div");
            htmlNode.SetAttribute("id", JetConstant.DocId);
            htmlNode.SetAttribute("class", "xdoc");

            // change head element to div style
            headNode = DOMUtil.renameElementName(headNode, "div");
            headNode.SetAttribute("id", JetConstant.StyleId);
            headNode.SetAttribute("style","display:none;");

            // change body element to div view
            bodyNode = DOMUtil.renameElementName(bodyNode, "div");
            // Braces make this an attribute value template, so each rendered body takes its id
            // from the current node's JetId attribute.
            bodyNode.SetAttribute("id", "{./@" + JetConstant.JetId + "}" );

            XmlElement viewDiv = view.Doc.CreateElement("div");
            viewDiv.SetAttribute("id", JetConstant.ViewId);
            if (view.ViewWidth != null)
            {
                viewDiv.SetAttribute("style", "width:" + view.ViewWidth + ";");
            }

            // Body is detached from the former html element and wrapped in the view div, which is
            // appended last so it follows the hidden style div.
            htmlNode.RemoveChild(bodyNode);
            viewDiv.AppendChild(bodyNode);
            htmlNode.AppendChild(viewDiv);
        }
        #endregion
    }
}
