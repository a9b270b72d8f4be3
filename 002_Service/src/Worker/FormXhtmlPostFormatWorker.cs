/*
 * For the three build commands, removes the comment markers around script sections of the XHTML
 * output when the manifest has any client-script buttons, HTML scripts, on-change or on-click
 * entries, so that those sections are no longer commented out. Other commands leave the buffer
 * unchanged.
 */
using System;
using System.Text;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.Worker
{
	/// <summary>
	/// To post format final output.
	/// </summary>
	class FormXhtmlPostFormatWorker
	{
		public static void postFormatXhtml(Form form, StringBuilder xhtmlBuffer)
		{
			if (form.Command.Equals(JetConstant.CMD_BUILD_BY_TEMPLATE) || 
				form.Command.Equals(JetConstant.CMD_BUILD_BY_XML) || 
				form.Command.Equals(JetConstant.CMD_BUILD_BY_PARAMETERS))
			{
				if (
					(form.Manifest.FormConfiguration.ClientScriptButtonList != null && 
					form.Manifest.FormConfiguration.ClientScriptButtonList.Count > 0) ||
					(form.Manifest.HtmlScriptList != null && 
					form.Manifest.HtmlScriptList.Count > 0) ||
					(form.Manifest.HtmlOnChangeList != null && 
					form.Manifest.HtmlOnChangeList.Count > 0) ||
					(form.Manifest.HtmlOnClickList != null && 
					form.Manifest.HtmlOnClickList.Count > 0)
					)
				{
					// Every occurrence is replaced; for example, "<!--#Script#x#Script#-->"
					// becomes "x".
					xhtmlBuffer.Replace("<!--#Script#", "");
					xhtmlBuffer.Replace("#Script#-->", "");
				}
			}
		}		
	}
}
