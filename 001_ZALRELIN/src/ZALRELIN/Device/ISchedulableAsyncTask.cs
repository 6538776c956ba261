namespace ZALRELIN.Device
{
    /// <summary>
    /// A task that a scheduler queues and starts; it reports its completion to that scheduler.
    /// </summary>
    public interface ISchedulableAsyncTask : IAsyncTask
    {
        /// <summary>
        /// Returns false when the task belongs to another scheduler.
        /// </summary>
        bool AddToSchedule(IAsyncTaskScheduler scheduler);
        /// <summary>
        /// Starts the task; a synchronous start runs it on the calling thread.
        /// </summary>
        bool StartByScheduler(IAsyncTaskScheduler scheduler, bool synchronous);
    }
}
