/*
 * Maps the environment's objects to XML files under {AMFileShare}\{EnvironmentId}\config and back.
 * LoadAll and LoadFile read files in path order and record files that fail to parse in
 * CorruptedXmlFiles, so one bad file does not stop a load. SaveFile and DeleteFile write or remove
 * a single file. ValueToXml and ValueFromXml carry a value of any type as a Type attribute plus
 * the XmlSerializer output; variables and filters store their Value this way. Filters are kept one
 * file per filter in config\filters\{componentId}, each naming its variable by VariableId, and
 * AttachFilters and SaveFilters rebuild that link.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using BraviDor.Data.ErrorHandling;
using IOFile = System.IO.File;

namespace BraviDor.Data
{
	/// <summary>
	/// The XML form of the store: one file per object, values written by XmlSerializer.
	/// </summary>
	public partial class DataManager
	{
		/// <summary>
		/// {AMFileShare}\{EnvironmentId}\config
		/// </summary>
		private string ConfigPath => Path.Combine(AMFileShare, EnvironmentId.ToString(), "config");

		private string ConfigFolder(string name) => Path.Combine(ConfigPath, name);

		private string PackagePath(Guid packageId) => Path.Combine(ConfigPath, "packages", packageId.ToString());

		/// <summary>
		/// Loads the XML files of a folder; one that does not parse is skipped and listed in
		/// CorruptedXmlFiles.
		/// </summary>
		private IEnumerable<XElement> LoadAll(string folder, string pattern = "*.xml")
		{
			if (!Directory.Exists(folder)) return Enumerable.Empty<XElement>();
			// Sorting by path keeps the order stable between calls, and ToList parses every file
			// at once, so corrupted files are recorded only once.
			return Directory.GetFiles(folder, pattern).OrderBy(f => f).Select(LoadFile).Where(e => e != null).ToList();
		}

		private XElement LoadFile(string path)
		{
			if (!IOFile.Exists(path)) return null;
			try
			{
				return XElement.Load(path);
			}
			catch (XmlException exception)
			{
				// Only parse errors are caught here; I/O errors still reach the caller.
				CorruptedXmlFiles.Add(new CorruptedXml { Path = path, Message = exception.Message });
				return null;
			}
		}

		private static void SaveFile(string folder, string fileName, XElement element)
		{
			// Missing folders are created first, so the first save into a new folder does not
			// fail.
			Directory.CreateDirectory(folder);
			element.Save(Path.Combine(folder, fileName));
		}

		private static void DeleteFile(string folder, string fileName)
		{
			var path = Path.Combine(folder, fileName);
			if (IOFile.Exists(path)) IOFile.Delete(path);
		}

		/// <summary>
		/// A missing or malformed attribute gives Guid.Empty instead of throwing.
		/// </summary>
		private static Guid ReadGuid(XElement element, string name) => Guid.TryParse((string)element.Attribute(name), out var id) ? id : Guid.Empty;

		/// <summary>
		/// A bare full name passed to Type.GetType is looked up only in the calling assembly and
		/// mscorlib, so the lookup falls back to DataManager's assembly; a name found in neither
		/// gives null.
		/// </summary>
		private static Type ResolveType(string name) => string.IsNullOrEmpty(name) ? null : Type.GetType(name) ?? typeof(DataManager).Assembly.GetType(name);

		/// <summary>
		/// A value as an element named elementName with its type; null writes no value.
		/// </summary>
		private static XElement ValueToXml(string elementName, object value)
		{
			var element = new XElement(elementName);
			// A null value leaves the element with no Type attribute, which ValueFromXml reads
			// back as null.
			if (value == null) return element;
			element.SetAttributeValue("Type", value.GetType().FullName);
			var document = new XDocument();
			// The writer must be disposed before document.Root is read, because the serialized
			// content is only complete after the writer is closed.
			using (var writer = document.CreateWriter())
			{
				new XmlSerializer(value.GetType()).Serialize(writer, value);
			}
			element.Add(document.Root);
			return element;
		}

		private static object ValueFromXml(XElement element)
		{
			var type = ResolveType((string)element?.Attribute("Type"));
			// The first child element is the serialized value that ValueToXml added.
			var content = element?.Elements().FirstOrDefault();
			if (type == null || content == null) return null;
			using (var reader = content.CreateReader())
			{
				return new XmlSerializer(type).Deserialize(reader);
			}
		}

		private static XElement VariableToXml(Variable variable)
		{
			return new XElement("Variable",
				new XAttribute("Id", variable.Id),
				new XAttribute("ParentId", variable.ParentId),
				new XAttribute("Name", variable.Name ?? string.Empty),
				new XAttribute("FriendlyName", variable.FriendlyName ?? string.Empty),
				new XAttribute("Description", variable.Description ?? string.Empty),
				new XAttribute("Group", variable.VariableDisplayGroup ?? string.Empty),
				new XAttribute("Order", variable.DisplayOrderNumber),
				new XAttribute("VariableType", variable.Type?.FullName ?? string.Empty),
				new XAttribute("IsGlobal", variable.VariableScope?.IsGlobal ?? false),
				new XAttribute("CategoryId", variable.ConfigurationCategory?.Id ?? Guid.Empty),
				ValueToXml("Value", variable.Value));
		}

		/// <summary>
		/// Reads a variable into a new T (Variable, OverriddenVariable or ActionItemVariable).
		/// </summary>
		private T VariableFromXml<T>(XElement element) where T : Variable, new()
		{
			// The category id is read once here, not inside the lookup below.
			var categoryId = ReadGuid(element, "CategoryId");
			// ConfigurationCategory is found in Environment.ConfigurationCategories, so categories
			// must be loaded before variables; an unknown id gives null.
			return new T
			{
				Id = ReadGuid(element, "Id"),
				ParentId = ReadGuid(element, "ParentId"),
				Name = (string)element.Attribute("Name"),
				FriendlyName = (string)element.Attribute("FriendlyName"),
				Description = (string)element.Attribute("Description"),
				VariableDisplayGroup = (string)element.Attribute("Group"),
				DisplayOrderNumber = (int?)element.Attribute("Order") ?? 0,
				Type = ResolveType((string)element.Attribute("VariableType")),
				VariableScope = new VariableScope { IsGlobal = (bool?)element.Attribute("IsGlobal") ?? false },
				ConfigurationCategory = Environment.ConfigurationCategories.FirstOrDefault(c => c.Id == categoryId),
				VariableValue = new VariableValue { Value = ValueFromXml(element.Element("Value")) }
			};
		}

		private static XElement FilterToXml(VariableFilter filter)
		{
			return new XElement("VariableFilter",
				new XAttribute("Id", filter.Id),
				new XAttribute("VariableId", filter.Variable?.Id ?? Guid.Empty),
				new XAttribute("FilterExpression", filter.FilterExpression ?? string.Empty),
				new XAttribute("Priority", filter.Priority),
				ValueToXml("Value", filter.Value));
		}

		/// <summary>
		/// The filters stored for the component (config\filters\{componentId}), each with the id of its
		/// variable.
		/// </summary>
		private List<KeyValuePair<Guid, VariableFilter>> ReadFilters(Guid componentId)
		{
			// Filters are sorted by priority, so files with priorities 2 and 1 come back as 1 then
			// 2. OrderBy is stable, so equal priorities keep file order.
			return LoadAll(Path.Combine(ConfigFolder("filters"), componentId.ToString()))
				.Select(e => new KeyValuePair<Guid, VariableFilter>(ReadGuid(e, "VariableId"), new VariableFilter
				{
					Id = ReadGuid(e, "Id"),
					FilterExpression = (string)e.Attribute("FilterExpression"),
					Priority = (int?)e.Attribute("Priority") ?? 0,
					Value = ValueFromXml(e.Element("Value"))
				}))
				.OrderBy(f => f.Value.Priority)
				.ToList();
		}

		/// <summary>
		/// Gives each variable the stored filters of its component.
		/// </summary>
		private void AttachFilters(Guid componentId, IEnumerable<Variable> variables)
		{
			var filters = ReadFilters(componentId);
			foreach (var variable in variables)
			{
				// Stored filters whose VariableId matches none of the given variables are left
				// out.
				variable.VariableFilters = filters.Where(f => f.Key == variable.Id).Select(f => f.Value).ToList();
				// The back-reference is set so that a later save writes the right VariableId.
				variable.VariableFilters.ForEach(f => f.Variable = variable);
			}
		}

		/// <summary>
		/// Replaces the stored filters of the variables of a component with their current filters.
		/// </summary>
		private void SaveFilters(Guid componentId, IEnumerable<Variable> variables)
		{
			var folder = Path.Combine(ConfigFolder("filters"), componentId.ToString());
			foreach (var variable in variables)
			{
				// Only files of variables in the list are removed; filters of other variables
				// stay. A filter that is still current is deleted here and then written again
				// below.
				foreach (var stored in ReadFilters(componentId).Where(f => f.Key == variable.Id))
				{
					DeleteFile(folder, $"{stored.Value.Id}.xml");
				}
				foreach (var filter in variable.VariableFilters)
				{
					// The link is set before writing, so FilterToXml stores this variable's id
					// even for a newly added filter.
					filter.Variable = variable;
					SaveFile(folder, $"{filter.Id}.xml", FilterToXml(filter));
				}
			}
		}
	}
}
