namespace ZALRELIN.Device
{
    /// <summary>
    /// Runs queued tasks; each task reports here when it completes.
    /// </summary>
    public interface IAsyncTaskScheduler
    {
        void OnTaskCompleted(ISchedulableAsyncTask task);
    }
}
