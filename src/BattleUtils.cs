using UnityEngine;

/// <summary>
/// Crowns are only at stake against players (PVP nodes). The attacker wins a share of the crowns
/// at stake per star taken, and loses the stake when no star is taken; the defender gets the
/// opposite. The stake grows when the defender has more crowns than the attacker.
/// </summary>
public static class BattleUtils
{
	private const int BASE_CROWNS = 30;
	private const int MIN_CROWNS = 5;
	private const int MAX_CROWNS = 60;
	private const int CROWNS_DIFF_PER_POINT = 20;

	public static int getAtkWinCrownsMax(int attackerCrowns, int defenderCrowns)
	{
		return Mathf.Clamp(BASE_CROWNS + (defenderCrowns - attackerCrowns) / CROWNS_DIFF_PER_POINT, MIN_CROWNS, MAX_CROWNS);
	}

	public static int getAtkLoseCrownsMax(int attackerCrowns, int defenderCrowns)
	{
		return Mathf.Clamp(BASE_CROWNS - (defenderCrowns - attackerCrowns) / CROWNS_DIFF_PER_POINT, MIN_CROWNS, MAX_CROWNS);
	}

	public static void calculateCrownsAfterBattle(BigMapNodeModel nodeModel, int playerOldCrowns, int targetOldCrowns, int stars, out int playerCurCrowns, out int targetCurCrowns)
	{
		playerCurCrowns = playerOldCrowns;
		targetCurCrowns = targetOldCrowns;
		if (!nodeModel.isPVP())
		{
			return;
		}
		int change;
		if (stars > 0)
		{
			change = Mathf.CeilToInt(getAtkWinCrownsMax(playerOldCrowns, targetOldCrowns) * stars / 3f);
		}
		else
		{
			change = -getAtkLoseCrownsMax(playerOldCrowns, targetOldCrowns);
		}
		playerCurCrowns = Mathf.Max(0, playerOldCrowns + change);
		targetCurCrowns = Mathf.Max(0, targetOldCrowns - change);
	}
}
