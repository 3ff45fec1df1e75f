namespace VoxelBusters.NativePlugins.Internal
{
	public enum eSocialServiceType
	{
		/// <summary>
		/// TWITTER is pinned to zero, making FB one and ALL two.
		/// </summary>
		TWITTER = 0,	// iOS (6+), Android, WP
		FB,				// Android, iOS (6+)
		ALL				// iOS (6+)
	}
}
