using System;
using System.IO;
using System.Xml.Linq;
using IOFile = System.IO.File;

namespace BraviDor.Data.MediaConfig
{
	/// <summary>
	/// Finds the media library: the folder named by {central}\MediaConfig.xml
	/// (&lt;MediaConfig&gt;&lt;MediaPath&gt;folder&lt;/MediaPath&gt;&lt;/MediaConfig&gt;), or {central}\Media
	/// while there is no such file.
	/// </summary>
	public class MediaPathResolver
	{
		private readonly string centralPath;

		public MediaPathResolver(string centralPath)
		{
			this.centralPath = centralPath;
		}

		/// <summary>
		/// {central}\MediaConfig.xml
		/// </summary>
		public string ConfigurationXmlPath => Path.Combine(centralPath, "MediaConfig.xml");

		/// <summary>
		/// The library folder, read from the configuration file each time, so that a change made
		/// through any manager on the store is seen.
		/// </summary>
		public string MediaPath
		{
			get
			{
				var mediaPath = IOFile.Exists(ConfigurationXmlPath) ? (string)XElement.Load(ConfigurationXmlPath).Element("MediaPath") : null;
				return string.IsNullOrEmpty(mediaPath) ? Path.Combine(centralPath, "Media") : mediaPath;
			}
		}

		/// <summary>
		/// Writes the configuration file with the new library folder; the media already in the old
		/// folder stay there.
		/// </summary>
		public void ChangeMediaPath(string mediaPath)
		{
			new XElement("MediaConfig", new XElement("MediaPath", mediaPath)).Save(ConfigurationXmlPath);
		}

		/// <summary>
		/// {media}\{mediaId}: its Media.xml and one folder per revision, named by its number.
		/// </summary>
		public string GetImportedMediaDirectoryPath(Guid mediaId) => Path.Combine(MediaPath, mediaId.ToString());
	}
}
