using System;
using System.Collections.Generic;
using BraviDor.Data;
using BraviDor.Data.Auditing;
using BraviDor.Data.FileLocking;
using BraviDor.Data.MediaConfig;

namespace BraviDor.UI.Data.Blueprints
{
    /// <summary>
    /// Semantic model of Environment
    /// </summary>
    public interface IUiEnvironment
    {
        /// <summary>
        /// Collection in the Environment.
        /// </summary>
        List<UiCollection> Collections { get; }

        /// <summary>
        /// Layers in the Environments.
        /// </summary>
        List<UiLayer> Layers { get; }

        /// <summary>
        /// Packages in the Environment.
        /// </summary>
        List<UiPackage> Packages { get; }

        /// <summary>
        /// Wraps a data-layer layer in its UI model.
        /// </summary>
        UiLayer NewLayer(BraviDor.Data.Layer layer);

        /// <summary>
        /// Wraps a data-layer package in its UI model.
        /// </summary>
        UiPackage NewPackage(Package package);
    }
}
