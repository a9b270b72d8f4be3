/*
 * Holds the settings of one data object: its name, schema, id, an initOnLoad flag, and one slot
 * for each of four adapter kinds (DataADOAdapter, DataFileAdapter, DataSPListAdapter and
 * DataWSAdapter). There is no logic here. Every property reads or writes its backing field
 * directly, and nothing stops more than one adapter slot from being filled at once.
 */
namespace BravoRo.Service.Entity
{
	public class DataObject
	{
		private string name;
		private string schema;
		private bool initOnLoad;
		/// <summary>
		/// Each adapter field starts null and stays null until its setter is called.
		/// </summary>
		private DataADOAdapter adoAdapter;
		private DataFileAdapter fileAdapter;
		private DataSPListAdapter spListAdapter;
		private DataWSAdapter wsAdapter;
		private string id;
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		public string Schema
		{
			get
			{
				return schema;
			}
			set
			{
				schema = value;
			}
		}
		public bool InitOnLoad
		{
			get
			{
				return initOnLoad;
			}
			set
			{
				initOnLoad = value;
			}
		}
		public DataADOAdapter AdoAdapter
		{
			get
			{
				return adoAdapter;
			}
			set
			{
				adoAdapter = value;
			}
		}
		public DataFileAdapter FileAdapter
		{
			get
			{
				return fileAdapter;
			}
			set
			{
				fileAdapter = value;
			}
		}
		public DataSPListAdapter SPListAdapter
		{
			get
			{
				return spListAdapter;
			}
			set
			{
				spListAdapter = value;
			}
		}
		public DataWSAdapter WSAdapter
		{
			get
			{
				return wsAdapter;
			}
			set
			{
				wsAdapter = value;
			}
		}
		public string Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}
	}
}
