using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace BraviDor.Data
{
	public static class ObjectCloner
	{
		/// <summary>
		/// A deep copy of a [Serializable] object graph; null stays null.
		/// </summary>
		public static object Clone(object source)
		{
			if (source == null) return null;
			using (var stream = new MemoryStream())
			{
				var formatter = new BinaryFormatter();
				formatter.Serialize(stream, source);
				stream.Position = 0;
				return formatter.Deserialize(stream);
			}
		}
	}
}
