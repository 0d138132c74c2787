namespace BraviDor.UI.Data.Blueprints
{
    #region IDeploymentOrder

    /// <summary>
    /// Interface for a single element deployment order.
    /// </summary>
    public interface IDeploymentOrder
    {
        /// <summary>
        /// The task execution order for the collection.
        /// </summary>
        ComputerDeploymentOrder DeploymentOrder { get; set; }
    }

    #endregion

    #region Enums

    /// <summary>
    /// The order that computers in a collection execute the deployment tasks.
    /// At least for now it is available only for collections, and therefore its name is general.
    /// </summary>
    public enum ComputerDeploymentOrder
    {
        /// <summary>
        /// The explicit values keep their meaning if the enum is stored or serialized as a number.
        /// </summary>
        Sequential = 0,
        Parallel = 1,
        /// <summary>
        /// One computer runs the tasks first, then the rest run in parallel.
        /// </summary>
        FirstSequentialRestParallel = 2
    }

    /// <summary>
    /// The status of a deployment of a task sequence.
    /// </summary>
    public enum DeploymentStatus
    {
        /// <summary>
        /// Is pending for execution.
        /// </summary>
        Pending,

        /// <summary>
        /// Irrelevant/Not used
        /// </summary>
        Initializing,

        /// <summary>
        /// Package deployment was initiated.
        /// </summary>
        Initialized,

        /// <summary>
        /// Deployment timed out or something.
        /// </summary>
        Failed,

        /// <summary>
        /// Means that the package deployment, or collection of computers, was canceled.
        /// </summary>
        Canceled,

        /// <summary>
        /// Status is not immediately determinable.
        /// </summary>
        Undetermined,
    }

    #endregion Enums
}
