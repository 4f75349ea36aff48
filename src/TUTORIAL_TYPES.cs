/// <summary>
/// A level's "help" number: the tutorial it runs (0 is none; 4 has no steps, 5 is the timer help
/// and 6 the boosts help).
/// </summary>
public enum TUTORIAL_TYPES
{
	WORD_ATTACK = 1,
	PARAH_LLNCHER = 2,
	STORM = 3,
	JELLY = 7,
	STONE = 8,
	JELLY_BOMB = 9,
	TOY = 10,
	ICE = 11,
	SPACE_BLOCKERS = 12,
}
