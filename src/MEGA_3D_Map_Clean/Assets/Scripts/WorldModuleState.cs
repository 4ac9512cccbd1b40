/*
 * Successive states of the world module, from cache size error to textures ready.
 */
namespace Terrain_AutoDDS
{
    public enum WorldModuleState
    {
        CacheSizeError,
        ReadyToRequest,
        ThreadsReady,
        ThreadsLaunched,
        WaitingForRequestedData,
        RequestedDataRetrieved,
        TexturesReady
    }
}
