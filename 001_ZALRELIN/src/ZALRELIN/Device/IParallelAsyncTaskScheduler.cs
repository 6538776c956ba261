namespace ZALRELIN.Device
{
    /// <summary>
    /// A scheduler that runs several tasks at once.
    /// </summary>
    public interface IParallelAsyncTaskScheduler : IAsyncTaskScheduler
    {
    }
}
