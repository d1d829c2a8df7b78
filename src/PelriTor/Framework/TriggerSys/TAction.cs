namespace PelriTor.Framework.TriggerSys
{
	/// <summary>
	/// One bit per action: a condition matches an event when it holds all of the event's bits.
	/// Event names that a quest condition counts share the condition's value, e.g. every
	/// attack_with_specific_unit event counts for deploy_troop; steal_gold_food_stones holds the
	/// three steal bits, so any of them counts for it.
	/// </summary>
	public enum TAction
	{
		none = 0,
		scout = 1 << 0,
		reach_level = 1 << 1,
		steal_gold = 1 << 2,
		steal_food = 1 << 3,
		steal_stones = 1 << 4,
		steal_gold_food_stones = steal_gold | steal_food | steal_stones,
		win_stars = 1 << 5,
		take_stars = win_stars,
		win_battle = 1 << 6,
		attack_specific_quest_target = win_battle,
		deploy_troop = 1 << 7,
		attack_with_specific_unit = deploy_troop,
		reach_housing_deployed = 1 << 8,
		amount_of_housing_space_used = reach_housing_deployed,
		reach_mana_deployed = 1 << 9,
		amount_of_mana_used = reach_mana_deployed,
		deploy_spell = 1 << 10,
		cast_specific_spell = deploy_spell,
		destroy_building = 1 << 11,
		kill_troop = 1 << 12,
		destroy_unit = 1 << 13,
		win_rank = 1 << 14,
		take_crowns = win_rank,
		ach_upgrade = 1 << 20,
		ach_research = 1 << 24,
		ach_finish_quest = 1 << 25,
		ach_remove = 1 << 26,
		ach_join_clan = 1 << 27,
		ach_finish_daily_quest = 1 << 28,
		ACTION_COMPLETE_DAILY_QUEST = ach_finish_daily_quest,
		ach_reach_crowns = 1 << 29,
		teleport_next_area = 1 << 30,
		unlock_daily_quest = int.MinValue
	}
}
