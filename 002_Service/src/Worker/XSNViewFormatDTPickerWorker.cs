using System;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
    /// <summary>
    /// Date picker: div xd:xctname="DTPicker" holding the text (DTPicker_DTText) and the calendar button (DTPicker_DTButton).
    /// The text becomes an input in XSNViewFormatSpanWorker; FormBuildBrowserInitIdsWorker passes the ids of the
    /// xdDTText inputs to the browser, which attaches the calendar.
    /// </summary>
    internal class XSNViewFormatDTPickerWorker
    {
        /// <summary>
        /// Each element whose xd:xctname is DTPicker_DTButton gets type=button. Its image is
        /// pointed at the service's calendar.gif when its src is empty or an InfoPath resource.
        /// </summary>
        public static void formatDTPicker(View view)
        {
            XmlElement documentElement = view.Doc.DocumentElement;
            string xctname = NamespaceUtil.toFullName(view.XdPrefix, JetConstant.XD_xctname);
            string matchPath = "//*[@" + xctname + "='DTPicker_DTButton']";
            XmlNodeList buttonList = DOMUtil.selectNodes(documentElement, matchPath, 0, view.NsResolver);
            foreach (XmlElement button in buttonList)
            {
                // a <button> submits the page's form by default
                button.SetAttribute("type", "button");

                // InfoPath's own image: <img src="res://infopath.exe/calendar.gif"/>
                XmlElement imgElement = (XmlElement)button.SelectSingleNode("img");
                if (imgElement != null)
                {
                    string src = imgElement.GetAttribute("src");
                    // Any other src is left as it stands.
                    if (src.Length <= 0 || src.IndexOf("res://infopath.exe") >= 0)
                    {
                        imgElement.SetAttribute("src", view.Manifest.ImageUri.Start + "calendar.gif");
                    }
                }
            }
        }
    }
}
