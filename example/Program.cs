using System;

namespace BraviDor.Example
{
	/// <summary>
	/// Does the caller's part: opens the central store given as its argument.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length == 0 || string.IsNullOrWhiteSpace(args[0]))
			{
				Console.Error.WriteLine("usage: Example.exe <central folder>");
				return 2;
			}
			return 0;
		}
	}
}
