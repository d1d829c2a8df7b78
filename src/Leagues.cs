/// <summary>
/// The main player's league (by crowns) and its change: the last battle's, or, before any battle
/// this session, the change since the league last shown (kept in SaveSys), as when the player was
/// attacked while away.
/// </summary>
public class Leagues
{
	private const string LEAGUE_KEY = "CURRENT_LEAGUE";

	private LeaguesModel before;
	private LeaguesModel after;

	public LeaguesModel getCurrent()
	{
		return LeaguesModel.getByCrowns(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns());
	}

	public LeaguesModel getAfterBattle()
	{
		return after ?? getCurrent();
	}

	/// <summary>
	/// At the end of a battle, before the player's crowns change.
	/// </summary>
	public void checkStateChanged(int crownsAfterBattle)
	{
		before = getCurrent();
		after = LeaguesModel.getByCrowns(crownsAfterBattle);
		Singleton<SaveSys>.Instance.setString(LEAGUE_KEY, after.Name, SaveSys.Mode.LocalAndServer);
	}

	public bool hasAnyPromoteLeague()
	{
		if (before == null)
		{
			LeaguesModel current = getCurrent();
			before = LeaguesModel.FindByName(Singleton<SaveSys>.Instance.getString(LEAGUE_KEY, current.Name, SaveSys.Mode.Local)) ?? current;
			after = current;
			Singleton<SaveSys>.Instance.setString(LEAGUE_KEY, current.Name, SaveSys.Mode.LocalAndServer);
		}
		return before != after;
	}

	public bool hasDowngradeLeague()
	{
		return hasAnyPromoteLeague() && after.MinCrownReq < before.MinCrownReq;
	}
}
