using Microsoft.Office.Interop.InfoPath.SemiTrust;
using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.ManagedCode
{
	/// <summary>
	/// Summary description for XMLFileAdapter.
	/// </summary>
	public class XMLFileAdapter : XMLFileAdapterObject, XMLFileAdapter2
	{
		private Form form = null;

		private DataFileAdapter fileAdapter = null;

		#region The constructor of managed object of the XMLFileAdapter.

		public XMLFileAdapter(Form frm, DataFileAdapter adapter)
		{
			this.form = frm;
			// The adapter passed in is replaced by the one DataAdapterTableUtil returns as current
			// for this form. The cast throws if that is not a DataFileAdapter.
			this.fileAdapter = (DataFileAdapter) BravoRo.Service.Util.DataAdapterTableUtil.getCurrentAdapter(form, adapter);
		}

		#endregion

		#region The property method for FileURL.

		public string FileURL
		{
			get
			{
				// Reports the adapter's Name; the setter below discards any value.
				return fileAdapter.Name;
			}
			set
			{
			}
		}

		#endregion

		#region The property method for QueryAllowed.
		/// <summary>
		/// This property returns true if the adapter is enabled for Query, false otherwise.
		/// </summary>
		public bool QueryAllowed
		{
			get
			{
				return fileAdapter.QueryAllowed;
			}
		}
		#endregion

		#region The property method for SubmitAllowed.
		/// <summary>
		/// This property returns true if the adapter is enabled for Submit, false otherwise.
		/// </summary>
		public bool SubmitAllowed
		{
			get
			{
				return fileAdapter.SubmitAllowed;
			}
		}
		#endregion

		#region The property method for the adapter's name

		public string Name
		{
			get
			{
				return fileAdapter.Name;
			}
		}

		#endregion

		#region The methods of Query and Submit.

		/// <summary>
		/// The Query method is not supported in ObtaLio Service.
		/// </summary>
		public void Query()
		{
		}

		/// <summary>
		/// The Submit method is not supported in ObtaLio Service
		/// because in ObtaLio Service, the XMLFileAdapter object cannot
		/// connect to any URL and it has no impact to anywhere.
		/// </summary>
		public void Submit()
		{
		}
		#endregion

	}
}
