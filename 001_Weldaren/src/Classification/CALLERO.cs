/*
 * Holds the country code as a compile-time string constant.
 */
namespace Classification{
	public class CALLERO
	{

		public const string COUNTRY  = "jp";
	}
}
