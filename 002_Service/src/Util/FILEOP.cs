/*
 * Internal uint-backed enum with the values abort, do-it and skip, numbered 0 to 2.
 */
using System.Web;

namespace BravoRo.Service.Util
{
	internal enum FILEOP : uint
	{
		FILEOP_ABORT = 0,
		FILEOP_DOIT = 1,
		FILEOP_SKIP = 2,
	}
}
