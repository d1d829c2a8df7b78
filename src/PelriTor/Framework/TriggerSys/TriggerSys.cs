/*
 * Holds a list of triggers and feeds game actions to them. A string action name is first converted
 * to its TAction value, then every trigger is asked, newest first, whether the action satisfies
 * it. A satisfied single-shot trigger is removed from the list, and any other satisfied trigger is
 * reset. Removal is by id, and only the last-added trigger with a given id is removed.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using PelriTor.Framework.TriggerSys;

namespace PelriTor.Framework.TriggerSys
{
    public class TriggerSys
    {
        public IList<Trigger> triggers;

        public TriggerSys()
        {
            this.triggers = new List<Trigger>(4);
        }

        public void addTrigger(Trigger tr)
        {
            if (tr != null)
            {
                this.triggers.Add(tr);
            }
        }

        public void removeTrigger(int id)
        {
            for (int a = this.triggers.Count - 1; a >= 0; -- a)
            {
                if (this.triggers[a].getId() == id)
                {
                    this.triggers.RemoveAt(a);
                    break;
                }
            }
        }

        public bool removeTrigger(Trigger t)
        {
            if (t != null)
            {
                for (int a = this.triggers.Count - 1; a >= 0; --a)
                {
                    if (this.triggers[a].getId() == t.getId())
                    {
                        this.triggers.RemoveAt(a);
                        return true;
                    }
                }
            }

            return false;
        }

        public void trigger(string condition, string actionData, int actionDataLvl, int value)
        {
            // Names that are not TAction values convert to TAction.none.
            int conditionInt = TriggerCondition.actionStr2Int(condition);
            trigger(conditionInt, actionData, actionDataLvl, value);
        }

        /// <summary>
        /// Walking from the end lets RemoveAt drop the current trigger without shifting entries
        /// still to visit. The defaults (empty data, level -1, value 1) match conditions with empty
        /// action data and a -1 to -1 level range, such as the achievement triggers.
        /// </summary>
        public void trigger(int action, string actionData = "", int actionDataLvl = -1, int value = 1)
        {
            int count = this.triggers.Count;

            while(count-- > 0)
            {
                if (triggers[count].trigger(action, actionData, actionDataLvl, value))
                {
                    if (triggers[count].isSingleShoot())
                    {
                        triggers.RemoveAt(count);
                    }
                    else
                    {
                        triggers[count].reset();
                    }
                }
            }
        }

        public void printCurrentTriggers()
        {
            System.Text.StringBuilder sb = new StringBuilder();
            int count = this.triggers.Count;
            while (count-- > 0)
            {
                sb.AppendLine(triggers[count].ToString());
            }
        }

        public virtual void dispose()
        {
            // Drops the triggers without notifying them.
            this.triggers.Clear();
        }
    }
}
