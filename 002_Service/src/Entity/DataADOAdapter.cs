/*
 * Holds the settings of one ADO-type data adapter and groups adapters of four kinds in Query.
 * DataADOAdapter adds connection and command settings, query and submit flags, a timeout and a
 * list of select commands to the name kept by DataAdapter. Its inherited Type property reports
 * DataAdapter.ADO. Query only stores references, and nothing here requires any of its adapters to
 * be set.
 */
using System;
using System.Data.OleDb;
using System.Collections;
using BravoRo.Service.Util;
using System.Security;
using System.Security.Principal;
using System.Xml.Schema;
using System.Security.Cryptography.X509Certificates;

namespace BravoRo.Service.Entity
{
    public class DataADOAdapter : DataAdapter, System.ICloneable
    {
        private String commandText;
        private String connectionString;
        private String tableName;
        private bool queryAllowed;
        private bool submitAllowed;
        private int timeout;
        /// <summary>
        /// Untyped ArrayList, so the kind of its entries is not enforced here; it is null until
        /// assigned.
        /// </summary>
        private System.Collections.ArrayList dbSelectCommandList;

        public String CommandText
        {
            get { return commandText; }
            set { commandText = value; }
        }
        public String ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }
        public String TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }
        public bool QueryAllowed
        {
            get { return queryAllowed; }
            set { queryAllowed = value; }
        }
        public bool SubmitAllowed
        {
            get { return submitAllowed; }
            set { submitAllowed = value; }
        }
        public int Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }
        public System.Collections.ArrayList DBSelectCommandList
        {
            get { return dbSelectCommandList; }
            set { dbSelectCommandList = value; }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy: the clone gets its own field values but shares the
        /// same DBSelectCommandList instance, so adding to the list through one object shows
        /// through the other.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Each of the four adapters may be null independently, and setting several at once is not
    /// prevented.
    /// </summary>
    public class Query
    {
        DataADOAdapter adoAdapter;
        DataFileAdapter fileAdapter;
        DataSPListAdapter spListAdapter;
        DataWSAdapter wsAdapter;

        public DataADOAdapter AdoAdapter
        {
            get { return adoAdapter; }
            set { adoAdapter = value; }
        }
        public DataFileAdapter FileAdapter
        {
            get { return fileAdapter; }
            set { fileAdapter = value; }
        }
        public DataSPListAdapter SPListAdapter
        {
            get { return spListAdapter; }
            set { spListAdapter = value; }
        }
        public DataWSAdapter WSAdapter
        {
            get { return wsAdapter; }
            set { wsAdapter = value; }
        }
    }
}
