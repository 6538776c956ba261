using System;
using System.Threading;
using ZALRELIN.Common;

namespace ZALRELIN.Device
{
    /// <summary>
    /// The work of a task: returns whether it succeeded.
    /// </summary>
    public delegate bool AsyncTaskWorkCallback(AsyncTask task, object userState);

    /// <summary>
    /// Runs its work on a thread-pool thread, or on the scheduler's thread when a scheduler starts
    /// it synchronously, and completes once the work returns or throws.
    /// </summary>
    public class AsyncTask : BaseAsyncTask, ISchedulableAsyncTask
    {
        private readonly AsyncTaskWorkCallback work;
        private readonly object workUserState;
        private IAsyncTaskScheduler scheduler;

        public AsyncTask(AsyncTaskWorkCallback work, object workUserState, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.work = work;
            this.workUserState = workUserState;
        }

        public bool Start()
        {
            return ThreadPool.QueueUserWorkItem(Run);
        }

        public bool AddToSchedule(IAsyncTaskScheduler scheduler)
        {
            if (this.scheduler != null && this.scheduler != scheduler)
            {
                return false;
            }
            this.scheduler = scheduler;
            return true;
        }

        public bool StartByScheduler(IAsyncTaskScheduler scheduler, bool synchronous)
        {
            this.scheduler = scheduler;
            this.synchronous = synchronous;
            if (synchronous)
            {
                Run(null);
                return true;
            }
            return Start();
        }

        protected virtual bool OnWork(object workUserState)
        {
            return work(this, workUserState);
        }

        private void Run(object state)
        {
            bool success = false;
            Exception error = null;
            try
            {
                success = !IsCancelled && OnWork(workUserState);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            DoComplete(success, error);
        }

        /// <summary>
        /// The scheduler hears of the completion after the task's own handler has run.
        /// </summary>
        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            base.OnCompleted(e);
            IAsyncTaskScheduler s = scheduler;
            if (s != null)
            {
                s.OnTaskCompleted(this);
            }
        }
    }
}
