using System;
using System.ComponentModel;
using System.Threading;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Completion, cancellation and waiting shared by the library's tasks. A task completes once:
    /// DoComplete records the outcome, runs OnCompleted (which calls the completion handler) and
    /// then releases WaitDone.
    /// </summary>
    public abstract class BaseAsyncTask : IAsyncTask, IDisposable
    {
        private readonly SyncCompletedHandler completed;
        private readonly object userState;
        private readonly ManualResetEvent done = new ManualResetEvent(false);
        private int completing;
        private volatile bool isCompleted;
        private volatile bool isCancelled;
        private bool success;
        private Exception error;
        private string errorText;

        /// <summary>
        /// Set by the subclass when it starts: true when the caller's thread runs the work.
        /// </summary>
        protected bool synchronous;

        /// <summary>
        /// Reports progress in percent while the task runs.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        protected BaseAsyncTask(SyncCompletedHandler completed, object userState)
        {
            this.completed = completed;
            this.userState = userState;
        }

        public bool Synchronous
        {
            get { return synchronous; }
        }

        public bool IsCompleted
        {
            get { return isCompleted; }
        }

        public bool IsCancelled
        {
            get { return isCancelled; }
        }

        public object AsyncState
        {
            get { return userState; }
        }

        public Exception Error
        {
            get { return error; }
        }

        public string ErrorText
        {
            get { return errorText; }
            protected set { errorText = value; }
        }

        /// <summary>
        /// Whether the work succeeded; false until the task completes.
        /// </summary>
        public virtual object Result
        {
            get { return success; }
        }

        /// <summary>
        /// Asks the work to stop; it completes as cancelled when it notices.
        /// </summary>
        public virtual void Cancel()
        {
            isCancelled = true;
        }

        public virtual bool WaitDone(int millisecondsTimeout)
        {
            return done.WaitOne(millisecondsTimeout);
        }

        protected void OnProgress(int percent)
        {
            ProgressChangedEventHandler handler = ProgressChanged;
            if (handler != null)
            {
                handler(this, new ProgressChangedEventArgs(percent, userState));
            }
        }

        /// <summary>
        /// Only the first call completes the task; later calls do nothing.
        /// </summary>
        protected void DoComplete(bool success, Exception error)
        {
            if (Interlocked.Exchange(ref completing, 1) != 0)
            {
                return;
            }
            this.success = success;
            this.error = error;
            isCompleted = true;
            try
            {
                OnCompleted(new SyncCompletedEventArgs(error, isCancelled, userState, Result));
            }
            finally
            {
                done.Set();
            }
        }

        protected virtual void OnCompleted(SyncCompletedEventArgs e)
        {
            SyncCompletedHandler handler = completed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                done.Close();
            }
        }
    }
}
