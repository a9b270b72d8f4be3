/*
 * Holds a data source name and an absolute expiration value for a form configuration's first-query
 * cache, with no behaviour beyond its two properties.
 */
namespace BravoRo.Service.Util
{
	/// <summary>
	/// Summary description for FormConfigFirstQueryCache.
	/// </summary>
	public class FormConfigFirstQueryCache
	{
		private string dataSource;
		private double absoluteExpiration;

		public string DataSource
		{
			get { return dataSource; }
			set { dataSource = value; }
		}

		public double AbsoluteExpiration
		{
			get { return absoluteExpiration; }
			set { absoluteExpiration = value; }
		}
	}


}
