using System;

namespace BravoRo.ServiceClient
{
	/// <summary>
	/// This JetProxyHelper helps to communicate with services.
	/// </summary>
	public class JetProxyHelper
	{

		/// <summary>
		/// Shared by the whole application and created when the type loads. A ServiceAction change
		/// made here affects every later form built by any page.
		/// </summary>
		private static JetProxyHelper instance = new JetProxyHelper();

		/// <summary>
		/// Sent with each built form as its action. The default names the router page xdoc.aspx,
		/// which feeds posted forms back to updateForm.
		/// </summary>
		private string serviceAction = "xdoc.aspx";

		/// <summary>
		/// Private, so getInstance is the only way to reach the helper.
		/// </summary>
		private JetProxyHelper() 
		{
	
		}
	
		/// <summary>
		/// Gets an instance.
		/// </summary>
		/// <returns>The JetProxyHelper instance</returns>
		public static JetProxyHelper getInstance() 
		{
			return instance;
		}

		/// <summary>
		/// The communication action address.
		/// </summary>
		public String ServiceAction
		{
			get
			{ 
				return serviceAction; 
			}
			set
			{ serviceAction = value; }
		}

		/// <summary>
		/// Assigns the license key of the current user.
		/// </summary>
		/// <param name="licenseKey">The license key</param>
		public void license(String licenseKey) 
		{
			BravoRo.Service.JetProxy.license(licenseKey);
		}

		/// <summary>
		/// Registers an XSN file.
		/// </summary>
		/// <param name="xsnURI">The XSN URI</param>
		/// <param name="xsnContent">The XSN content.</param>
		public bool register(String xsnURI, byte[] xsnContent, String webContext) 
		{
			return BravoRo.Service.JetProxy.register(xsnURI, xsnContent, webContext);
		}

		/// <summary>
		/// Lists all registered XSN files.
		/// </summary>
		/// <returns>All registered XSN files</returns>
		public String[] list() 
		{
			return BravoRo.Service.JetProxy.list();
		}

		/// <summary>
		/// Unregisters a XSN file.
		/// </summary>
		/// <param name="xsnURI">The XSN URI</param>
		public void remove(String xsnURI) 
		{
			BravoRo.Service.JetProxy.remove(xsnURI);
		}


		/// <summary>
		/// Checks whether a XSN is registered.
		/// </summary>
		/// <param name="xsnURI">The XSN URI.</param>
		/// <returns>If the XSN registered</returns>
		public bool containsXSN(String xsnURI) 
		{
			return BravoRo.Service.JetProxy.containsXSN(xsnURI);
		}

		/// <summary>
		/// Builds new form with a registered XSN.
		/// </summary>
		/// <param name="xsnURI">The XSN URI</param>
		/// <param name="userRole">The user role</param>
		/// <returns>A builded form</returns>
		public Form buildFormByTemplate(String xsnURI, String userRole) 
		{
			// The service receives the parameters as two matched arrays from keys() and values().
			// Their order is arbitrary, but the pairs stay aligned.
			FormParameters formParams = new FormParameters();
			formParams.setParam(BravoRo.Service.JetProxy.XDOC_PARAM_XSN_URI, xsnURI);
			formParams.setParam(BravoRo.Service.JetProxy.XDOC_PARAM_COMMAND, BravoRo.Service.JetProxy.CMD_BUILD_BY_TEMPLATE);
			// Sets where the built form posts back. reloadForm and updateForm don't set it and
			// rely on what the request carried.
			formParams.setParam(BravoRo.Service.JetProxy.XDOC_PARAM_ACTION, serviceAction);
			formParams.setParam(BravoRo.Service.JetProxy.XDOC_PARAM_USER_ROLE, userRole);
			String[] returnParams = BravoRo.Service.JetProxy.serviceForm(formParams.keys(), formParams.values());
			return convert2Form(returnParams);
		}

		/// <summary>
		/// Builds new form with a registered XSN.
		/// </summary>
		/// <param name="xsnURI">The XSN URI</param>
		/// <param name="xml">The XML data</param>
		/// <param name="userRole">The user role</param>
		/// <returns>A builded form</returns>
		public Form buildFormByXML(String xsnURI, String xml, String userRole) 
		{
			FormParameters formParams = new FormParameters();
			formParams.setParam(BravoRo.Service.JetProxy.XDOC_PARAM_XSN_URI, xsnURI);
			formParams.setParam(BravoRo.Service.JetProxy.XDOC_PARAM_COMMAND, BravoRo.Service.JetProxy.CMD_BUILD_BY_XML);
			formParams.setParam(BravoRo.Service.JetProxy.XDOC_PARAM_XML, xml);
			formParams.setParam(BravoRo.Service.JetProxy.XDOC_PARAM_ACTION, serviceAction);
			formParams.setParam(BravoRo.Service.JetProxy.XDOC_PARAM_USER_ROLE, userRole);
			String[] returnParams = BravoRo.Service.JetProxy.serviceForm(formParams.keys(), formParams.values());
			return convert2Form(returnParams);
		}

		/// <summary>
		/// Reloads form.
		/// </summary>
		/// <param name="request">The HttpRequest</param>
		/// <param name="userRole">The user role</param>
		/// <returns>The reloaded form</returns>
		public Form reloadForm(System.Web.HttpRequest request, String userRole) 
		{
			FormParameters formParams = new FormParameters(request);
			// The request fields are copied first and command and role are set after them. Any
			// same-named values the client posted are therefore overridden.
			formParams.setParam(BravoRo.Service.JetProxy.XDOC_PARAM_COMMAND, BravoRo.Service.JetProxy.CMD_BUILD_BY_PARAMETERS);
			formParams.setParam(BravoRo.Service.JetProxy.XDOC_PARAM_USER_ROLE, userRole);
			String[] returnParams = BravoRo.Service.JetProxy.serviceForm(formParams.keys(), formParams.values());
			return convert2Form(returnParams);
		}

		/// <summary>
		/// Updates the form with request parameters.
		/// </summary>
		/// <param name="request">The HttpRequest</param>
		/// <param name="userRole">The user role</param>
		/// <returns>The updated form</returns>
		public Form updateForm(System.Web.HttpRequest request, String userRole) 
		{
			// No command is set, so the service acts on whichever command the posted form carries.
			// Only the role is forced.
			FormParameters formParams = new FormParameters(request);
			formParams.setParam(BravoRo.Service.JetProxy.XDOC_PARAM_USER_ROLE, userRole);
			String[] returnParams = BravoRo.Service.JetProxy.serviceForm(formParams.keys(), formParams.values());
			return convert2Form(returnParams);
		}

		/// <summary>
		/// Converts the return results to an form.
		/// </summary>
		/// <param name="returnParams">The return parameters</param>
		/// <returns>The converted form</returns>
		private Form convert2Form(String[] returnParams) 
		{
			// A one-element reply is a failure carrying a message. Otherwise [0] is the XML, [1]
			// the XHTML and [2] a boolean string. For example {"x","y","True"} gives Error false
			// and Valid true.
			Form form = new Form();
			if (returnParams.Length <= 1) 
			{
				form.Error = true;
				form.Message = returnParams[0];
			} 
			else 
			{
				form.Error = false;
				form.Xml = returnParams[0];
				form.Xhtml = returnParams[1];
				form.Valid = Boolean.Parse(returnParams[2]);
			}
			return form;
		}
	}
}
