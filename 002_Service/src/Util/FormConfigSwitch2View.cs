/*
 * Reads a view name from XML in parse, resolves its id through the manifest in run, and renders a
 * client script call with that id in getClientCode, so the three calls must come in that order.
 */
using System;
using System.Xml;

using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for FormConfigSwitch2View.
	/// </summary>
	public class FormConfigSwitch2View : FormConfigElement
	{
		private String viewName;
		private String viewId;

		public void parse(XmlElement element)
		{
			viewName = element.InnerText.Trim();
		}

		public void run(Manifest manifest)
		{
			viewId = manifest.getViewId(viewName);
		}

		public string getClientCode()
		{
			return "ObtaLio_DoSwitchView( '"+viewId+"' );";
		}
	}
}
