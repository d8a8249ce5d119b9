namespace ZALLETIA.Products.Platform.ProgressReporting
{
    /// <summary>
    /// The status of a task reported through a <see cref="TaskReport"/>.
    /// </summary>
    public enum TaskStatus
    {
        None,
        Pending,
        Executing,
        Running,
        Completed,
        Cancelled,
        Error,
        Stopped
    }
}
