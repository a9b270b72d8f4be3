/*
 * Holds the settings of one web service data connection: WSDL and service URLs, SOAP action,
 * operation name, prefix, input definition, query and submit flags, a dataset flag and a submit
 * schema document. getCurrentServiceUrl picks the endpoint to call, and a per-form configured URL
 * takes priority over the one stored here.
 */
using System;
using System.Xml;

namespace BravoRo.Service.Entity
{
	/// <summary>
	/// Summary description for DataWSAdapter.
	/// </summary>
	public class DataWSAdapter : DataWebAdapter, ICloneable
	{
		private string wsdlUrl;
		private string serviceUrl;
		private string soapAction;
		private string operationName;
		private string soapPrefix;
		private DataInput input;
		private bool  queryAllowed;
		private bool  submitAllowed;
        private bool  useDataSet;
        private XmlDocument  submitSchemaDoc;

		public string WsdlUrl
		{
			get
			{
				return wsdlUrl;
			}
			set
			{
				wsdlUrl = value;
			}
		}

		public string ServiceUrl
		{
			get
			{
				return serviceUrl;
			}
			set
			{
				serviceUrl = value;
			}
		}

		public string SoapAction
		{
			get
			{                
				return soapAction;
			}
			set
			{
				soapAction = value;
			}
		}

		public string OperationName
		{
			get
			{
				return operationName;
			}
			set
			{
				operationName = value;
			}
		}

		public string SoapPrefix
		{
			get
			{
				return soapPrefix;
			}
			set
			{
				soapPrefix = value;
			}
		}

		public DataInput Input
		{
			get
			{
				return input;
			}
			set
			{
				input = value;
			}
		}

		public bool QueryAllowed
		{
			get
			{
				return queryAllowed;
			}
			set
			{
				queryAllowed = value;
			}
		}

		public bool SubmitAllowed
		{
			get
			{
				return submitAllowed;
			}
			set
			{
				submitAllowed = value;
			}
        }

        public bool UseDataSet
        {
            get
            {
                return useDataSet;
            }
            set
            {
                useDataSet = value;
            }
		}

        public XmlDocument SubmitSchemaDoc
        {
            get
            {
                return submitSchemaDoc;
            }
            set
            {
                submitSchemaDoc = value;
            }
		}

		/// <summary>
		/// Shallow copy: Input and SubmitSchemaDoc stay shared with the original, so changing
		/// either object through the clone also changes it for the source adapter.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

        /// <summary>
        /// Only a null lookup falls back to ServiceUrl. An empty string returned by the
        /// configuration is still treated as an override and returned as is. If the form has no
        /// custom URL stored under this adapter's Name, the result is ServiceUrl.
        /// </summary>
        public static string getCurrentServiceUrl(Manifest manifest, DataWSAdapter wsAdapter)
        {
            string wsUrl = manifest.FormConfiguration.GetCustomWebServiceUrl(wsAdapter.Name);                                    
            if (wsUrl != null) {
                return wsUrl;
            }          
            return wsAdapter.ServiceUrl;
        }
	}
}
