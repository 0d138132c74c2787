/*
 * Holds one license's customer, limits, domains, dates, status and edition as a serializable
 * record; the parameterless constructor gives the no-license, free-edition state.
 */
using System;

namespace BraviDor.Data.Licensing
{
	[Serializable]
	public class LicenseInfo
	{
		public LicenseInfo()
		{
			MaxComputers	= 0;
			Path			= string.Empty;
			Customer		= string.Empty;
			CustomerEmail	= string.Empty;
			// Domains start as null, not an empty array, so readers must check for null.
			LicensedDomains = null;
			// DateTime.MinValue serves as the unset value for both dates.
			CreationDate	= DateTime.MinValue;
			ExpirationDate	= DateTime.MinValue;
			Status			= LicenseStatus.NoLicense;
			MaxUserCount	= 0;
			Edition			= Edition.Free;
			IsExpressLicense = false;
		}

		public LicenseInfo(int maxComputers, string path, string customer, string email, string[] domains,
			DateTime creationDate, DateTime expirationDate, LicenseStatus status, int maxUserCount, Edition edition, bool isExpress)
		{
			MaxComputers	= maxComputers;
			Path			= path;
			Customer		= customer;
			CustomerEmail	= email;
			LicensedDomains = domains;
			CreationDate	= creationDate;
			ExpirationDate	= expirationDate;
			Status			= status;
			IsExpressLicense= isExpress;
			MaxUserCount	= maxUserCount;
			Edition			= edition;
		}

		public int			MaxComputers	{get;set;}
		public string		Path			{get;set;}
		public string		Customer		{get;set;}
		public string		CustomerEmail	{get;set;}
		public string[]		LicensedDomains	{get;set;}
		public DateTime		ExpirationDate	{get;set;}
		public DateTime		CreationDate	{get;set;}
		public LicenseStatus Status			{get;set;}
		/// <summary>
		/// Neither constructor sets this, so it stays false until assigned.
		/// </summary>
		public bool			IsGracePeriod	{get;set;}
		public int			MaxUserCount	{get;set;}
		public Edition		Edition			{get;set;}
		public bool			IsExpressLicense;

		public static LicenseInfo Empty
		{
			// Each access builds a new instance, so changing one never affects later ones.
			get { return new LicenseInfo(); }
		}
	}
}
