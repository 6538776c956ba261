/*
 * Starts an asynchronous put from a source, reporting completion through the handler.
 */
namespace ZALRELIN.Device
{
    public interface IPullStreamModePut
    {
        IAsyncTask Put(IStreamSource source, SyncCompletedHandler completed, object userState);
    }
}
