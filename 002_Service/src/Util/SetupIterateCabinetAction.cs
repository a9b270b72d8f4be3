/*
 * Internal uint-backed enum with Iterate as 0 and Extract as 1.
 */
using System.Web;

namespace BravoRo.Service.Util
{
	internal enum SetupIterateCabinetAction : uint
	{
		Iterate = 0,
		Extract,
	}
}
