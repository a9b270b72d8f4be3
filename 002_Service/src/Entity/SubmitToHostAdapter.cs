/*
 * Adds query and submit permission flags to a DataAdapter; submit starts allowed and query starts
 * disallowed.
 */
using System;

namespace BravoRo.Service.Entity
{
	public class SubmitToHostAdapter : DataAdapter, ICloneable
	{
		private bool queryAllowed;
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
		private bool submitAllowed = true;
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
		/// <summary>
		/// MemberwiseClone makes a shallow copy, so reference-type fields stay shared with the
		/// original.
		/// </summary>
		public Object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
