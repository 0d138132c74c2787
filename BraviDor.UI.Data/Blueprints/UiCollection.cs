using System;
using System.Collections.Generic;
using System.Linq;
using BraviDor.Data;

namespace BraviDor.UI.Data.Blueprints
{
	/// <summary>
	/// Contains information about a modified collection.
	/// </summary>
	[Serializable]
	public class UiCollection : IDeploymentOrder
	{
		#region Private fields

		/// <summary>
		/// Not serialized, so a deserialized copy rebuilds this list from
		/// Collection.OverriddenVariables on first access, and any earlier edits are lost.
		/// </summary>
		[NonSerialized]
		private List<UiVariable> _overriddenUiVariables;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the environment which is used to look up information.
		/// </summary>
		private IUiEnvironment Environment { get; set; }

		/// <summary>
		/// Gets or sets the collection defined by the user.
		/// </summary>
		public Collection Collection { get; set; }

		/// <summary>
		/// Gets or sets the order number of this collection.
		/// </summary>
		public int OrderNumber { get; set; }

		/// <summary>
		/// Gets the id of this collection.
		/// </summary>
		public Guid Id { get { return Collection.Id; } }

		/// <summary>
		/// Gets the name of this collection.
		/// </summary>
		public string Name { get { return Collection.Name; } }

		/// <summary>
		/// Gets or sets which layers this collection contains.
		/// </summary>
		public List<UiLayer> Layers { get; set; }

		/// <summary>
		/// Gets or sets which computers this collection contains.
		/// </summary>
		public List<UiComputer> Computers { get; set; }

		/// <summary>
		/// Gets or sets the name of what collections are linked from this collection.
		/// </summary>
		public string CollectionHierarchy { get; set; }

		/// <summary>
		/// Gets or sets in what order to process the computers when deploying.
		/// </summary>
		public ComputerDeploymentOrder DeploymentOrder { get; set; }

		/// <summary>
		/// Gets the overridden variables in an action item. Is used in the Import window for preconditions and follow ups.
		/// </summary>
		public List<UiVariable> OverriddenVariables
		{
			get
			{
				// Built once and then reused, so edits made to the returned UiVariables are what
				// Save writes back.
				if (_overriddenUiVariables == null)
				{
					_overriddenUiVariables = Collection.OverriddenVariables.Select(ov => new UiVariable(ov)).ToList();
				}

				return _overriddenUiVariables;
			}
		}

		/// <summary>
		/// Gets if this collection has been processed.
		/// </summary>
		public bool IsProcessed
		{
			// A null list counts as not processed. An empty list counts as processed, because All
			// returns true on an empty sequence.
			get { return Computers != null && Computers.All(pc => pc.IsProcessed); }
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Defaults: no layers, no computers, sequential deployment and an empty hierarchy string.
		/// </summary>
		private UiCollection()
		{
			Layers = new List<UiLayer>();
			Computers = new List<UiComputer>();
			DeploymentOrder = ComputerDeploymentOrder.Sequential;
			CollectionHierarchy = string.Empty;
		}

		private UiCollection(IUiEnvironment environment) : this()
		{
			Environment = environment;
		}

		/// <summary>
		/// Creates a new instance of a UiCollection.
		/// </summary>
		public UiCollection(IUiEnvironment environment, Collection collection) : this(environment)
		{
			LoadCollection(collection);
		}

		#endregion

		#region Methods

		/// <summary>
		/// The layers are detached before cloning so the copy starts with an empty Layers list.
		/// They are put back afterwards, leaving the caller's collection unchanged. Save fills the
		/// copy's Layers from the UiLayers.
		/// </summary>
		private void LoadCollection(Collection collection)
		{
			List<CollectionLayer> layers = new List<CollectionLayer>(collection.Layers);
			collection.Layers.Clear();
			Collection = (Collection) ObjectCloner.Clone(collection);
			collection.Layers.AddRange(layers);

			foreach (CollectionLayer cLayer in layers)
			{
				// Each layer keeps its process order under this collection's Id, so one UiLayer
				// can hold different orders for different collections.
				UiLayer layer = Environment.NewLayer(cLayer.Layer);
				layer.OrderNumbers.Set(Id, cLayer.ProcessOrderNumber);
				Layers.Add(layer);
			}
		}

		/// <summary>
		/// Gets the global variables contained in this collection.
		/// </summary>
		/// <returns></returns>
		public List<UiVariable> GetGlobalVariables()
		{
			List<UiVariable> retVal = new List<UiVariable>();
			foreach (UiLayer layer in Layers)
			{
				retVal.AddRange(layer.GetGlobalVariables());
			}

			return retVal;
		}

		/// <summary>
		/// Gets the layers of this collection, ordered to be processed.
		/// </summary>
		/// <returns></returns>
		public List<UiLayer> GetLayers()
		{
			// Layers with equal order numbers keep their list order, because OrderBy is stable.
			return Layers.OrderBy(l => l.OrderNumbers.Get(Id)).ToList();
		}

		public void AddVariableOverride(IVariable variable)
		{
			// A variable counts as already overridden only when both Id and ParentId match, so the
			// same variable under another parent gets its own override.
			if (Collection.OverriddenVariables.FirstOrDefault(ov => ov.Id == variable.Id && ov.ParentId == variable.ParentId) == null)
			{
				Collection.OverriddenVariables.Add(new OverriddenVariable(variable));
			}
		}

		/// <summary>
		/// Saves the collection to central syningen.
		/// </summary>
		public void Save()
		{
			// Renaming has to happen before InsertCollection, otherwise the duplicate name is
			// stored.
			CheckIfCollectionNameExistsInEnvironment();

			// The copy's Layers list was left empty at load and is filled only here. A second Save
			// would append the same links again.
			Collection.Layers.AddRange(Layers.Select(l => new CollectionLayer(l.Layer, l.OrderNumbers.Get(Id))));
			List<OverriddenVariable> overrides = OverriddenVariables.Select(uiV => uiV.Variable).Cast<OverriddenVariable>().ToList();
			Collection.OverriddenVariables.RemoveAll(ov => overrides.Any(o => o.Id == ov.Id && o.ParentId == ov.ParentId));
			Collection.OverriddenVariables.AddRange(overrides);
			UIDataController.Controller.Manager.InsertCollection(Collection);

			foreach (UiLayer uiLayer in Layers)
			{
				uiLayer.Save();
			}

			foreach (UiComputer uiComputer in Computers)
			{
				// Computers are linked to this collection before being saved, so each stored
				// computer points at it.
				uiComputer.Computer.CollectionId = Id;
				uiComputer.Save();
			}
		}

		/// <summary>
		/// Renames this collection when another collection with a different Id has the same name.
		/// Example: matching "Web" gives "Web (1)". Matching "Web (2)" splits into "Web ", "2", "",
		/// so the result is "Web (3)".
		/// </summary>
		private void CheckIfCollectionNameExistsInEnvironment()
		{
			// The list is sorted by name and the scan continues after a rename, so a new name that
			// clashes with a later entry is bumped again.
			List<Collection> collections = UIDataController.Controller.Environment.Collections.OrderBy(n => n.Name).ToList();

			foreach (Collection col in collections)
			{
				if ((Collection.Name == col.Name) && (Collection.Id != col.Id))
				{
					int number = 1;

					string[] bits = col.Name.Split('(', ')');

					if (bits.Count() > 1 && int.TryParse(bits.Take(bits.Count() - 1).ToArray().Last(), out int num))
					{
						string temp = String.Join("", bits.Take(bits.Count() - 2).ToArray());
						number += num;
						// TrimEnd with an empty array trims whitespace, which removes the space
						// before the bracket.
						Collection.Name = temp.TrimEnd(new char[0]);
					}


					Collection.Name = string.Format("{0} ({1})", Collection.Name, number);
				}
			}
		}

		#endregion

		public override string ToString()
		{
			return string.Format("{0}: Layers: {1}, Deployment: {2}, Id: {3}.", Name, Layers.Count, DeploymentOrder, Id);
		}
	}
}
