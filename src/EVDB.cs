/// <summary>
/// Names of the game events passed to GateKeeper.
/// </summary>
public static class EVDB
{
	public const string TILE_ADDED = "TILE_ADDED";
	public const string WORD_SUBMITTED = "WORD_SUBMITTED";
}
