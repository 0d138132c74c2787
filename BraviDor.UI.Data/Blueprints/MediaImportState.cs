using BraviDor.Data;
using BraviDor.Data.MediaConfig;

namespace BraviDor.UI.Data.Blueprints
{
    /// <summary>
    /// Flag states for the process of importing media for an environment.
    /// </summary>
    public enum MediaImportState
    {
        /// <summary>
        /// Document requires this media, but no media is currently assigned.
        /// </summary>
        Missing = 0,

        /// <summary>
        /// Media is selected for import, but is not yet imported.
        /// </summary>
        Assigned,

        /// <summary>
        /// Media is already imported in the environment.
        /// </summary>
        Imported,

        /// <summary>
        /// Media already exists in the environment and is copied to the blueprint.
        /// </summary>
        ExistsInEnvironment,

        /// <summary>
        /// Media exists in the blueprint from when it was prepared.
        /// </summary>
        ExistsInBlueprint,

        /// <summary>
        /// Media is missing in the environment, but exists in the blueprint.
        /// </summary>
        MissingButExistsInBlueprint
    }
}
