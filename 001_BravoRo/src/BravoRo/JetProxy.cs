/*
 * Wraps the static JetProxy form service in a singleton helper and converts its string-array
 * replies into Form objects. The build, reload and update calls gather named parameters in a
 * FormParameters table. They send its keys and values to JetProxy.serviceForm as two parallel
 * arrays and pass the reply to convert2Form. Registration, listing, removal and licensing calls
 * pass straight through. ServiceAction lives on the single shared instance, so changing it affects
 * every later form.
 */
using System;
using System.Web;
using BravoRo.EditPart;
using BravoRo.EditPart.ServiceClient;
using BravoRo.Service;

namespace BravoRo.EditPart.ServiceClient
{
	/// <summary>
	/// Result of one service call: either error with a message, or xml, xhtml and the valid flag.
	/// </summary>
	public class Form
	{
		private bool innerError = false;
		private String innerMessage = null;
		private bool innerValid = false;
		private String innerXhtml = null;
		private String innerXml = null;
		
		public Form ()
		{
		}
		
		public bool error
		{
			get
			{
				return innerError;
			}
			
			set
			{
				innerError = value;
			}
		}
		
		public String message
		{
			get
			{
				return innerMessage;
			}
			
			set
			{
				innerMessage = value;
			}
		}
		
		public bool valid
		{
			get
			{
				return innerValid;
			}
			
			set
			{
				innerValid = value;
			}
		}
		
		public String xhtml
		{
			get
			{
				return innerXhtml;
			}
			
			set
			{
				innerXhtml = value;
			}
		}
		
		public String xml
		{
			get
			{
				return innerXml;
			}
			
			set
			{
				innerXml = value;
			}
		}
	}

	public class FormParameters
	{
		private System.Collections.Hashtable paramTable = null;
		
		public FormParameters ()
		{
			paramTable = new System.Collections.Hashtable();
		}
		
		public FormParameters ( HttpRequest request )
		{
			paramTable = new System.Collections.Hashtable();
		
			System.Collections.Specialized.NameValueCollection requestParams = request.Params;
			for( int i=0; i<requestParams.Count; i++ )
			{
				// Indexing by position returns all values of a key joined with commas. A later
				// setParam with the same key replaces the entry, which is how the helper overrides
				// the command and role.
				paramTable[ requestParams.Keys[i] ] = requestParams[ i ];
			}
		}
		
		public void setParam( String key, String value )
		{
			paramTable[ key ] = value;
		}

		/// <summary>
		/// keys() and values() enumerate the same unchanged Hashtable, so element i of each belongs
		/// to the same pair; the order is hash order, not insertion order.
		/// </summary>
		public String[] keys()
		{
			String[] keys = new String[ paramTable.Count ];

			int index = 0;
			System.Collections.IEnumerator enumerator = paramTable.GetEnumerator ();
			while( enumerator.MoveNext () ) 
			{
				keys[index] = (String)((System.Collections.DictionaryEntry)enumerator.Current).Key ;
				index++; 
			}

			return keys;
		}
		
		public String[] values()
		{
			String[] values = new String[ paramTable.Count ];

			int index = 0;
			System.Collections.IEnumerator enumerator = paramTable.GetEnumerator ();
			while( enumerator.MoveNext () ) 
			{
				values[index] = (String)((System.Collections.DictionaryEntry)enumerator.Current).Value ;
				index++; 
			}

			return values;
		}
	}

	public class JetProxyHelper
	{
		private static JetProxyHelper instance = new JetProxyHelper();
		/// <summary>
		/// Post URL given to the service, relative to the current page; its action value is not one
		/// of EditPane's named actions, so the posts reach its updateXMLForm branch.
		/// </summary>
		private String serviceAction = "ObtaLio EditPart.aspx?action=updateXMLForm";

		private JetProxyHelper ()
		{
		}
		
		public static JetProxyHelper getInstance()
		{
			return instance;
		}

		public String ServiceAction
		{
			get
			{
				return serviceAction;
			}
			set
			{
				serviceAction = value;
			}
		}

		public void license( String licenseKey )
		{
			 JetProxy.license( licenseKey );
		}

		public bool registerWithLastModifiedTime(String xsnURI, byte[] xsnContent, String webContext, String lastModifiedTime)
		{
			return JetProxy.registerWithLastModifiedTime(xsnURI, xsnContent, webContext, lastModifiedTime);
		}
		
		public String getLastModifiedTime(String xsnURI)
		{
			return JetProxy.getXSNLastModifiedTime(xsnURI);
		}
		
		public String[] list()
		{
			return JetProxy.list();
		}
		
		public void remove(String xsnURI)
		{
			JetProxy.remove(xsnURI);
		}
		
		public bool containsXSN(String xsnURI)
		{
			return JetProxy.containsXSN(xsnURI);
		}
		
		/// <summary>
		/// Differs from buildFormByXML only in the command and the XML parameter; an empty userRole
		/// is sent as it is.
		/// </summary>
		public Form buildFormByTemplate(String xsnURI, String userRole)
		{
			FormParameters param = new FormParameters();
			param.setParam( JetProxy.XDOC_PARAM_XSN_URI, xsnURI );
			param.setParam( JetProxy.XDOC_PARAM_COMMAND, JetProxy.CMD_BUILD_BY_TEMPLATE );
			param.setParam( JetProxy.XDOC_PARAM_ACTION, serviceAction );
			param.setParam( JetProxy.XDOC_PARAM_USER_ROLE, userRole );
		
			String[] returnParams = JetProxy.serviceForm( param.keys(),  param.values() );
			return convert2Form( returnParams );
		}
		
		public Form buildFormByXML(String xsnURI, String xml, String userRole)
		{
			FormParameters param = new FormParameters();
			param.setParam( JetProxy.XDOC_PARAM_XSN_URI, xsnURI );
			param.setParam( JetProxy.XDOC_PARAM_COMMAND, JetProxy.CMD_BUILD_BY_XML );
			param.setParam( JetProxy.XDOC_PARAM_XML, xml );
			param.setParam( JetProxy.XDOC_PARAM_ACTION, serviceAction );
			param.setParam( JetProxy.XDOC_PARAM_USER_ROLE, userRole );
		
			String[] returnParams = JetProxy.serviceForm( param.keys(),  param.values() );
			return convert2Form( returnParams );
		}
		
		public Form reloadForm( HttpRequest request, String userRole )
		{
			// Forwards every request parameter but forces the build-by-parameters command over any
			// command in the request.
			FormParameters param = new FormParameters( request );
			param.setParam( JetProxy.XDOC_PARAM_COMMAND, JetProxy.CMD_BUILD_BY_PARAMETERS );
			param.setParam( JetProxy.XDOC_PARAM_USER_ROLE, userRole );
		
			String[] returnParams = JetProxy.serviceForm( param.keys(),  param.values() );
			return convert2Form( returnParams );
		}
		
		public Form updateForm( HttpRequest request, String userRole )
		{
			// Sets no command, so the one already in the request parameters decides what the
			// service does.
			FormParameters param = new FormParameters( request );
			param.setParam( JetProxy.XDOC_PARAM_USER_ROLE, userRole );
		
			String[] returnParams = JetProxy.serviceForm( param.keys(),  param.values() );
			return convert2Form( returnParams );
		}
		
		/// <summary>
		/// A reply of at most one element is an error, with element 0 as the message. Otherwise
		/// elements 0, 1 and 2 are the xml, the xhtml and the valid flag, which Boolean.Parse reads
		/// in any casing. For example, {"&lt;a/&gt;", "&lt;div/&gt;", "True"} gives a valid form.
		/// </summary>
		private Form convert2Form(String[] returnParams)
		{
			Form form = new Form();
			if( returnParams.Length <= 1 )
			{
				form.error = true;
				form.message = returnParams[ 0 ];
			}
			else
			{
				form.error = false;
				form.xml = returnParams[0];
				form.xhtml = returnParams[ 1 ];
				form.valid = Boolean.Parse( returnParams[ 2 ] );
			}
			
			return form;
		}
	}
}
