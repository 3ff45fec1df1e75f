/*
 * Lets any implementing type expose an AssetStoreProduct through one read-only property.
 */
namespace VoxelBusters.UASUtils
{
    public interface IAssetStoreProduct
    {
        AssetStoreProduct           AssetStoreProduct { get; }
    }
}
