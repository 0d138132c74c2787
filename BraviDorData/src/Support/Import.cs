namespace BraviDor.Data.Types.Import
{
	/// <summary>
	/// What an export archive holds, read from its manifest.
	/// </summary>
	public class ImportInfo
	{
	}
}
