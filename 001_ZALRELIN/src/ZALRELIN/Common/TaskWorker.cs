using ZALRELIN.Common;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Signature for completion notices of asynchronous work.
    /// </summary>
    public delegate void AsyncExecuteCompletedEventHandler(object sender, AsyncExecuteCompletedEventArgs e);
}
