/*
 * Exposes a form's web service data adapter through the semi-trust WebServiceAdapter interfaces,
 * so form script can read its settings, rewrite its operation and start a query or submit. The
 * constructor resolves the form's current copy of the adapter, and every read and write goes to
 * that copy. Query and Submit hand off to the query, load and submit workers. The input, output,
 * error-location, diffgram and timeout members are fixed stubs.
 */
using System;
using System.Xml;
using BravoRo.Service.Entity;
using BravoRo.Service.Worker;
using System.Web;
using BravoRo.Service.Util;
using Microsoft.Office.Interop.InfoPath.SemiTrust;
using System.Web.Services.Protocols;
using System.Threading;
using System.Xml.XPath;
using Microsoft.Win32;

namespace BravoRo.Service.ManagedCode
{
    public class WebServiceAdapter : WebServiceAdapterObject, Microsoft.Office.Interop.InfoPath.SemiTrust.WebServiceAdapter2, Microsoft.Office.Interop.InfoPath.SemiTrust.WebServiceAdapter
    {

        private Form form;
        private DataWSAdapter wsAdapter;
        private XmlDocument operationDoc;

        public WebServiceAdapter(Form frm, DataWSAdapter adapter)
        {
            this.form = frm;
            // Work on the form's current adapter, not the one passed in. Query later maps back to
            // the template adapter with getTemplateAdapter to match manifest entries.
            this.wsAdapter = (DataWSAdapter)DataAdapterTableUtil.getCurrentAdapter(form, adapter);

            operationDoc = new XmlDocument();
            // With no resolver, loading XML into this document never fetches external resources.
            operationDoc.XmlResolver = null;
            operationDoc.LoadXml("<xsf:operation xmlns:xsf='http://schemas.microsoft.com/office/infopath/2003/solutionDefinition'/>");
        }

        public string WSDLURL
        {
            get
            {
                return wsAdapter.WsdlUrl;
            }
        }
		
		public string Operation
		{
			get
			{
				// The getter rewrites only these three attributes on each read. Any other
				// attributes from the last value set stay in the output.
				XmlElement docElement = this.operationDoc.DocumentElement;
				docElement.SetAttribute("name", wsAdapter.Name);
				docElement.SetAttribute("soapAction", wsAdapter.SoapAction);
				docElement.SetAttribute("serviceUrl", wsAdapter.ServiceUrl);
				return operationDoc.OuterXml;
			}
			set
			{
				// Replaces the whole operation document, then copies the three attributes back to
				// the adapter. A missing attribute gives an empty string.
				operationDoc.LoadXml(value);
				XmlElement docElement = this.operationDoc.DocumentElement;
				wsAdapter.Name = docElement.GetAttribute("name");
				wsAdapter.SoapAction = docElement.GetAttribute("soapAction");
				wsAdapter.ServiceUrl = docElement.GetAttribute("serviceUrl");
			}
		}
		
        public bool QueryAllowed
        {
            get
            {
                return wsAdapter.QueryAllowed;
                
            }
        }
		
		public bool SubmitAllowed
		{
            get
            {
                return wsAdapter.SubmitAllowed;
		    }
		}
		
		public string Name
		{
            get
            {
                return wsAdapter.Name;
		    }
		}
		
		public void Query()
		{
			// Manifest entries are compared against the template adapter found for the current
			// adapter.
			DataWSAdapter tplAdapter =(DataWSAdapter)DataAdapterTableUtil.getTemplateAdapter ( form, wsAdapter );
			if ( wsAdapter.QueryAllowed )
			{
			    Query query = form.Manifest.Query;
			    // If the manifest's main query uses this adapter, the whole document is
			    // re-queried. Otherwise the first data object bound to it is loaded. When nothing
			    // matches, or querying is not allowed, nothing happens.
			    if ( query != null && query.WSAdapter != null && query.WSAdapter.Equals ( tplAdapter ) )
			    {
			        DataObjectWSQueryWorker.queryDoc ( form, wsAdapter );
			    }
			    else
			    {
					foreach ( Entity.DataObject dataObj in this.form.Manifest.DataObjectList )
					{
					    if ( dataObj.WSAdapter != null && dataObj.WSAdapter.Equals ( tplAdapter ) ) 
					    {
					        DataObjectWSLoadWorker.loadWSDataObject ( form, dataObj, wsAdapter );
					        return;
					    }
				    }                
			    }
			}
		}
		
		public void Submit()
		{
			DataObjectWSSubmitWorker.submitDoc ( form, wsAdapter );
		}

        public string Input
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public IXMLDOMNode OutputLocation
        {
            get
            {
                return null;
            }
        }

        public IXMLDOMNode ErrorsLocation
        {
            get
            {
                return null;
            }
        }

        public IXMLDOMNode GenerateDataSetDiffGram(IXMLDOMNode pNode)
        {
            return null;
        }
        public int Timeout
        {
            get
            {
                return 0;
            }
            set
            {

            }
        }
    }
}
