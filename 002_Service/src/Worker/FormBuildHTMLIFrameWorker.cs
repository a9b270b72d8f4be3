/*
 * Adds an iframe named by JetConstant.FrameId to the HTML document element, visible at 800 by 400
 * with a border when ConfigUtil.ShowIFrame is set and otherwise collapsed to zero size, with an
 * optional configured src.
 */
using System;
using System.Web;
using System.Xml;

using BravoRo.Service.Util;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Worker
{
    internal class FormBuildHTMLIFrameWorker
	{
        public static void buildHTMLIFrame(Form form)
		{
			XmlDocument doc = form.HtmlDoc;
			XmlElement bodyElement = doc.DocumentElement;
			XmlElement iframeElement = doc.CreateElement( "iframe" );
			iframeElement.SetAttribute( "id", JetConstant.FrameId );
			iframeElement.SetAttribute("name", JetConstant.FrameId);
			iframeElement.SetAttribute( "marginWidth", "0" );
			iframeElement.SetAttribute( "marginHeight", "0" );
			iframeElement.SetAttribute( "SCROLLING", "none" );

			if ( ConfigUtil.ShowIFrame() ){
				iframeElement.SetAttribute( "frameBorder", "1" );
				iframeElement.SetAttribute( "width", "800" );
				iframeElement.SetAttribute( "height", "400" );
			}
			else{
				iframeElement.SetAttribute( "frameBorder", "0" );
				iframeElement.SetAttribute( "width", "0" );
				iframeElement.SetAttribute( "height", "0" );
			}
			iframeElement.SetAttribute( "style", "display:block;" );
			String iframeSrc = ConfigUtil.DefaultIFrameSrc();
            if (iframeSrc != null)
            {
				iframeElement.SetAttribute("src", iframeSrc);
			}
			// With AJAX enabled the iframe is built but never attached, so the page has no frame.
			if ( !ConfigUtil.UseAJAX() ){
				bodyElement.AppendChild( iframeElement );
			}
		}
    }
}
