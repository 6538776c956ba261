using System;
using System.ComponentModel;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Signature for completion notices of asynchronous tasks.
    /// </summary>
    public delegate void SyncCompletedHandler(object sender, SyncCompletedEventArgs e);

    public class SyncCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object result;

        public SyncCompletedEventArgs(Exception error, bool cancelled, object userState, object result)
            : base(error, cancelled, userState)
        {
            this.result = result;
        }

        public object Result
        {
            get
            {
                // Throws the stored error, or InvalidOperationException if cancelled, instead of
                // returning the result.
                RaiseExceptionIfNecessary();
                return result;
            }
        }
    }
}
