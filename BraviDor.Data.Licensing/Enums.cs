/*
 * Defines the license states and product editions used by license records.
 */
namespace BraviDor.Data.Licensing
{
	public enum LicenseStatus
	{
		NoLicense   = 0
	  , Invalid     = 1
	  , Expired     = 2
	  , UnlicensedDomain = 3
	  , Valid       = 4
	}

	public enum Edition
	{
		Free = 0, Standard = 1, Professional = 2, Enterprise = 3, VSI = 4
	}
}
