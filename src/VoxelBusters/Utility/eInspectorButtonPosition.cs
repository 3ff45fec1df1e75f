namespace VoxelBusters.Utility
{
	#region Types

	/// <summary>
	/// Position values for rendering inspector button.
	/// </summary>
	public enum eInspectorButtonPosition
	{
		/// <summary>
		/// Only two placements exist; TOP is zero, so it is the default.
		/// </summary>
		TOP,
		BOTTOM
	}

	#endregion
}
