/*
 * Registers the form's nine XSLT extension objects on an argument list, each under its own
 * namespace URI. Each object is created on first use and cached on the Form, so later transforms
 * reuse the same instances and any state they hold.
 */
using System.Xml.Xsl;
using System.Web;
using BravoRo.Service.Entity;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// make transform argument list for a Form
	/// </summary>
	internal class XsltArgUtil
	{
		public static void initArgs(XsltArgumentList argList, Form form)
		{
			//extension function
			if (form.ExtFormatting == null)
			{
				form.ExtFormatting = new ExtXdFormattingFunction(form);
			}
			// XsltArgumentList.AddExtensionObject throws when a namespace URI is already
			// registered. So argList must not already hold any of these URIs; a fresh list per
			// transform works.
			argList.AddExtensionObject(JetConstant.URI_XDFORMATTING, form.ExtFormatting);

			if (form.ExtImage == null)
			{
				form.ExtImage = new ExtXdImageFunction(form);
			}
			argList.AddExtensionObject(JetConstant.URI_XDIMAGE, form.ExtImage);

			if (form.ExtXDoc == null)
			{
				form.ExtXDoc = new ExtXdXDocFunction(form);
			}
			argList.AddExtensionObject(JetConstant.URI_XDXDOC, form.ExtXDoc);

			if (form.ExtDate == null)
			{
				form.ExtDate = new ExtXdDateFunction(form);
			}
			argList.AddExtensionObject(JetConstant.URI_XDDATE, form.ExtDate);

			if (form.ExtUtil == null)
			{
				// ExtXdUtilFunction keeps this form, so its custom validation calls reach this
				// form's context.
				form.ExtUtil = new ExtXdUtilFunction(form);
			}
			argList.AddExtensionObject(JetConstant.URI_XDUTIL, form.ExtUtil);

			if (form.ExtMath == null)
			{
				form.ExtMath = new ExtXdMathFunction(form);
			}
			argList.AddExtensionObject(JetConstant.URI_XDMATH, form.ExtMath);

			if (form.ExtMsxsl == null)
			{
				form.ExtMsxsl = new ExtMsxslFunction(form);
			}
			argList.AddExtensionObject(JetConstant.URI_XDMSXSL, form.ExtMsxsl);

			if (form.ExtIpApp == null)
			{
				form.ExtIpApp = new ExtIpAppFunction(form);
			}
			argList.AddExtensionObject(JetConstant.URI_IPAPP, form.ExtIpApp);

			if (form.ExtExtension == null)
			{
				form.ExtExtension = new ExtXdExtensionFunction(form);
			}
			argList.AddExtensionObject(JetConstant.URI_XDEXTENSION, form.ExtExtension);
		}
	}
}
