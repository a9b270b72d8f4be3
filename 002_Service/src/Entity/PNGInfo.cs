/*
 * Plain holder of four string settings, with no logic or validation.
 */
namespace BravoRo.Service.Entity
{
	public class PNGInfo
	{
		public string Server { get; set;}
		public string SearchPeopleOnly { get; set;}
		public string AllowMultiple { get; set;}
		public string SharePointGroup { get; set;}
	}
}
