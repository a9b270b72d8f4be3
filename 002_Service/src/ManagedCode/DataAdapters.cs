/*
 * Exposes a form's data adapters through the InfoPath SemiTrust DataAdapters interface. The
 * constructor wraps each entry of the form manifest's DataAdapterList in the matching runtime
 * adapter class. The indexer then finds wrappers by position or by name, and MyDataAdapter1 to
 * MyDataAdapter10 are fixed-name lookups through that indexer. The wrapper list is built once in
 * the constructor, so entries added to the manifest later are not seen.
 */
using System;
using System.Collections;
using System.Xml.XPath;

using Microsoft.Office.Interop.InfoPath.SemiTrust;

using BravoRo.Service.Entity;
using BravoRo.Service.Util;

namespace BravoRo.Service.ManagedCode
{
	public class DataAdapters : DataAdaptersCollection, Microsoft.Office.Interop.InfoPath.SemiTrust.DataAdapters
	{
		private Form form;
		private Manifest manifest;
		/// <summary>
		/// Copies the manifest list into tmpList first and then walks the copy, so wrapping works
		/// from a snapshot. The type tests run in a fixed order and the first match wins. An entry
		/// matching none of the seven types gets no wrapper, so Count can be lower than the
		/// manifest's adapter count.
		/// </summary>
		public DataAdapters(Form frm)
		{
			form = frm;
			manifest = form.Manifest;
			adapterList = new ArrayList();
			ArrayList tmpList = new ArrayList();
			foreach (object adapter in manifest.DataAdapterList)
			{
				tmpList.Add(adapter);
			}
			foreach (object adapter in tmpList)
			{
				if (adapter is DataADOAdapter)
				{
					adapterList.Add(new ADOAdapter(form, (DataADOAdapter)adapter));
				}
				else if (adapter is DataDavAdapter)
				{
						adapterList.Add(new DAVAdapter(form, (DataDavAdapter)adapter));
				}
				else if (adapter is DataEmailAdapter)
				{
					adapterList.Add(new EmailAdapter(form, (DataEmailAdapter)adapter));
				}
				else if (adapter is DataFileAdapter)
				{
						adapterList.Add(new XMLFileAdapter(form, (DataFileAdapter)adapter));
				}
				else if (adapter is DataSPListAdapter)
				{
					adapterList.Add(new SharepointListAdapter(form, (DataSPListAdapter)adapter));
				}
				else if (adapter is DataWSAdapter)
				{
					adapterList.Add(new WebServiceAdapter(form, (DataWSAdapter)adapter));
				}
				else if (adapter is SubmitToHostAdapter)
				{
						adapterList.Add(new Submit2HostAdapter(form, (SubmitToHostAdapter)adapter));
				}
				
			}
		}
		private ArrayList adapterList;
		public System.Collections.IEnumerator GetEnumerator()
		{
			 return adapterList.GetEnumerator();
		}
		public int Count
		{
			get
			{
				return adapterList.Count;
			}
		}
		/// <summary>
		/// Returns null when no adapter is named MyDataAdapter1; the same holds for the other
		/// numbered properties.
		/// </summary>
		public object MyDataAdapter1
		{
			get
			{
				return this["MyDataAdapter1"];
			}
		}
		public object MyDataAdapter2
		{
			get
			{
				return this["MyDataAdapter2"];
			}
		}
		public object MyDataAdapter3
		{
			get
			{
				return this["MyDataAdapter3"];
			}
		}
		public object MyDataAdapter4
		{
			get
			{
				return this["MyDataAdapter4"];
			}
		}
		public object MyDataAdapter5
		{
			get
			{
				return this["MyDataAdapter5"];
			}
		}
		public object MyDataAdapter6
		{
			get
			{
				return this["MyDataAdapter6"];
			}
		}
		public object MyDataAdapter7
		{
			get
			{
				return this["MyDataAdapter7"];
			}
		}
		public object MyDataAdapter8
		{
			get
			{
				return this["MyDataAdapter8"];
			}
		}
		public object MyDataAdapter9
		{
			get
			{
				return this["MyDataAdapter9"];
			}
		}
		public object MyDataAdapter10
		{
			get
			{
				return this["MyDataAdapter10"];
			}
		}
		/// <summary>
		/// An int is taken as a zero-based position, and ArrayList throws
		/// ArgumentOutOfRangeException when it is out of range. Any other key is compared with each
		/// wrapper's Name through Equals, so a non-string key matches nothing. The first wrapper
		/// with that name is returned, or null if there is none.
		/// </summary>
		public object this[object varIndex]
		{
			get
			{
				if(varIndex is int)
				{
					return adapterList[(int)varIndex];
				}
				else
				{
					foreach (Object adapter in adapterList)
					{
						// Each branch casts to the concrete wrapper type to reach Name. A wrapper
						// type added to the constructor also needs a branch here, or name lookups
						// will skip it.
						if (adapter is ADOAdapter)
						{
							if (((ADOAdapter)adapter).Name.Equals(varIndex))
							{
								return adapter;
							}
						}
						else if (adapter is DAVAdapter)
						{
							if (((DAVAdapter)adapter).Name.Equals(varIndex))
							{
								return adapter;
							}
						}
						else if (adapter is EmailAdapter)
						{
							if (((EmailAdapter)adapter).Name.Equals(varIndex))
							{
								return adapter;
							}
						}
						else if (adapter is XMLFileAdapter)
						{
							if (((XMLFileAdapter)adapter).Name.Equals(varIndex))
							{
								return adapter;
							}
						}
						else if (adapter is SharepointListAdapter)
						{
							if (((SharepointListAdapter)adapter).Name.Equals(varIndex))
							{
								return adapter;
							}
						}
						else if (adapter is WebServiceAdapter)
						{
							if (((WebServiceAdapter)adapter).Name.Equals(varIndex))
							{
								return adapter;
							}
						}
						else if (adapter is Submit2HostAdapter)
						{
							if (((Submit2HostAdapter)adapter).Name.Equals(varIndex))
							{
								return adapter;
							}
						}
					}
					return null;
				}
			}
		}
	}
}
