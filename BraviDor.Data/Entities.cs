using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BraviDor.Data.FileLocking;
using BraviDor.Data.Types;
using IOFile = System.IO.File;
using IOPath = System.IO.Path;

namespace BraviDor.Data
{
	[Serializable]
	public class PackageCategory
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public string Name { get; set; }

		public PackageCategory Parent { get; set; }

		public Guid ParentId => Parent?.Id ?? Guid.Empty;
	}

	/// <summary>
	/// A software package; Path is its folder in the central store (config\packages\{Id}), holding
	/// Files, AI (action item files) and icon.png.
	/// </summary>
	[Serializable]
	public class Package : IAMObject, ILockable
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public string Name { get; set; }

		public string Description { get; set; }

		public string Path { get; set; }

		public string IconPath => string.IsNullOrEmpty(Path) ? null : IOPath.Combine(Path, "icon.png");

		public List<Variable> PrivateVariables { get; } = new List<Variable>();

		public PackageCategory PackageCategory { get; set; }

		public MediaRevision MediaRevision { get; set; }

		public List<ActionSet> ActionSets { get; } = new List<ActionSet>();

		/// <summary>
		/// The package's icon.png, or null when it has none.
		/// </summary>
		public Image GetIcon()
		{
			if (IconPath == null || !IOFile.Exists(IconPath)) return null;
			using (var stream = new MemoryStream(IOFile.ReadAllBytes(IconPath)))
			{
				return new Bitmap(Image.FromStream(stream));
			}
		}
	}

	[Serializable]
	public class LayerPackage
	{
		public Package Package { get; set; }

		public int OrderNumber { get; set; }

		public LayerPackage(Package package, int orderNumber)
		{
			Package = package;
			OrderNumber = orderNumber;
		}
	}

	/// <summary>
	/// An ordered set of packages.
	/// </summary>
	[Serializable]
	public class Layer : IAMObject, ILockable
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public string Name { get; set; }

		public List<LayerPackage> Packages { get; } = new List<LayerPackage>();
	}

	[Serializable]
	public class CollectionLayer
	{
		public Layer Layer { get; set; }

		public int ProcessOrderNumber { get; set; }

		public CollectionLayer(Layer layer, int processOrderNumber)
		{
			Layer = layer;
			ProcessOrderNumber = processOrderNumber;
		}
	}

	[Serializable]
	public class CollectionPackage
	{
		public Package Package { get; set; }

		public CollectionPackage(Package package)
		{
			Package = package;
		}
	}

	/// <summary>
	/// A group of computers that gets its layers and packages; it inherits the overrides of its
	/// Parent.
	/// </summary>
	[Serializable]
	public class Collection : IAMObject, ILockable, IOverridesContainer
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public string Name { get; set; }

		public Collection Parent { get; set; }

		public Guid ParentId => Parent?.Id ?? Guid.Empty;

		public List<CollectionLayer> Layers { get; } = new List<CollectionLayer>();

		public List<CollectionPackage> Packages { get; } = new List<CollectionPackage>();

		public List<OverriddenVariable> OverriddenVariables { get; } = new List<OverriddenVariable>();
	}

	[Serializable]
	public class Computer
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public string Name { get; set; }

		public Guid CollectionId { get; set; }

		/// <summary>
		/// The computer's IPv4 address (else its first address) from DNS; empty when the name does not
		/// resolve.
		/// </summary>
		public string GetIpAddress()
		{
			var addresses = Resolve()?.AddressList;
			if (addresses == null || addresses.Length == 0) return string.Empty;
			return (addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses[0]).ToString();
		}

		/// <summary>
		/// The computer's fully qualified name from DNS; empty when the name does not resolve.
		/// </summary>
		public string GetHostName() => Resolve()?.HostName ?? string.Empty;

		private IPHostEntry Resolve()
		{
			try
			{
				return string.IsNullOrEmpty(Name) ? null : Dns.GetHostEntry(Name);
			}
			catch (SocketException)
			{
				return null;
			}
		}
	}

	[Serializable]
	public class Plugin
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public string Name { get; set; }
	}

	[Serializable]
	public class UserTargetedLayer
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public string Name { get; set; }
	}

	/// <summary>
	/// An ordered list of action items of a package (ParentId).
	/// </summary>
	[Serializable]
	public class ActionSet
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public string Name { get; set; }

		public Guid ParentId { get; set; }

		public List<ActionItem> ActionItems { get; } = new List<ActionItem>();

		public object Clone() => ObjectCloner.Clone(this);
	}

	/// <summary>
	/// One step of an action set: an action with its variables and files (under the package's AI
	/// folder).
	/// </summary>
	[Serializable]
	public class ActionItem
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public Guid ActionSetId { get; set; }

		public string Name { get; set; }

		public List<ActionItemVariable> Variables { get; } = new List<ActionItemVariable>();
	}

	/// <summary>
	/// An installation medium in the media library; equal by Id.
	/// </summary>
	[Serializable]
	public class MediaInfo
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public string SoftwareName { get; set; }

		public string Vendor { get; set; }

		public string Version { get; set; }

		public string Language { get; set; }

		public List<MediaRevision> Revisions { get; } = new List<MediaRevision>();

		public override bool Equals(object obj) => obj is MediaInfo other && other.Id == Id;

		public override int GetHashCode() => Id.GetHashCode();
	}

	[Serializable]
	public class MediaRevision
	{
		public Guid MediaId { get; set; }

		public int Revision { get; set; }

		public MediaRevision(Guid mediaId, int revision)
		{
			MediaId = mediaId;
			Revision = revision;
		}
	}
}
