/*
 * Base class for all data adapters: it keeps the adapter name and turns the runtime subclass into
 * one of the seven numeric codes declared as static fields, so callers can switch on Type instead
 * of testing classes.
 */
using System;

using BravoRo.Service.Util;

namespace BravoRo.Service.Entity
{
    /// <summary>
    /// Summary description for DataAdapter.
    /// </summary>
    public class DataAdapter
    {
        /// <summary>
        /// ado : DataADOAdapter
        /// </summary>
        public static int ADO = 1;
        /// <summary>
        /// email : DataEmailAdapter
        /// </summary>
        public static int EMAIL = 2;
        /// <summary>
        /// file : DataFileAdapter
        /// </summary>
        public static int FILE = 3;
        /// <summary>
        /// dav : DataDavAdapter
        /// </summary>
        public static int DAV = 4;
        /// <summary>
        /// http : DataHttpAdapter
        /// </summary>
        public static int HTTP = 5;
        /// <summary>
        /// splist : DataSPListAdapter
        /// </summary>
        public static int SPLIST = 6;
        /// <summary>
        /// ws : DataWSAdapter
        /// </summary>
        public static int WS = 7;

        /// <summary>
        /// Adapter name; null until set, and copied by the MemberwiseClone used in the Clone
        /// methods of the ADO and list adapters.
        /// </summary>
        private String name;

        #region Properties
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Each test uses is, which also matches derived classes, so a class derived from one of
        /// these adapters reports its parent's code; the first match in this order wins.
        /// </summary>
        public int Type
        {
            get
            {
                if (this is DataADOAdapter)
                {
                    return DataAdapter.ADO;
                }
                if (this is DataEmailAdapter)
                {
                    return DataAdapter.EMAIL;
                }
                if (this is DataFileAdapter)
                {
                    return DataAdapter.FILE;
                }
                if (this is DataDavAdapter)
                {
                    return DataAdapter.DAV;
                }
                if (this is DataHttpAdapter)
                {
                    return DataAdapter.HTTP;
                }
                if (this is DataSPListAdapter)
                {
                    return DataAdapter.SPLIST;
                }
                if (this is DataWSAdapter)
                {
                    return DataAdapter.WS;
                }
                // Reached for a plain DataAdapter instance or any subclass not tested above, so 0
                // means no known kind.
                return 0;
            }
        }
        #endregion

    }
}
