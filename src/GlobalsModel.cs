/*
 * Holds named configuration records, each with a Name plus integer, float and bool slots, and
 * turns them into gem prices, march speeds and loot percentages. Every lookup matches the Name
 * field against one of the string constants declared here, so a constant's text has to equal a
 * stored Name. The gem-price methods interpolate piecewise linearly: they find the range an input
 * falls in, fetch the configured values at its two ends and evaluate the straight line between
 * them. TimeMonetizationFormula generalises this by reading each range's upper bound from the
 * numeric suffix of its key.
 */
using UnityEngine;
using System;

[Serializable]
public class GlobalsModel : BaseModel<GlobalsModel>
{
	/// <summary>
	/// Lookup key; the constants below are the values matched against it.
	/// </summary>
	public string Name;
	/// <summary>
	/// The pricing code reads NumberValue for integer prices and multipliers, and FloatValue for
	/// per-tile seconds and loot percentages.
	/// </summary>
	public int NumberValue;
	public float FloatValue;
	public bool BoolValue;

	/// <summary>
	/// The four time anchors of getGemsForTime, belonging to durations 60, 3600, 86400 and 604800.
	/// </summary>
	public const string SPEED_UP_DIAMOND_COST_1_MIN 				= "SPEED_UP_DIAMOND_COST_1_MIN";
	public const string SPEED_UP_DIAMOND_COST_1_HOUR 				= "SPEED_UP_DIAMOND_COST_1_HOUR";
	public const string SPEED_UP_DIAMOND_COST_24_HOURS 				= "SPEED_UP_DIAMOND_COST_24_HOURS";
	public const string SPEED_UP_DIAMOND_COST_1_WEEK				= "SPEED_UP_DIAMOND_COST_1_WEEK";
	/// <summary>
	/// Resource price anchors at powers of ten, chosen by GetGemsGlobalFromValue.
	/// </summary>
	public const string RESOURCE_DIAMOND_COST_100 					= "RESOURCE_DIAMOND_COST_100";
	public const string RESOURCE_DIAMOND_COST_1000 					= "RESOURCE_DIAMOND_COST_1000";
	public const string RESOURCE_DIAMOND_COST_10000 				= "RESOURCE_DIAMOND_COST_10000";
	public const string RESOURCE_DIAMOND_COST_100000 				= "RESOURCE_DIAMOND_COST_100000";
	public const string RESOURCE_DIAMOND_COST_1000000				= "RESOURCE_DIAMOND_COST_1000000";
	public const string RESOURCE_DIAMOND_COST_10000000 				= "RESOURCE_DIAMOND_COST_10000000";
	/// <summary>
	/// Stone price anchors from 1 to 100000, chosen by GetGemsStonesFromValue.
	/// </summary>
	public const string STONES_DIAMOND_COST_1 						= "STONES_DIAMOND_COST_1";
	public const string STONES_DIAMOND_COST_10 						= "STONES_DIAMOND_COST_10";
	public const string STONES_DIAMOND_COST_100 					= "STONES_DIAMOND_COST_100";
	public const string STONES_DIAMOND_COST_1000 					= "STONES_DIAMOND_COST_1000";
	public const string STONES_DIAMOND_COST_10000 					= "STONES_DIAMOND_COST_10000";
	public const string STONES_DIAMOND_COST_100000 					= "STONES_DIAMOND_COST_100000";
	public const string ATTACK_FAIL_LEVEL_DIFFERENCE_VALUE 			= "ATTACK_FAIL_LEVEL_DIFFERENCE_VALUE";
	public const string BIG_MAP_UNIT_RAD 							= "BIG_MAP_UNIT_RAD";
	public const string BIG_MAP_RESOURCE_RAD 						= "BIG_MAP_RESOURCE_RAD";
	public const string BIG_MAP_CHEST_RAD 							= "BIG_MAP_CHEST_RAD";
	public const string MAX_TREES_COUNT 							= "MAX_TREES_COUNT";
	public const string BIG_MAP_MOVE_BOOST 							= "BIG_MAP_MOVE_BOOST";
	/// <summary>
	/// For every key passed to TimeMonetizationFormula, the numeric suffix is parsed as that
	/// range's upper bound, so renaming such a key changes the pricing curve.
	/// </summary>
	public const string MARCH_BOOST_HOUSING_SPACE_50				= "MARCH_BOOST_HOUSING_SPACE_50";
	public const string MARCH_BOOST_HOUSING_SPACE_100				= "MARCH_BOOST_HOUSING_SPACE_100";
	public const string MARCH_BOOST_HOUSING_SPACE_150				= "MARCH_BOOST_HOUSING_SPACE_150";
	public const string MARCH_BOOST_HOUSING_SPACE_250				= "MARCH_BOOST_HOUSING_SPACE_250";
	public const string MARCH_BOOST_RESOURCE_CARAVAN_10000 			= "MARCH_BOOST_RESOURCE_CARAVAN_10000";
	public const string MARCH_BOOST_RESOURCE_CARAVAN_100000 		= "MARCH_BOOST_RESOURCE_CARAVAN_100000";
	public const string MARCH_BOOST_RESOURCE_CARAVAN_1000000 		= "MARCH_BOOST_RESOURCE_CARAVAN_1000000";
	public const string MARCH_BOOST_RESOURCE_CARAVAN_10000000 		= "MARCH_BOOST_RESOURCE_CARAVAN_10000000";
	public const string ITEM_INITIAL_STORAGE 						= "ITEM_INITIAL_STORAGE";
	public const string ITEM_MAX_STORAGE 							= "ITEM_MAX_STORAGE";
	public const string ITEM_INCREMENT_TO_UNLOCK 					= "ITEM_INCREMENT_TO_UNLOCK";
	public const string BIG_MAP_MOVE_DEFAULT_SEC_PER_TILE 			= "BIG_MAP_MOVE_DEFAULT_SEC_PER_TILE";
	public const string BIG_MAP_MOVE_BASE_SEC_PER_TILE 				= "BIG_MAP_MOVE_BASE_SEC_PER_TILE";
	public const string BIG_MAP_MOVE_DONATE_SEC_PER_TILE 			= "BIG_MAP_MOVE_DONATE_SEC_PER_TILE";
	public const string BIG_MAP_MOVE_WAIT_SEC 						= "BIG_MAP_MOVE_WAIT_SEC";
	public const string BIG_MAP_MOVE_BASE_COLDDOWN_SEC 				= "BIG_MAP_MOVE_BASE_COLDDOWN_SEC";
	public const string BIG_MAP_MOVE_BASE_BOOST_COST 				= "BIG_MAP_MOVE_BASE_BOOST_COST";
	public const string PRE_BATTLE_TIME_SECONDS 					= "PRE_BATTLE_TIME_SECONDS";
	public const string BATTLE_TIME_SECONDS 						= "BATTLE_TIME_SECONDS";
	public const string STORAGE_MEDIUM_START 						= "STORAGE_MEDIUM_START";
	public const string STORAGE_FULL_START 							= "STORAGE_FULL_START";
	public const string MIN_PERCENTAGE_FOR_GETTING_ONE_STAR 		= "MIN_PERCENTAGE_FOR_GETTING_ONE_STAR";
	public const string MIN_PERCENTAGE_FOR_GETTING_TWO_STAR 		= "MIN_PERCENTAGE_FOR_GETTING_TWO_STAR";
	/// <summary>
	/// getLootPercentageCollector and getLootPercentageStorage pick the PVE_ variant when the
	/// battle map's player type is PVE.
	/// </summary>
	public const string LOOT_PERCENTAGE_FOR_STORAGE 				= "LOOT_PERCENTAGE_FOR_STORAGE";
	public const string LOOT_PERCENTAGE_FOR_COLLECTOR 				= "LOOT_PERCENTAGE_FOR_COLLECTOR";
	public const string PVE_LOOT_PERCENTAGE_FOR_STORAGE 			= "PVE_LOOT_PERCENTAGE_FOR_STORAGE";
	public const string PVE_LOOT_PERCENTAGE_FOR_COLLECTOR 			= "PVE_LOOT_PERCENTAGE_FOR_COLLECTOR";
	public const string BIG_MAP_SECTOR_NUM_BIG_TILES_COL 			= "BIG_MAP_SECTOR_NUM_BIG_TILES_COL";
	public const string BIG_MAP_SECTOR_NUM_BIG_TILES_ROW 			= "BIG_MAP_SECTOR_NUM_BIG_TILES_ROW";
	public const string SOUND_CATEGORY_MELEE 						= "SOUND_CATEGORY_MELEE";
	public const string SOUND_CATEGORY_RANGE 						= "SOUND_CATEGORY_RANGE";
	public const string SOUND_CATEGORY_SPAWN 						= "SOUND_CATEGORY_SPAWN";
	public const string SOUND_MAX_VOLUME 							= "SOUND_MAX_VOLUME";
	public const string BIG_MAP_NODE_FIRE_SEC 						= "BIG_MAP_NODE_FIRE_SEC";
	public const string MAX_PVE_CAPTURE 							= "MAX_PVE_CAPTURE";
	public const string REPLAY_EXPIRES_DAYS							= "REPLAY_EXPIRES_DAYS";
	public const string MAX_REPLAYS_STORE							= "MAX_REPLAYS_STORE";
	public const string COME_BACK_NOTIFICATION_DELAY_HOURS_SMALL	= "COME_BACK_NOTIFICATION_DELAY_HOURS_SMALL";
	public const string COME_BACK_NOTIFICATION_DELAY_HOURS_MEDIUM	= "COME_BACK_NOTIFICATION_DELAY_HOURS_MEDIUM";
	public const string COME_BACK_NOTIFICATION_DELAY_HOURS_LARGE	= "COME_BACK_NOTIFICATION_DELAY_HOURS_LARGE";
	public const string ARMY_READY_NOTIFICATION_HOUSING_LEFT		= "ARMY_READY_NOTIFICATION_HOUSING_LEFT";
	public const string ARMY_READY_NOTIFICATION    					= "ARMY_READY_NOTIFICATION";
	public const string CONSTRUCTION_FINISH_NOTIFICATION   	 		= "CONSTRUCTION_FINISH_NOTIFICATION";
	public const string RESEARCHLAB_FINISH_NOTIFICATION    	 		= "RESEARCHLAB_FINISH_NOTIFICATION";
	public const string NEXT_QUEST_AVAILABLE_NOTIFICATION    	 	= "NEXT_QUEST_AVAILABLE_NOTIFICATION";
	public const string NEXT_BANDIT_QUEST_AVAILABLE_NOTIFICATION 	= "NEXT_BANDIT_QUEST_AVAILABLE_NOTIFICATION";
	public const string REPAIR_NOTIFICATION  						= "REPAIR_NOTIFICATION";
	public const string NEXT_QUEST_AVAILABLE_HOURS   				= "NEXT_QUEST_AVAILABLE_HOURS";
	public const string NEXT_DAILY_QUEST_AVAILABLE_HOURS			= "NEXT_DAILY_QUEST_AVAILABLE_HOURS";
	public const string BUILDER_PACKAGE_COST_3 						= "BUILDER_PACKAGE_COST_3";
	public const string BUILDER_PACKAGE_COST_4 						= "BUILDER_PACKAGE_COST_4";
	public const string BUILDER_PACKAGE_COST_5 						= "BUILDER_PACKAGE_COST_5";
	public const string MAX_BUILDERS 								= "MAX_BUILDERS";
	/// <summary>
	/// Army seconds-per-tile breakpoints by housing space, read as FloatValue.
	/// </summary>
	public const string ARMY_MARCH_SEC_PER_TILE_HOUSING_40 			= "ARMY_MARCH_SEC_PER_TILE_HOUSING_40";
	public const string ARMY_MARCH_SEC_PER_TILE_HOUSING_80 			= "ARMY_MARCH_SEC_PER_TILE_HOUSING_80";
	public const string ARMY_MARCH_SEC_PER_TILE_HOUSING_90 			= "ARMY_MARCH_SEC_PER_TILE_HOUSING_90";
	public const string ARMY_MARCH_SEC_PER_TILE_HOUSING_135			= "ARMY_MARCH_SEC_PER_TILE_HOUSING_135";
	public const string ARMY_MARCH_SEC_PER_TILE_HOUSING_150			= "ARMY_MARCH_SEC_PER_TILE_HOUSING_150";
	public const string ARMY_MARCH_SEC_PER_TILE_HOUSING_180			= "ARMY_MARCH_SEC_PER_TILE_HOUSING_180";
	public const string ARMY_MARCH_SEC_PER_TILE_HOUSING_200 		= "ARMY_MARCH_SEC_PER_TILE_HOUSING_200";
	public const string DONATION_MARCH_SEC_PER_TILE_HOUSING_6 		= "DONATION_MARCH_SEC_PER_TILE_HOUSING_6";
	public const string DONATION_MARCH_SEC_PER_TILE_HOUSING_12 		= "DONATION_MARCH_SEC_PER_TILE_HOUSING_12";
	public const string DONATION_MARCH_SEC_PER_TILE_HOUSING_18		= "DONATION_MARCH_SEC_PER_TILE_HOUSING_18";
	public const string DONATION_MARCH_SEC_PER_TILE_HOUSING_28		= "DONATION_MARCH_SEC_PER_TILE_HOUSING_28";
	public const string DONATION_MARCH_SEC_PER_TILE_HOUSING_32		= "DONATION_MARCH_SEC_PER_TILE_HOUSING_32";
	public const string DONATION_MARCH_SEC_PER_TILE_HOUSING_40		= "DONATION_MARCH_SEC_PER_TILE_HOUSING_40";
	public const string DONATION_MARCH_SEC_PER_TILE_HOUSING_45		= "DONATION_MARCH_SEC_PER_TILE_HOUSING_45";
	public const string CREATE_CLAN_COST  							= "CREATE_CLAN_COST";
	public const string CLAN_MAX_MEMBERS  							= "CLAN_MAX_MEMBERS";
	/// <summary>
	/// Duration breakpoints 10 to 600 for the base finish-now price.
	/// </summary>
	public const string MARCH_TIME_FINISH_NOW_COST_10  				= "MARCH_TIME_FINISH_NOW_COST_10";
	public const string MARCH_TIME_FINISH_NOW_COST_30  				= "MARCH_TIME_FINISH_NOW_COST_30";
	public const string MARCH_TIME_FINISH_NOW_COST_60				= "MARCH_TIME_FINISH_NOW_COST_60";
	public const string MARCH_TIME_FINISH_NOW_COST_180				= "MARCH_TIME_FINISH_NOW_COST_180";
	public const string MARCH_TIME_FINISH_NOW_COST_600				= "MARCH_TIME_FINISH_NOW_COST_600";
	public const string ARMY_MARCH_FINISH_NOW_COST_HOUSING_40  		= "ARMY_MARCH_FINISH_NOW_COST_HOUSING_40";
	public const string ARMY_MARCH_FINISH_NOW_COST_HOUSING_80  		= "ARMY_MARCH_FINISH_NOW_COST_HOUSING_80";
	public const string ARMY_MARCH_FINISH_NOW_COST_HOUSING_90  		= "ARMY_MARCH_FINISH_NOW_COST_HOUSING_90";
	public const string ARMY_MARCH_FINISH_NOW_COST_HOUSING_135 		= "ARMY_MARCH_FINISH_NOW_COST_HOUSING_135";
	public const string ARMY_MARCH_FINISH_NOW_COST_HOUSING_150 		= "ARMY_MARCH_FINISH_NOW_COST_HOUSING_150";
	public const string ARMY_MARCH_FINISH_NOW_COST_HOUSING_180 		= "ARMY_MARCH_FINISH_NOW_COST_HOUSING_180";
	public const string ARMY_MARCH_FINISH_NOW_COST_HOUSING_200 		= "ARMY_MARCH_FINISH_NOW_COST_HOUSING_200";
	public const string DONATION_MARCH_FINISH_NOW_COST_HOUSING_6 	= "DONATION_MARCH_FINISH_NOW_COST_HOUSING_6";
	public const string DONATION_MARCH_FINISH_NOW_COST_HOUSING_12 	= "DONATION_MARCH_FINISH_NOW_COST_HOUSING_12";
	public const string DONATION_MARCH_FINISH_NOW_COST_HOUSING_18 	= "DONATION_MARCH_FINISH_NOW_COST_HOUSING_18";
	public const string DONATION_MARCH_FINISH_NOW_COST_HOUSING_28 	= "DONATION_MARCH_FINISH_NOW_COST_HOUSING_28";
	public const string DONATION_MARCH_FINISH_NOW_COST_HOUSING_32 	= "DONATION_MARCH_FINISH_NOW_COST_HOUSING_32";
	public const string DONATION_MARCH_FINISH_NOW_COST_HOUSING_40 	= "DONATION_MARCH_FINISH_NOW_COST_HOUSING_40";
	public const string DONATION_MARCH_FINISH_NOW_COST_HOUSING_45 	= "DONATION_MARCH_FINISH_NOW_COST_HOUSING_45";
	/// <summary>
	/// Single multiplier for move types other than army and support marches.
	/// </summary>
	public const string BASE_MARCH_FINISH_NOW_MULTIPLIER  			= "BASE_MARCH_FINISH_NOW_MULTIPLIER";
	public const string TID_UNLOCK_CLANS_LEVEL						= "TID_UNLOCK_CLANS_LEVEL";
	public const string DAILY_QUEST_UNLOCK_PLAYER_LEVEL				= "DAILY_QUEST_UNLOCK_PLAYER_LEVEL";
	public const string TIME_BETWEEN_REQUEST_TROOPS_IN_SEC			= "TIME_BETWEEN_REQUEST_TROOPS_IN_SEC";
	public const string MAX_TOWN_HALL_LIVES							= "MAX_TOWN_HALL_LIVES";

	/// <summary>
	/// One linear segment: min and max bound the input range, and minValue and maxValue are the
	/// outputs at those bounds. Because this is a struct, set changes only the variable it is
	/// called on; that is how getResult reuses one local across loop passes.
	/// </summary>
	public struct ValueComparator
	{
        public float min;   
        public float max;   
        public float minValue;   
        public float maxValue;            

        public ValueComparator(float min, float max, float minValue, float maxValue) 
        {
            this.min       = min;      
            this.max       = max;      
            this.minValue  = minValue; 
            this.maxValue  = maxValue;
        }

        public void set(float min, float max, float minValue, float maxValue) 
        {
            this.min = min;
            this.max = max;
            this.minValue = minValue;
            this.maxValue = maxValue;
        }
	}

	internal class TimeMonetizationFormula
	{
		/// <summary>
		/// Keys are walked in the given order, and the first whose bound is at least the input ends
		/// the walk, so callers list suffixes from smallest to largest. Example with suffixes 50,
		/// 100, 150, 250 and values 2, 4, 7, 10: input 120 builds segments (0..50, 2..2), then
		/// (50..100, 2..4), then stops at (100..150, 4..7). That gives 4 + 0.06 × 20 = 5.2. An
		/// input above 250 keeps the last segment and is extrapolated, so 300 gives 11.5.
		/// </summary>
		public float getResult(float value, string globalValuesPropType, params string[] globalValuesKeys)
		{
			// These carry the previous bound and its value into the next segment; the first
			// segment ignores them.
			float previousValue = 0, previousMinValue = 0;

			ValueComparator comp = new ValueComparator();

			for (int i=0; i<globalValuesKeys.Length; i++)
			{
				string key = globalValuesKeys[i];
				// There is one Name lookup per key, and the early break means small inputs read
				// fewer records.
				GlobalsModel item = GlobalsModel.findByProperty("Name", key);

				float minValue = 0;

				// Any type string other than "int" or "float" throws NotImplementedException on
				// the first key.
				switch (globalValuesPropType)
				{
				case "int": minValue = item.NumberValue; break;
				case "float": minValue = item.FloatValue; break;
				default: throw new System.NotImplementedException();
				}

				// The last underscore-separated piece becomes the upper bound, so
				// MARCH_BOOST_HOUSING_SPACE_150 gives 150. If that piece is not an integer,
				// TryParse leaves maxValue at 0.
				string[] keySplitted = key.Split(new char[] {'_'});
				
				int maxValue = 0;
				int.TryParse(keySplitted[keySplitted.Length-1], out maxValue);

				// The first segment has equal values at both ends, so every input up to the first
				// bound, negatives included, gets exactly the first configured value.
				if (i==0)
				{
					comp.set(0, maxValue, minValue, minValue);
				}
				else
				{
					// Each later segment starts at the previous bound and value, so neighbouring
					// segments meet and the curve has no jumps.
					comp.set(previousValue, maxValue, previousMinValue, minValue);
				}

				// The test is inclusive: an input equal to a bound uses the segment ending there,
				// which evaluates to that key's value.
				if (value <= comp.max)
				{
					break;
				}

				// These are carried forward only when the input lies beyond this bound; after the
				// last key, comp still holds the final segment.
				previousValue = maxValue;
				previousMinValue = minValue;
            }

			return applyFormula(value, comp);
		}

        /// <summary>
        /// Returns the first comparator whose max is at least value, or an all-zero comparator when
        /// none is, so the array order decides which is picked.
        /// </summary>
        private ValueComparator getComparator(float value, ValueComparator[] comparators) 
        {
            for (int i = 0; i < comparators.Length; i++) 
            {
                if (value <= comparators[i].max) 
                {
                	return comparators[i];
                }
            }

            return new ValueComparator();
        }

        /// <summary>
        /// Evaluates the line through (min, minValue) and (max, maxValue) at value, which requires
        /// min and max to differ.
        /// </summary>
        private float applyFormula(float value, ValueComparator comp) 
        {
            float m = (comp.maxValue - comp.minValue) / (comp.max - comp.min);
            return m * (value - comp.min) + comp.minValue;
        }
	}

	/// <summary>
	/// Prices a resource amount between the configured prices at the two powers of ten around it.
	/// With stones set, every amount goes through the stone keys.
	/// </summary>
	public static int getGemsForResource(int amount, bool stones = false)
	{
		int resultPrice = 1;
		float minPrice1 = 0, maxPrice1 = 0, maxValue1 = 0, minValue1 = 0;

		//from 1 to 100
		if (!stones && amount.ToString().Length <= 2)
		{
			// The slope here is zero, so the price is always 1. Because digits are counted on the
			// decimal text, this branch covers 0 to 99.
			minPrice1 = 1;
			maxPrice1 = 1;
			minValue1 = 0;
			maxValue1 = 1;
		}
		else
		{
			// For 2500, four digits give the range 1000 to 10000. With prices 10 and 50 that is 10
			// + 40 × 1500 / 9000 ≈ 16.7, which rounds to 17. Digits are capped at 7, so larger
			// amounts extrapolate along the 1,000,000 to 10,000,000 line.
			int numDigits = Mathf.Min(amount.ToString().Length, 7);
			maxValue1 = (int)Mathf.Pow(10, numDigits);
			minValue1 = (int)Mathf.Pow(10, numDigits - 1);
			if (!stones)
			{
				minPrice1 = GlobalsModel.findByProperty(
					"Name",
					GetGemsGlobalFromValue((int)minValue1)
				).NumberValue;
				maxPrice1 = GlobalsModel.findByProperty(
					"Name",
					GetGemsGlobalFromValue((int)maxValue1)
				).NumberValue;
			}
			else
			{
				// From six digits on, both ends resolve to STONES_DIAMOND_COST_100000 through the
				// fallback, so the price is flat.
				minPrice1 = GlobalsModel.findByProperty(
					"Name",
					GetGemsStonesFromValue((int)minValue1)
				).NumberValue;
				maxPrice1 = GlobalsModel.findByProperty(
					"Name",
					GetGemsStonesFromValue((int)maxValue1)
				).NumberValue;
			}
		}

		// An amount under minValue1, such as a stone amount of 0, lands below the lower price.
		// Mathf.RoundToInt sends .5 to the even neighbour, so 2.5 becomes 2.
		float m1 = (maxPrice1 - minPrice1) / (maxValue1 - minValue1);
		resultPrice = Mathf.RoundToInt(m1 * (amount - minValue1) + minPrice1);

		return resultPrice;
	}

	/// <summary>
	/// An exact power of ten from 100 to 10,000,000 picks its key; any other value gets the
	/// 10,000,000 key.
	/// </summary>
	static string GetGemsGlobalFromValue(int value)
	{
		string result = GlobalsModel.RESOURCE_DIAMOND_COST_10000000;

		switch(value)
		{
		case 100: result = GlobalsModel.RESOURCE_DIAMOND_COST_100; break;
		case 1000: result = GlobalsModel.RESOURCE_DIAMOND_COST_1000; break;
		case 10000: result = GlobalsModel.RESOURCE_DIAMOND_COST_10000; break;
		case 100000: result = GlobalsModel.RESOURCE_DIAMOND_COST_100000; break;
		case 1000000: result = GlobalsModel.RESOURCE_DIAMOND_COST_1000000; break;
		case 10000000: result = GlobalsModel.RESOURCE_DIAMOND_COST_10000000; break;
		}

		return result;
	}

	/// <summary>
	/// Maps powers of ten from 1 to 100000 to stone keys; anything else gets the 100000 key.
	/// </summary>
	static string GetGemsStonesFromValue(int value)
	{
		string result = GlobalsModel.STONES_DIAMOND_COST_100000;

		switch(value)
		{
		case 1: result = GlobalsModel.STONES_DIAMOND_COST_1; break;
		case 10: result = GlobalsModel.STONES_DIAMOND_COST_10; break;
		case 100: result = GlobalsModel.STONES_DIAMOND_COST_100; break;
		case 1000: result = GlobalsModel.STONES_DIAMOND_COST_1000; break;
		case 10000: result = GlobalsModel.STONES_DIAMOND_COST_10000; break;
		case 100000: result = GlobalsModel.STONES_DIAMOND_COST_100000; break;
		}

		return result;
	}

	/// <summary>
	/// Adjacent ranges share an anchor, so the price is continuous at 60, 3600 and 86400. For 1800,
	/// with prices 1 and 20, the result is 1 + 19 × 1740 / 3540 ≈ 10.3, which rounds to 10.
	/// </summary>
	public static int getGemsForTime(float time)
	{
		int resultPrice = 1;
		float minPrice1 = 0, maxPrice1 = 0, maxValue1 = 0, minValue1 = 0;

		//from 1 to 60s
		if (time <= 60)
		{
			// Zero and negative times also land here and cost 1.
			minPrice1 = 1;
			maxPrice1 = 1;
			minValue1 = 0;
			maxValue1 = 1;
		}
		//from 60s to 1h
		else if (time <= 3600)
		{
			minPrice1 = GlobalsModel.findByProperty("Name", GlobalsModel.SPEED_UP_DIAMOND_COST_1_MIN).NumberValue;
			maxPrice1 = GlobalsModel.findByProperty("Name", GlobalsModel.SPEED_UP_DIAMOND_COST_1_HOUR).NumberValue;
			minValue1 = 60;
			maxValue1 = 3600;
		}
		//from 1h to 24h
		else if (time <= 86400)
		{
			minPrice1 = GlobalsModel.findByProperty("Name", GlobalsModel.SPEED_UP_DIAMOND_COST_1_HOUR).NumberValue;
			maxPrice1 = GlobalsModel.findByProperty("Name", GlobalsModel.SPEED_UP_DIAMOND_COST_24_HOURS).NumberValue;
			minValue1 = 3600;
			maxValue1 = 86400;
		}
		//from 24h to 1w
		else
		{
			// Times past 604800 extrapolate along this last line.
			minPrice1 = GlobalsModel.findByProperty("Name", GlobalsModel.SPEED_UP_DIAMOND_COST_24_HOURS).NumberValue;
			maxPrice1 = GlobalsModel.findByProperty("Name", GlobalsModel.SPEED_UP_DIAMOND_COST_1_WEEK).NumberValue;
			minValue1 = 86400;
			maxValue1 = 604800;
		}

		float m1 = (maxPrice1 - minPrice1) / (maxValue1 - minValue1);
		resultPrice = Mathf.RoundToInt(m1 * (time - minValue1) + minPrice1);
			
		return resultPrice;
	}

	/// <summary>
	/// Housing space up to 50 pays the first configured price.
	/// </summary>
	public static int getGemsForMarchHousingSpace(int housingSpace)
	{
		float result = new TimeMonetizationFormula().getResult(housingSpace, "int",
			GlobalsModel.MARCH_BOOST_HOUSING_SPACE_50,
			GlobalsModel.MARCH_BOOST_HOUSING_SPACE_100,
			GlobalsModel.MARCH_BOOST_HOUSING_SPACE_150,
			GlobalsModel.MARCH_BOOST_HOUSING_SPACE_250
		);

		return Mathf.RoundToInt(result);
	}

	/// <summary>
	/// Army and support marches interpolate by housing space; base moves and all other TIDs read
	/// one fixed value. The chain is unbraced, so each return belongs to the if just above it.
	/// </summary>
	public static float getSecPerTileForMarchHousingSpace(TID moveTID, int hs)
	{
		if (moveTID ==  TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY)
		return new TimeMonetizationFormula().getResult(hs, "float",
			GlobalsModel.ARMY_MARCH_SEC_PER_TILE_HOUSING_40,
			GlobalsModel.ARMY_MARCH_SEC_PER_TILE_HOUSING_80,
			GlobalsModel.ARMY_MARCH_SEC_PER_TILE_HOUSING_90,
			GlobalsModel.ARMY_MARCH_SEC_PER_TILE_HOUSING_135,
			GlobalsModel.ARMY_MARCH_SEC_PER_TILE_HOUSING_150,
			GlobalsModel.ARMY_MARCH_SEC_PER_TILE_HOUSING_180,
			GlobalsModel.ARMY_MARCH_SEC_PER_TILE_HOUSING_200
		);
		else
		if (moveTID ==  TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT)
		return new TimeMonetizationFormula().getResult(hs, "float",
			GlobalsModel.DONATION_MARCH_SEC_PER_TILE_HOUSING_6,
			GlobalsModel.DONATION_MARCH_SEC_PER_TILE_HOUSING_12,
			GlobalsModel.DONATION_MARCH_SEC_PER_TILE_HOUSING_18,
			GlobalsModel.DONATION_MARCH_SEC_PER_TILE_HOUSING_28,
			GlobalsModel.DONATION_MARCH_SEC_PER_TILE_HOUSING_32,
			GlobalsModel.DONATION_MARCH_SEC_PER_TILE_HOUSING_40,
			GlobalsModel.DONATION_MARCH_SEC_PER_TILE_HOUSING_45
		);
		else
		if (moveTID ==  TID.TID_BIG_MAP_MOVABLE_BASE)
		{
			return GlobalsModel.findByProperty("Name", GlobalsModel.BIG_MAP_MOVE_BASE_SEC_PER_TILE).FloatValue;
		}


		// This is the fallback for any move type not matched above.
		return  GlobalsModel.findByProperty("Name", GlobalsModel.BIG_MAP_MOVE_DEFAULT_SEC_PER_TILE).FloatValue;
	}

	/// <summary>
	/// Only BigMapUnitMoveInfo carries a housing space; other move infos pass 0, which falls in the
	/// first flat segment. moveInfo must not be null, because moveTID is read from it.
	/// </summary>
	public static int getGemsPerMarchFinisNow(BigMapMoveInfo moveInfo)
	{
		BigMapUnitMoveInfo bigMapUnitMoveInfo = moveInfo as BigMapUnitMoveInfo;
		int housingSpace = (bigMapUnitMoveInfo == null) ? 0 : bigMapUnitMoveInfo.getHousingSpace();

		return getGemsPerMarchFinisNow(moveInfo.moveTID, moveInfo.durationMove, housingSpace);
	}

	/// <summary>
	/// The price is a duration-based base times a multiplier, each rounded before multiplying. A
	/// base of 3 and a multiplier of 2 give 6, and a multiplier rounding to 0 zeroes the price.
	/// </summary>
	public static int getGemsPerMarchFinisNow(TID typeMov, float duration, int housingSpace)
	{
		TID moveType = typeMov;

		// Durations above 600 extrapolate from the 180 to 600 segment.
		int priceMarch = 
			Mathf.RoundToInt(
				new TimeMonetizationFormula().getResult(duration, "int",
					GlobalsModel.MARCH_TIME_FINISH_NOW_COST_10,
					GlobalsModel.MARCH_TIME_FINISH_NOW_COST_30,
					GlobalsModel.MARCH_TIME_FINISH_NOW_COST_60,
					GlobalsModel.MARCH_TIME_FINISH_NOW_COST_180,
					GlobalsModel.MARCH_TIME_FINISH_NOW_COST_600
				)
			);

		int priceMarchMultiplyer = 0;

		switch(moveType)
		{
			case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
				priceMarchMultiplyer = Mathf.RoundToInt(
					new TimeMonetizationFormula().getResult(housingSpace, "int",
						GlobalsModel.ARMY_MARCH_FINISH_NOW_COST_HOUSING_40,
						GlobalsModel.ARMY_MARCH_FINISH_NOW_COST_HOUSING_80,
						GlobalsModel.ARMY_MARCH_FINISH_NOW_COST_HOUSING_90,
						GlobalsModel.ARMY_MARCH_FINISH_NOW_COST_HOUSING_135,
						GlobalsModel.ARMY_MARCH_FINISH_NOW_COST_HOUSING_150,
						GlobalsModel.ARMY_MARCH_FINISH_NOW_COST_HOUSING_180,
						GlobalsModel.ARMY_MARCH_FINISH_NOW_COST_HOUSING_200
					));
				break;
			case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
				priceMarchMultiplyer = Mathf.RoundToInt(
					new TimeMonetizationFormula().getResult(housingSpace, "int",
						GlobalsModel.DONATION_MARCH_FINISH_NOW_COST_HOUSING_6,
						GlobalsModel.DONATION_MARCH_FINISH_NOW_COST_HOUSING_12,
						GlobalsModel.DONATION_MARCH_FINISH_NOW_COST_HOUSING_18,
						GlobalsModel.DONATION_MARCH_FINISH_NOW_COST_HOUSING_28,
						GlobalsModel.DONATION_MARCH_FINISH_NOW_COST_HOUSING_32,
						GlobalsModel.DONATION_MARCH_FINISH_NOW_COST_HOUSING_40,
						GlobalsModel.DONATION_MARCH_FINISH_NOW_COST_HOUSING_45
					));
				break;

			// Base moves and any unmatched type use the fixed multiplier.
			default:
				priceMarchMultiplyer = 
					GlobalsModel.findByProperty("Name", GlobalsModel.BASE_MARCH_FINISH_NOW_MULTIPLIER).NumberValue;
				break;
		}

		return priceMarch * priceMarchMultiplyer;
	}

	/// <summary>
	/// Loot up to 10000 pays the first price; above 10,000,000 the result extrapolates.
	/// </summary>
	public static int getGemsForMarchCaravanResourceLoot(int resLoot)
	{
		return Mathf.RoundToInt(
			new TimeMonetizationFormula().getResult(resLoot, "int",
			GlobalsModel.MARCH_BOOST_RESOURCE_CARAVAN_10000,
			GlobalsModel.MARCH_BOOST_RESOURCE_CARAVAN_100000,
			GlobalsModel.MARCH_BOOST_RESOURCE_CARAVAN_1000000,
			GlobalsModel.MARCH_BOOST_RESOURCE_CARAVAN_10000000));
	}

	/// <summary>
	/// Uses the same first-match search as the nested helper.
	/// </summary>
	private static ValueComparator getComparator(float value, ValueComparator[] comparators)
	{
		for (int i = 0; i < comparators.Length; i++)
		{
			if (value <= comparators[i].max)
			{
				return comparators[i];
			}
		}

		return new ValueComparator();
	}

	/// <summary>
	/// Evaluates the same line formula as the nested applyFormula.
	/// </summary>
	private static float applyFormula(float value, ValueComparator comp)
	{
		float m = (comp.maxValue - comp.minValue) / (comp.max - comp.min);
		return m * (value - comp.min) + comp.minValue;
	}

	/// <summary>
	/// Takes the type of the battle map's player from the DataPersistent singleton to choose
	/// between the PVE and normal collector keys.
	/// </summary>
	public static float getLootPercentageCollector()
	{
		bool isPve = BigMapNodeModel.isPVE(Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getType());
		return FindByName(isPve ? GlobalsModel.PVE_LOOT_PERCENTAGE_FOR_COLLECTOR : GlobalsModel.LOOT_PERCENTAGE_FOR_COLLECTOR).FloatValue;
	}

	/// <summary>
	/// Makes the same choice as for the collector, here for storage loot.
	/// </summary>
	public static float getLootPercentageStorage()
	{
		bool isPve = BigMapNodeModel.isPVE(Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getType());
		return FindByName(isPve ? GlobalsModel.PVE_LOOT_PERCENTAGE_FOR_STORAGE : GlobalsModel.LOOT_PERCENTAGE_FOR_STORAGE).FloatValue;
	}
}
