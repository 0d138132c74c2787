using System;
using System.IO;
using BraviDor.Data.Licensing;

namespace BraviDor.Data
{
	public partial class DataManager
	{
		/// <summary>
		/// The licence TryGetLicense found last; CheckLicenseGracePeriod checks it.
		/// </summary>
		private LicenseInfo license;

		/// <summary>
		/// No file gives NoLicense. Nothing in a file is believed before its signed line verifies as the
		/// maker's signature of its unsigned line; one that does not verify, or can't be read, is Invalid.
		/// </summary>
		public LicenseInfo ReadLicense(string path)
		{
			var info = new LicenseInfo { Path = path };
			if (!new FileInfo(path).Exists)
			{
				return info;
			}
			LicenseSignature signature;
			try
			{
				signature = LicenseSignature.FromFile(path);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				signature = LicenseSignature.Empty();
			}
			// Only a verified licence would have its fields read, and none verifies in this build (see IsSignedByMaker).
			if (!IsSignedByMaker(signature))
			{
				info.Status = LicenseStatus.Invalid;
			}
			return info;
		}

		/// <summary>
		/// Reads the licence of the central store, {AMFileShare}\License\License.lic; NoLicense when there is none.
		/// </summary>
		public LicenseInfo TryGetLicense()
		{
			license = ReadLicense($"{AMFileShare}\\License\\License.lic");
			return license;
		}

		/// <summary>
		/// Puts the licence TryGetLicense found in its grace period once it is Valid and past its
		/// expiration date; a licence that is not Valid is left as it is.
		/// </summary>
		public void CheckLicenseGracePeriod()
		{
			if (license != null && license.Status == LicenseStatus.Valid)
			{
				license.IsGracePeriod = DateTime.Now > license.ExpirationDate;
			}
		}

		/// <summary>
		/// Whether the signed line is the maker's RSA signature of the unsigned line. That check needs
		/// the maker's public key, which this build does not ship (and none is made), so no signature
		/// verifies and every licence file is Invalid.
		/// </summary>
		private static bool IsSignedByMaker(LicenseSignature signature) => false;
	}
}
