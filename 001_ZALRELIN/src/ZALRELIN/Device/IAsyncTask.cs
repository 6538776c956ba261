using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A unit of work that runs in the background and completes once.
    /// </summary>
    public interface IAsyncTask
    {
        bool IsCompleted { get; }
        bool IsCancelled { get; }
        Exception Error { get; }
        object Result { get; }
        object AsyncState { get; }
        void Cancel();
        /// <summary>
        /// Waits for completion; -1 waits for ever. Returns whether the task completed in time.
        /// </summary>
        bool WaitDone(int millisecondsTimeout);
    }
}
