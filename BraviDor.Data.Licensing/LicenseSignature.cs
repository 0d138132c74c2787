/*
 * Reads a file's first three lines as unsigned, signed and trial strings; private constructors
 * allow creation only through FromFile or Empty, which gives empty strings.
 */
using System.IO;

namespace BraviDor.Data.Licensing
{
	public class LicenseSignature
	{
		private LicenseSignature()
		{
			UnsignedString		= string.Empty;
			SignedString		= string.Empty;
			TrialString			= string.Empty;
		}

		public string UnsignedString	{get;private set;}
		public string SignedString		{get;private set;}
		public string TrialString		{get;private set;}

		private LicenseSignature(string path)
		{
            using( TextReader reader = new StreamReader( path ) )
            {
                // ReadLine returns null at end of file, so shorter files leave later strings null.
                UnsignedString	= reader.ReadLine();
                SignedString	= reader.ReadLine();
                TrialString		= reader.ReadLine();
            }
		}

		public static LicenseSignature FromFile(string path)
		{
			return new LicenseSignature(path);
		}

		public static LicenseSignature Empty()
		{
			return new LicenseSignature();
		}
	}
}
