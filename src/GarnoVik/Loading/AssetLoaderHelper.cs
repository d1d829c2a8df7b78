/*
 * Startup loading happens in three separate calls. loadCSV is a coroutine that reads each table
 * from Resources and hands its text to that table's static loadTable, reporting progress as it
 * goes. loadSounds gives every AudioClip under Resources/sounds to SoundCache. loadTextures warms
 * the sprite cache for units, walking UnitModel rows that the units table fills, so it belongs
 * after loadCSV has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GarnoVik.Loading {
/// <summary>
/// Loads the game's tables (text assets under Resources/tables), the sounds and the sprite sheets
/// the units are drawn from.
/// </summary>
public class AssetLoaderHelper {

	/// <summary>
	/// Resources.Load paths are relative to a Resources folder and carry no extension, so the table
	/// key is appended directly to this prefix.
	/// </summary>
	private const string TABLES_PATH = "tables/";

	/// <summary>
	/// Table file (Resources/tables/&lt;name&gt;.csv) and the loader of its row type.
	/// </summary>
	private static readonly KeyValuePair<string, Action<string>>[] TABLES = {
		new KeyValuePair<string, Action<string>>("texts", TextModel.loadTable),
		new KeyValuePair<string, Action<string>>("globals", GlobalsModel.loadTable),
		new KeyValuePair<string, Action<string>>("buildings", BuildingModel.loadTable),
		new KeyValuePair<string, Action<string>>("townhall_levels", TownHallLevelModel.loadTable),
		new KeyValuePair<string, Action<string>>("traps", TrapModel.loadTable),
		new KeyValuePair<string, Action<string>>("environment", EnvironmentModel.loadTable),
		new KeyValuePair<string, Action<string>>("units", UnitModel.loadTable),
		new KeyValuePair<string, Action<string>>("defense_army_levels", DefenseArmyLevelModel.loadTable),
		new KeyValuePair<string, Action<string>>("dead_characters", DeadCharacterModel.loadTable),
		new KeyValuePair<string, Action<string>>("animations", AnimationModel.loadTable),
		new KeyValuePair<string, Action<string>>("projectiles", ProjectileModel.loadTable),
		new KeyValuePair<string, Action<string>>("effects", EffectModel.loadTable),
		new KeyValuePair<string, Action<string>>("spells", SpellModel.loadTable),
		new KeyValuePair<string, Action<string>>("researches_misc", ResearchesMiscModel.loadTable),
		new KeyValuePair<string, Action<string>>("resources", ResourceModel.loadTable),
		new KeyValuePair<string, Action<string>>("resource_shop", ResourceShopModel.loadTable),
		new KeyValuePair<string, Action<string>>("shields", ShieldModel.loadTable),
		new KeyValuePair<string, Action<string>>("billing_shop", BillingShopModel.loadTable),
		new KeyValuePair<string, Action<string>>("items", ItemModel.loadTable),
		new KeyValuePair<string, Action<string>>("chests", ChestModel.loadTable),
		new KeyValuePair<string, Action<string>>("carts", CartModel.loadTable),
		new KeyValuePair<string, Action<string>>("quests", QuestModel.loadTable),
		new KeyValuePair<string, Action<string>>("quest_chapters", QuestChapterModel.loadTable),
		new KeyValuePair<string, Action<string>>("achievements", AchievementModel.loadTable),
		new KeyValuePair<string, Action<string>>("leagues", LeaguesModel.loadTable),
		new KeyValuePair<string, Action<string>>("honor", HonorModel.loadTable),
		new KeyValuePair<string, Action<string>>("clan_honor", ClanHonorModel.loadTable),
		new KeyValuePair<string, Action<string>>("honor_payouts", HonorPayoutModel.loadTable),
		new KeyValuePair<string, Action<string>>("clan_roles", ClanRoleModel.loadTable),
		new KeyValuePair<string, Action<string>>("clan_flags", ClanFlagModel.loadTable),
		new KeyValuePair<string, Action<string>>("experience_levels", PowerLevelExperienceModel.loadTable),
		new KeyValuePair<string, Action<string>>("npcs", NPCModel.loadTable),
		new KeyValuePair<string, Action<string>>("bigmap_nodes", BigMapNodeModel.loadTable),
		new KeyValuePair<string, Action<string>>("bigmap_node_colors", BigMapNodeLevelColorModel.loadTable),
		new KeyValuePair<string, Action<string>>("bigmap_sector_rules", BigMapSectorRulesModel.loadTable),
		new KeyValuePair<string, Action<string>>("pve_loot_per_star", PVEResourceLootPerStarModel.loadTable),
		new KeyValuePair<string, Action<string>>("tutorial_events", TutorialEventModel.loadTable),
		new KeyValuePair<string, Action<string>>("render_order", RenderOrderModel.loadTable),
	};

	/// <summary>
	/// One table per frame; progress goes from 1/n to exactly 1 after the last table.
	/// </summary>
	public IEnumerator loadCSV(Action<float> onProgress)
	{
		// Calling loadCSV runs none of this body until the returned iterator is stepped, for
		// example by StartCoroutine.
		for (int i = 0; i < TABLES.Length; i++)
		{
			// Resources.Load returns null for a missing asset, so a missing table makes table.text
			// throw and ends the coroutine before the remaining tables load.
			TextAsset table = Resources.Load<TextAsset>(TABLES_PATH + TABLES[i].Key);
			TABLES[i].Value(table.text);
			// The cast before dividing keeps this a float; with the 38 entries here the first call
			// reports 1/38, about 0.026, where integer division would report 0 until the last
			// table.
			onProgress((float)(i + 1) / TABLES.Length);
			// Yielding null resumes on the next frame, which gives the progress callback a chance
			// to be drawn between tables.
			yield return null;
		}
	}

	public void loadSounds()
	{
		// LoadAll hands over the whole folder's clips at once; the call blocks until they are
		// loaded.
		SoundCache.Instance.loadAudioClips(Resources.LoadAll("sounds", typeof(AudioClip)));
	}

	/// <summary>
	/// Reads in the sprite sheets of every unit, so that spawning a unit in battle does not wait
	/// for its sheet.
	/// </summary>
	public void loadTextures()
	{
		// Only first-level rows are visited, so each unit's sheet is requested once, and units
		// with an empty ExportNameBaseTarget are skipped.
		foreach (UnitModel unit in UnitModel.getAllExcelRowsFirstLevel())
		{
			if (!string.IsNullOrEmpty(unit.ExportNameBaseTarget))
				SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo(unit.ExportNameBaseTarget);
		}
	}
}
}
