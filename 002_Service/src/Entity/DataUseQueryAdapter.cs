/*
 * Has no state or behavior; only a parameterless constructor is defined.
 */
namespace BravoRo.Service.Entity {
	public class DataUseQueryAdapter {
		public DataUseQueryAdapter() {

		}
	}
}
