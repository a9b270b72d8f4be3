/*
 * Holds the settings of one data adapter that extends DataWebAdapter with a folder URL, a file
 * name and its value type, an overwrite flag, an optional QueryXslt, and separate query and submit
 * flags. Every property passes straight through to its field with no checks, so null strings and
 * the default false flags stay as they are until set.
 */
using System;
using BravoRo.Service.Util;

namespace BravoRo.Service.Entity  
{
	/// <summary>
	/// Summary description for DataDavAdapter.
	/// </summary>
	public class DataDavAdapter : DataWebAdapter, ICloneable
	{
		private String folderURLValue;

		private String fileNameValue;

		private String fileNameValueType;

		private String fileName;

		private bool overwriteAllowed;

		private QueryXslt queryXslt;

        //New in InfoPath 3.0
		private bool queryAllowed;

        //New in InfoPath 3.0
		private bool submitAllowed;
        
        /// <summary>
        /// These two public static fields are not readonly, so an assignment anywhere changes the
        /// value for every user of the class.
        /// </summary>
        public static String Literal = "literal";
		
		public static String Expression = "expression";

		#region The property methods for getting and setting.

		public String FolderURLValue
		{
			get
			{
				return folderURLValue;
			}
			set
			{
				folderURLValue = value;
			}
		}

		public String FileNameValue
		{
			get
			{
				return fileNameValue;
			}
			set
			{
				fileNameValue = value;
			}
		}

		public String FileNameValueType
		{
			get
			{
				return fileNameValueType;
			}
			set
			{
				fileNameValueType = value;
			}
		}

		public String FileName
		{
			get
			{
				return fileName;
			}
			set
			{
				fileName = value;
			}
		}

		public bool OverwriteAllowed
		{
			get
			{
				return overwriteAllowed;
			}
			set
			{
				overwriteAllowed = value;
			}
		}

		public QueryXslt QueryXslt
		{
			get
			{
				return queryXslt;
			}
			set
			{
				queryXslt = value;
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

		#endregion

		/// <summary>
		/// MemberwiseClone makes a shallow copy that includes the inherited fields. The clone
		/// shares the same QueryXslt instance with the original, so a change to that object shows
		/// through both, while the strings and flags can be reassigned independently.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
