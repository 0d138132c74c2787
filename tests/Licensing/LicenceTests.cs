/*
 * Checks how AMUIDataManager reads licence files. A missing file gives NoLicense, while an empty
 * file or one whose signature line does not verify gives Invalid, and nothing is taken from its
 * text. TryGetLicense looks at License/License.lic under the central store.
 * CheckLicenseGracePeriod is called after it to show that neither status gets a grace period.
 * Tests that use the shared file delete it first or in finally, so other tests start without it.
 */
using System;
using System.IO;
using BraviDor.Data.Licensing;
using BraviDor.UI.Data;
using Xunit;

namespace BraviDor.Tests.Licensing
{
	public class LicenceTests
	{
		/// <summary>
		/// One path shared by every manager, so a test that writes it must remove it.
		/// </summary>
		static readonly string SharedLicence = Path.Combine(TestStore.Central, "License", "License.lic");

		/// <summary>
		/// A fresh environment id per test keeps the managers apart.
		/// </summary>
		static AMUIDataManager NewManager() => new AMUIDataManager(TestStore.NewEnvironmentId());

		static string WriteLicence(string path, string text)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		[Fact]
		public void ReadLicense_MissingFile_IsNoLicenseWithItsPath()
		{
			var path = Path.Combine(TestStore.NewFolder(), "License.lic");

			var info = NewManager().ReadLicense(path);

			Assert.Equal(LicenseStatus.NoLicense, info.Status);
			Assert.Equal(path, info.Path);
		}

		[Fact]
		public void ReadLicense_MadeUpSignature_IsInvalidAndNothingInItIsBelieved()
		{
			var path = WriteLicence(Path.Combine(TestStore.NewFolder(), "License.lic"),
				"Customer=Acme;Edition=Enterprise;Expires=2999-12-31\nQUJDREVGR0hJSktMTU5PUA==\n");

			var info = NewManager().ReadLicense(path);

			Assert.Equal(LicenseStatus.Invalid, info.Status);
			Assert.Equal(path, info.Path);
			// Fields from an unverified file are not used: the edition stays Free and the customer
			// empty, although the text names others.
			Assert.Equal(Edition.Free, info.Edition);
			Assert.Equal(string.Empty, info.Customer);
		}

		[Fact]
		public void ReadLicense_EmptyFile_IsInvalid()
		{
			var path = WriteLicence(Path.Combine(TestStore.NewFolder(), "License.lic"), "");

			Assert.Equal(LicenseStatus.Invalid, NewManager().ReadLicense(path).Status);
		}

		[Fact]
		public void TryGetLicense_NoFileOnTheShare_IsNoLicense_AndGraceCheckLeavesIt()
		{
			File.Delete(SharedLicence);
			var manager = NewManager();

			var info = manager.TryGetLicense();
			manager.CheckLicenseGracePeriod();

			Assert.Equal(LicenseStatus.NoLicense, info.Status);
			// Separators are normalized because the returned path may use backslashes.
			Assert.Equal(SharedLicence, info.Path.Replace('\\', Path.DirectorySeparatorChar));
			Assert.False(info.IsGracePeriod);
		}

		[Fact]
		public void TryGetLicense_FileOnTheShare_IsInvalid_AndGetsNoGracePeriodThoughPastExpiry()
		{
			WriteLicence(SharedLicence, "Customer=Acme\nQUJDREVGR0hJSktMTU5PUA==\n");
			try
			{
				var manager = NewManager();

				var info = manager.TryGetLicense();
				manager.CheckLicenseGracePeriod();

				Assert.Equal(LicenseStatus.Invalid, info.Status);
				// An invalid file reports an expiry date already past, yet the grace check still
				// leaves IsGracePeriod false.
				Assert.True(info.ExpirationDate < DateTime.Now);
				Assert.False(info.IsGracePeriod);
			}
			finally
			{
				File.Delete(SharedLicence);
			}
		}
	}
}
