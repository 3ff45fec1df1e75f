/*
 * Lists token kinds: curly and square brackets, colon, comma, string, number, whitespace, true,
 * false and null, with NONE last.
 */
namespace VoxelBusters.Utility
{
	#region Public enums
	
	public enum eJSONToken
	{
		CURLY_OPEN,
		CURLY_CLOSE,

		SQUARED_OPEN,
		SQUARED_CLOSE,
		
		COLON,
		COMMA,
		
		STRING,
		
		NUMBER,
		WHITE_SPACE,
		
		TRUE,
		FALSE,
		NULL,

		NONE
	}

	#endregion
}
