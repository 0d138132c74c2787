using System;
using System.Collections.Generic;

namespace BraviDor.Data.Types
{
	/// <summary>
	/// An object of an environment that can be tracked, locked and copied by its id.
	/// </summary>
	public interface IAMObject
	{
		Guid Id { get; }

		string Name { get; }
	}

	/// <summary>
	/// A value that knows its own default.
	/// </summary>
	public interface IDefaultable
	{
		void DefaultValue();

		bool IsDefault();
	}

	/// <summary>
	/// A file variable value; ExtensionFilter limits which files may be chosen (for example "*.msi").
	/// </summary>
	[Serializable]
	public class File : IDefaultable
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public string Path { get; set; }

		public string ExtensionFilter { get; set; }

		public void DefaultValue() => Path = string.Empty;

		public bool IsDefault() => string.IsNullOrEmpty(Path);
	}

	[Serializable]
	public class Folder : IDefaultable
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public string Path { get; set; }

		public void DefaultValue() => Path = string.Empty;

		public bool IsDefault() => string.IsNullOrEmpty(Path);
	}

	/// <summary>
	/// A choice of one value out of PossibleValues.
	/// </summary>
	[Serializable]
	public class List : IDefaultable
	{
		public List<string> PossibleValues { get; } = new List<string>();

		public string Value { get; set; }

		public void DefaultValue() => Value = null;

		public bool IsDefault() => string.IsNullOrEmpty(Value);
	}

	/// <summary>
	/// A file copied into the central store (config\files\{Id}); Path is the stored file.
	/// </summary>
	[Serializable]
	public class ImportedFile : File
	{
	}

	/// <summary>
	/// A folder copied into the central store (config\files\{Id}); Path is the stored folder.
	/// </summary>
	[Serializable]
	public class ImportedFolder : Folder
	{
	}

	/// <summary>
	/// A user name (DOMAIN\user or user) and its password.
	/// </summary>
	[Serializable]
	public class Credentials
	{
		public string UserName { get; set; }

		public string Password { get; set; }
	}
}
