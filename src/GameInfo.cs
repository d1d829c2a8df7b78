/// <summary>
/// Session-wide flags of the running game.
/// </summary>
public class GameInfo : SingletonMono<GameInfo>
{
	public enum Language
	{
		EN
	}

	public bool playingTutorial;
	public Language gameLanguage = Language.EN;
}
