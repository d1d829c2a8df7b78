/*
 * Each public method builds a parameter dictionary with snake_case keys, or none at all, and hands
 * it to sendEvent. sendEvent logs it through the Facebook SDK's FB.LogAppEvent with no numeric
 * value to sum. The event name strings are what reach the analytics side, so a method can be
 * renamed freely, but changing a string starts a different event.
 */
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// The game's analytics events, sent as Facebook app events.
/// </summary>
public static class CustomEventsSystem
{
	private static void sendEvent(string name, Dictionary<string, object> parameters = null)
	{
		// The second argument is the value to sum; null logs the event without one.
		FB.LogAppEvent(name, null, parameters);
	}

	public static void sendEvent_end_battle(int destroyedPct, string targetType, int level, int unitsUsed, int manaUsed, int goldLoot, int foodLoot)
	{
		// The values go out exactly as passed; nothing here checks ranges or rounds them.
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["destroyed_pct"] = destroyedPct;
		parameters["target_type"] = targetType;
		parameters["target_level"] = level;
		parameters["units_used"] = unitsUsed;
		parameters["mana_used"] = manaUsed;
		parameters["gold_loot"] = goldLoot;
		parameters["food_loot"] = foodLoot;
		sendEvent("end_battle", parameters);
	}

	public static void sendEvent_player_reach_level(int level)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["level"] = level;
		sendEvent("player_reach_level", parameters);
	}

	public static void sendEvent_notifications(string enabled)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["enabled"] = enabled;
		// The enabled flag is sent as whatever string the caller passes, not as a boolean.
		sendEvent("notifications", parameters);
	}

	public static void sendEvent_join_clan_first_time()
	{
		// Events without parameters pass a null dictionary.
		sendEvent("join_clan_first_time");
	}

	public static void sendEvent_offers_builder_seen()
	{
		sendEvent("offers_builder_seen");
	}

	public static void sendEvent_offers_builder_buy()
	{
		sendEvent("offers_builder_buy");
	}

	public static void sendEvent_tutorial_step01_deploy_units()
	{
		// The tutorial steps carry their numbers inside the event name, so each step arrives as a
		// separate event.
		sendEvent("tutorial_step01_deploy_units");
	}

	public static void sendEvent_tutorial_step02_goToMap()
	{
		sendEvent("tutorial_step02_goToMap");
	}

	public static void sendEvent_tutorial_step03_goVillage()
	{
		sendEvent("tutorial_step03_goVillage");
	}

	public static void sendEvent_tutorial_step04_trainArmy()
	{
		sendEvent("tutorial_step04_trainArmy");
	}

	public static void sendEvent_tutorial_step05_buildTower()
	{
		sendEvent("tutorial_step05_buildTower");
	}

	public static void sendEvent_tutorial_step06_playerName()
	{
		sendEvent("tutorial_step06_playerName");
	}

	public static void sendEvent_tutorial_step07_achievement()
	{
		sendEvent("tutorial_step07_achievement");
	}
}
