/*
 * Holds the Href and Method settings of a web data adapter; Clone is shallow, copying both
 * references and the inherited base-class fields.
 */
using System;
using BravoRo.Service.Util;

namespace BravoRo.Service.Entity  
{
	/// <summary>
	/// Summary description for DataHttpAdapter.
	/// </summary>
	public class DataHttpAdapter : DataWebAdapter, ICloneable
	{
		private String href;

		private String method;

		#region The property methods for getting and setting.

		public String Href
		{
			get
			{
				return href;
			}
			set
			{
				href = value;
			}
		}

		public String Method
		{
			get
			{
				return method;
			}
			set
			{
				method = value;
			}
		}
		#endregion

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
