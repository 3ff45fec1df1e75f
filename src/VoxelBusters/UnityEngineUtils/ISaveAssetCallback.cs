/*
 * Declares a single parameterless void method, OnBeforeSave, for implementing types to provide.
 */
namespace VoxelBusters.UnityEngineUtils
{
	public interface ISaveAssetCallback
	{
		#region Methods
		
		void OnBeforeSave();

		#endregion
	}
}
