namespace Opc
{
    /// <summary>
    /// Lifecycle state of a queued work item.
    /// </summary>
    public enum WorkItemStatus
    {
        /// <summary>
        /// Task is completed
        /// </summary>
        Completed,
        /// <summary>
        /// Task is queued
        /// </summary>
        Queued,
        /// <summary>
        /// Task is executing
        /// </summary>
        Executing,
        /// <summary>
        /// Task aborted
        /// </summary>
        Aborted
    }
}
