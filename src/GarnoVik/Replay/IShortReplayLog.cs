namespace GarnoVik.Replay
{
	/// <summary>
	/// What the battle log and the chat show of a battle: both sides, the result and the replay's
	/// id and expiry.
	/// </summary>
	public interface IShortReplayLog
	{
		string getReplayID();
		double getExpireTime();
		ReplayLog.State getState();
		float getBattlePercentage();
		void getCrownsBattleDiff(out int defenderDiff, out int attackerDiff);

		string getAttackerID();
		string getAttackerName();
		int getAttackerLevel();
		int getAttackerHonor();
		int getAttackerCrowns();
		ClanInfo getAtkClanInfo();

		string getDefenderName();
		int getDefenderLevel();
		int getDefenderHonor();
		int getDefenderCrowns();
		ClanInfo getDefClanInfo();
	}
}
