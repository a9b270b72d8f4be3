/*
 * Holds the settings of one list data connection: the site URL, guid, group, field list, whether
 * querying and submitting are allowed, and the IsRW flag. Clone gives a shallow copy, so the copy
 * and the original share the same FieldList ArrayList.
 */
using System;
using System.Collections;

namespace BravoRo.Service.Entity
{
	/// <summary>
	/// Summary description for DataSPListAdapter.
	/// </summary>
	public class DataSPListAdapter : DataWebAdapter, ICloneable
	{
		private string siteUrl;
		private string guid;
		private string group;
		private ArrayList fieldList;        
		private bool  queryAllowed;
		private bool  submitAllowed;
        private bool isRW;

		public string SiteUrl
		{
			get
			{
				return siteUrl;
			}
			set
			{
				siteUrl = value;
			}
		}

		public string Guid
		{
			get
			{
				return guid;
			}
			set
			{
				guid = value;
			}
		}

		public string Group
		{
			get
			{                
				return group;
			}
			set
			{
				group = value;
			}
		}

		public ArrayList FieldList
		{
			get
			{
				return fieldList;
			}
			set
			{
				fieldList = value;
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

        public bool IsRW
        {
            get
            {
                return isRW;
            }
            set
            {
                isRW = value;
            }
        }

		/// <summary>
		/// MemberwiseClone copies the field values, so the ArrayList reference is shared: adding a
		/// field through the clone also changes the original's list.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
