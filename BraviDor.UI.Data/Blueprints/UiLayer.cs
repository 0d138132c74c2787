using System;
using System.Collections.Generic;
using System.Linq;
using BraviDor.Data;

namespace BraviDor.UI.Data.Blueprints
{
	/// <summary>
	/// Contains information about a modified layer.
	/// </summary>
	[Serializable]
	public class UiLayer
	{
		#region Properties

		/// <summary>
		/// Gets the environment which is used to look up information.
		/// </summary>
		public IUiEnvironment Environment { get; private set; }

		/// <summary>
		/// Gets or sets the layer defined by the user.
		/// </summary>
		public Layer Layer { get; set; }

		/// <summary>
		/// Gets or sets which packages this layer contains.
		/// </summary>
		public List<UiPackage> Packages { get; set; }

		/// <summary>
		/// Gets which order the packages of this layer are to be processed in.
		/// </summary>
		public OrderNumberDictionary OrderNumbers { get; private set; }

		/// <summary>
		/// Gets or sets if this layer has been saved. A layer can in an import action be saved without completing the import. It could as an example
		/// not get removing actions if a removal causes an error. The local installation is rolled back but not the changes in the central environment.
		/// </summary>
		public bool IsSaved { get; set; }

		#endregion

		#region Constructors

		/// <summary>
		/// The defaults give an unsaved layer with no packages.
		/// </summary>
		private UiLayer()
		{
			Packages = new List<UiPackage>();
			OrderNumbers = new OrderNumberDictionary();
		}

		private UiLayer(IUiEnvironment environment) : this()
		{
			Environment = environment;
		}

		/// <summary>
		/// Creates a new instance of a UiLayer.
		/// </summary>
		public UiLayer(IUiEnvironment environment, Layer layer) : this(environment)
		{
			LoadLayer(layer);
		}

		#endregion

		#region Methods

		private void LoadLayer(Layer layer)
		{
			// Packages are detached before cloning, the same way collections handle their layers.
			// The clone starts empty and is filled in Save.
			List<LayerPackage> lps = new List<LayerPackage>(layer.Packages);
			layer.Packages.Clear();
			Layer = (Layer) ObjectCloner.Clone(layer);
			layer.Packages.AddRange(lps);

			foreach (LayerPackage lp in lps)
			{
				// Package order is keyed by this layer's Id.
				UiPackage package = Environment.NewPackage(lp.Package);
				package.OrderNumbers.Set(Layer.Id, lp.OrderNumber);
				Packages.Add(package);
			}
		}

		/// <summary>
		/// Gets all the global variables of this layer.
		/// </summary>
		/// <returns></returns>
		public List<UiVariable> GetGlobalVariables()
		{
			List<UiVariable> retVal = new List<UiVariable>();
			foreach (UiPackage package in Packages)
			{
				retVal.AddRange(package.GlobalVariables);
			}

			return retVal;
		}

		/// <summary>
		/// Gets the packages of this layer ordered to be processed.
		/// </summary>
		/// <returns></returns>
		public List<UiPackage> GetPackages()
		{
			return Packages.OrderBy(p => p.OrderNumbers.Get(Layer.Id)).ToList();
		}

		/// <summary>
		/// Saves the layer to central syningen.
		/// </summary>
		public void Save()
		{
			// IsSaved makes Save run only once. This matters because a layer shared by several
			// collections is reached from each of them.
			if(IsSaved) { return; }

			CheckIfLayerNameExistsInEnvironment();

			// Appends the links to the clone. This is protected from running twice only by the
			// IsSaved guard.
			Layer.Packages.AddRange(Packages.Select(p=>new LayerPackage(p.Package, p.OrderNumbers.Get(Layer.Id))));
			UIDataController.Controller.Manager.InsertLayer(Layer);

			foreach (UiPackage uiPackage in Packages)
			{
				uiPackage.Save();
			}

			IsSaved = true;
		}

		/// <summary>
		/// Uses the same "(n)" numbering as UiCollection. For example, "Base (4)" becomes "Base
		/// (5)" and "Base" becomes "Base (1)".
		/// </summary>
		private void CheckIfLayerNameExistsInEnvironment()
		{
			List<Layer> layers = UIDataController.Controller.Environment.Layers.OrderBy(n => n.Name).ToList();

			foreach (Layer lay in layers)
			{
				if ((Layer.Name == lay.Name) && (Layer.Id != lay.Id))
				{
					int number = 1;

					string[] bits = lay.Name.Split('(', ')');

					if (bits.Count() > 1 && int.TryParse(bits.Take(bits.Count() - 1).ToArray().Last(), out int num))
					{
						string temp = String.Join("", bits.Take(bits.Count() - 2).ToArray());
						number += num;
						Layer.Name = temp.TrimEnd(new char[0]);
					}


					Layer.Name = string.Format("{0} ({1})", Layer.Name, number);
				}
			}
		}

		#endregion
	}
}
