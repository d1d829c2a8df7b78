using UnityEngine;

using System;
using PelriTor.Framework.TriggerSys;

namespace PelriTor.Framework.TriggerSys
{
    /**
     * This class represent a condition that need to be checked in order to a trigger
     * could be true.
     * Variables:
     * -completeValue is the value that need to be provided by a action in order
     * to the conditon meet.
     * -condition is the kind of condition that this trigger must respond.
     * -value is the current value of completeness of this condition.
     * -actionData is the data used by this condition
     */
    public class TriggerCondition
    {
        /// <summary>
        /// Sentinel for "no action data"; an empty string splits into one empty entry, so emptiness
        /// is tracked separately in actionDataEmpty.
        /// </summary>
        public const string NO_ACTION_DATA = "";

        private int condition;// it is a enum kind of conditions.
        private int value;
        private int completeValue;
        private string[] actionData;// this data could be used to compare some related data.

        private int actionFromDataLvl;
        private int actionToDataLvl;

        private bool actionDataEmpty;

        private bool progressChanged;


        /**
         * Main contructor that receives all variables of this condition
         */
        public TriggerCondition(int completeValue, 
                                string actionStr, string actionData,
                                int actionFromDataLvl, int actionToDataLvl, 
                                int initialValue)
        {
            // Unknown names parse to TAction.none, which is 0, so a bad action string fails here
            // instead of building a condition that can never match.
            condition = TriggerCondition.actionStr2Int(actionStr);
            // Split runs on the raw string, so a null actionData throws here; an empty string
            // yields a single empty element.
            this.actionData = actionData.Split(',');
            this.actionFromDataLvl = actionFromDataLvl;
            this.actionToDataLvl = actionToDataLvl;
            this.completeValue = completeValue;
            // Captured from the raw string because the split array is never empty and cannot show
            // that no filter was given.
            this.actionDataEmpty = string.IsNullOrEmpty(actionData);
            this.value = initialValue;

            if (condition == 0)
            {
                throw new UnityEngine.UnityException("Wrong trigger action: " + actionStr);
            }
        }

        /// <summary>
        /// Unlike the string constructor, this one never rejects TAction.none, so a zero action is
        /// accepted as given.
        /// </summary>
        public TriggerCondition(int completeValue,
                                TAction action, string actionData,
                                int actionFromDataLvl, int actionToDataLvl,
                                int initialValue)
        {
            condition = (int)action;
            this.actionData = actionData.Split(',');
            this.actionFromDataLvl = actionFromDataLvl;
            this.actionToDataLvl = actionToDataLvl;
            this.completeValue = completeValue;
            this.actionDataEmpty = string.IsNullOrEmpty(actionData);
            this.value = initialValue;
        }

        /// <summary>
        /// Exact, case-sensitive match against each comma-separated entry; entries are not trimmed,
        /// so "a, b" stores " b".
        /// </summary>
        private bool containsAD(string actionDataOther)
        {
            for (int a = 0; a < actionData.Length; ++a)
            {
                if (actionData[a].Equals(actionDataOther))
                {
                    return true;
                }
            }

            return false;
        }

        /**
         * Method that determine if this condition was satisfied according
         * with the parameters given.
         * @return true if this condition was satisfied
         *         false otherwise
         */
        public bool trigger(int maskCondition, string actionDataOther, int actionDataLvl, int valueOther)
        {
            // The whole mask must be present in condition, so a zero mask matches any condition.
            // The level window is inclusive at both ends; with from -1 and to -1 only level -1
            // passes.
            bool returnValue = ((condition & maskCondition) == maskCondition)
                && (actionFromDataLvl <= actionDataLvl) && (actionDataLvl <= actionToDataLvl)
                && (actionDataEmpty || containsAD(actionDataOther))
                ;

            if (returnValue == true)
            {
                switch ((TAction)condition)
                {
                    // Quest progress is set to the player's current level rather than added to it,
                    // so repeated level-up events do not stack.
                    case TAction.reach_level:
                        {
                            //check if this was the quest which triggered this and quest unlock
                            Quest actQ = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys().getCurQuest();
                            int curLvl = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
                            actQ.setValue(curLvl);
                            bool quest = actQ.isUnlocked();
                            // If the quest is not yet unlocked, the quest system is advanced and
                            // this condition reports false.
                            if (!quest)
                                Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys().progressQuest();

                            return quest;
                        }
                    case TAction.scout:
                    case TAction.steal_gold:
                    case TAction.steal_food:
                    case TAction.steal_stones:
                    case TAction.steal_gold_food_stones:
                    case TAction.win_stars:
                    case TAction.win_battle:
                    case TAction.deploy_troop:
                    case TAction.reach_housing_deployed:
                    case TAction.reach_mana_deployed:
                    case TAction.deploy_spell:
                    case TAction.destroy_building:
					case TAction.kill_troop:
                        {
                            //check if this was the quest which triggered this and quest unlock
                            Quest actQ = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys().getCurQuest();
                            // Counting actions add the event amount to the current quest; for
                            // example, a quest at 3 receiving 2 becomes 5.
                            int value = actQ.getValue() + valueOther;
                            actQ.setValue(value);
                            bool quest = actQ.isUnlocked();
                            if (!quest)
                                Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys().progressQuest();

                            return quest;
                        }
                    // Same accumulation as above, but applied to the daily quest system instead of
                    // the area quest system.
                    case TAction.win_rank:
                        {
                            //check if this was the quest which triggered this and quest unlock
                            Quest actQ = Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys().getCurQuest();
                            int value = actQ.getValue() + valueOther;
                            actQ.setValue(value);
                            bool quest = actQ.isUnlocked();
                            if (!quest)
                                Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys().progressQuest();

                            return quest;
                        }
                    // Stateless check that depends only on player level against the sector rule
                    // for the player's current map cell; the event's own value is ignored.
                    case TAction.teleport_next_area:
                        {
                            //return true if player has enough level to have clickable teleport button for next area
                            Player p = Singleton<DataPersistent>.Instance.getMainPlayer();
                            int lvl = p.getPlayerInfo().getPlayerLevel();
                            Point cell = p.getPlayerInfo().getMapCell();
                            BigMapSectorRulesModel sectorModel = BigMapSectorRulesModel.getSectorRuleModel(cell);

                            return lvl >= sectorModel.FireTeleportMinPlayerLevel;
                        }
                    case TAction.unlock_daily_quest:
                        {
                            Player p = Singleton<DataPersistent>.Instance.getMainPlayer();
                            int lvl = p.getPlayerInfo().getPlayerLevel();
                            // The required level is read from the global table row
                            // DAILY_QUEST_UNLOCK_PLAYER_LEVEL.
                            int reqLvl = BaseModel<GlobalsModel>.FindByName("DAILY_QUEST_UNLOCK_PLAYER_LEVEL", 1).NumberValue;
                            return lvl >= reqLvl;
                        }
                    case TAction.ach_upgrade:
                    case TAction.ach_remove:
                    case TAction.ach_join_clan:
                    case TAction.ach_research:
                    case TAction.ach_finish_quest:
                    case TAction.ach_finish_daily_quest:
                        //Simple triggered,
                        return true;
                    // Actions not listed here never satisfy the condition, even when the mask and
                    // data match.
                    default:
                        break;
                }
            }

            return false;
        }

        /**
         * Method to reset the value of this condition.
         */
        public void reset()
        {
            // Resets only the progress value; the progressChanged flag is left as it was.
            this.value = 0;
        }

        /**
         * Set value of progress for this condition
         */
        public void setValue(int v)
        {
            // The flag reflects only the most recent set; setting the same value clears it.
            progressChanged = value != v;
            this.value = v;
        }

        /**
         * get Value of progress
         * */
        public int getValue()
        {
            return this.value;
        }

        /**
         * Get flag if progress was changed
         * */
        public bool hasProgressed()
        {
            return progressChanged;
        }

        /**
         * Set flag
         * */
        public void setHasProgressed(bool hasP)
        {
            progressChanged = hasP;
        }

        /**
         * get Mask Action
         * */
        public TAction getCondition()
        {
            return (TAction)this.condition;
        }

        /**
         * get Action Data
         * */
        public string[] getActionData()
        {
            // Returns the internal array, so changes made by the caller affect future matching.
            return this.actionData;
        }

        public static int actionStr2Int(string contidionStr)
        {
            return (int)ParseUtils.parseEnum<TAction>(contidionStr, TAction.none);
        }

        /**
         * Return complete value
         * */
        public int getCompleteValue()
        {
            return this.completeValue;
        }

        public override string ToString()
        {
            return ((TAction)this.condition).ToString() + " " + this.value + "/" + this.completeValue;
        }
    }
}
