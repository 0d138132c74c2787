/*
 * Builds DataManager instances for the central path and a chosen environment, and works out which
 * environments come next in the DTAP chain holding the current environment. GetNextEnvironmentList
 * looks up that chain, stores the next environment type in NextEnvironmentType and returns the
 * chain's environments of that type.
 */
namespace BraviDor.UI.Data.Dtap
{
    using BraviDor.Data;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Environment = BraviDor.Data.Environment;

    public class DtapDataManager
    {
        private readonly EnvironmentDataManager _environmentDataManager;
        #region Constructor
        public DtapDataManager()
        {
            this._environmentDataManager = new EnvironmentDataManager();
        }
        #endregion Constructor
        
        #region Getters & Setters
        public EnvironmentType NextEnvironmentType { get; set; }

        public DataManager CreateNewDataManagerInstance()
        {
            return new DataManager(UIDataController.Controller.Manager.GetCentralPath(), UIDataController.Controller.Environment.Id);
        }

        public DataManager CreateNewDataManagerInstance(Guid environmentId)
        {
            return new DataManager(UIDataController.Controller.Manager.GetCentralPath(), environmentId);
        }

        public Environment GetClonedCurrentEnvironment()
        {
            return this.CreateNewDataManagerInstance().Environment;
        }

        public DtapChain GetDtapChain(Guid environmentId)
        {
            // Returns the first chain whose Environments contain the id, or null when no chain
            // does.
            return this._environmentDataManager.DtapChains.FirstOrDefault(dtapChain => dtapChain.Environments.FirstOrDefault(c => c.Id == environmentId) != null);
        }

        public List<Environment> GetNextEnvironmentList()
        {
            var nextEnvironments = new List<Environment>();

            var currentEnvironment = UIDataController.Controller.Environment;
            var dtapChain = this.GetDtapChain(currentEnvironment.Id);
            // With no chain, the list is empty and NextEnvironmentType keeps its earlier value.
            if (dtapChain != null)
            {

                // Find next EnvironmentType
                var nextEnvironmentType = ((EnvironmentType[])Enum.GetValues(typeof(EnvironmentType))).FirstOrDefault(e => e > currentEnvironment.Type && dtapChain.Environments.FirstOrDefault(env => env.Type == e) != null);
                NextEnvironmentType = nextEnvironmentType;
                // If no higher type was found, the default value fails this test when the current
                // type is zero or more, so the list stays empty.
                if (currentEnvironment.Type < nextEnvironmentType)
                {
                    nextEnvironments.AddRange(dtapChain.Environments.Where(e => e.Type == nextEnvironmentType));
                }
            }

            return nextEnvironments;
        }
        #endregion Getters & Setters
    }
}
