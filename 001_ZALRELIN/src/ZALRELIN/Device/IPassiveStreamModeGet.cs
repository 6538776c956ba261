/*
 * Starts an asynchronous get into storage, reporting completion through the handler.
 */
namespace ZALRELIN.Device
{
    public interface IPassiveStreamModeGet
    {
        IAsyncTask Get(IStreamStorage storage, SyncCompletedHandler completed, object userState);
    }
}
