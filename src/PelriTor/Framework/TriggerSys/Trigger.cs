/*
 * Tests a game event against a list of conditions joined by AND or OR. Before that, it can consult
 * a child trigger that uses the same joining method. When the check passes, only this trigger's
 * response fires, because the child's conditions are checked directly without going through its
 * trigger method. Evaluation stops at the first deciding condition, so later conditions are not
 * asked.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace PelriTor.Framework.TriggerSys {
    public class Trigger {
        public Connector connector;
        public IList<TriggerCondition> conditions;
        public Trigger child;
        public TriggerResponse triggerResponse;
        public bool singleShoot;
        public float reloadTime;

        public int id;
        public bool hasChild = false;


        public Trigger(Connector connector, TriggerResponse triggerResponse, TriggerCondition condition, bool isSingleShot = true) {
            id = AdminID.getNextValidID();
            conditions = new List<TriggerCondition> { condition };
            this.connector = connector;
            this.triggerResponse = triggerResponse;
            singleShoot = isSingleShot;
        }

        public void setChild(Trigger childTrig) {
            this.child = childTrig;
            // hasChild mirrors whether a child is set, and and/or test it before touching the
            // child.
            hasChild = (child != null);
        }

        public int getId() {
            return id;
        }

        public void addCondition(TriggerCondition condition) {
            conditions.Add(condition);
        }

        public bool trigger(int action, string entityName, int actionDataLvl, int value) {
            bool trigger = false;
            // A connector other than AND or OR leaves the result false, and nothing fires.
            switch (connector) {
                case Connector.AND:
                    trigger = and(action, entityName, actionDataLvl, value);
                    break;
                case Connector.OR:
                    trigger = or(action, entityName, actionDataLvl, value);

                    break;
            }
            if (trigger) {
                triggerResponse.fire();
            }
            return trigger;
        }

        private bool and(int action, string entityName, int actionDataLvl, int value) {
            // The child is always checked with AND here, whatever its own connector. A false child
            // makes this trigger false without checking its own conditions.
            bool childTrigger = hasChild && child.and(action, entityName, actionDataLvl, value);
            if (!hasChild || childTrigger) { //only eval conditions if we don't have a chid or if it was true
                // With no conditions and no failing child, AND returns true.
                for (int i = 0; i < conditions.Count; i++) {
                    if (!conditions[i].trigger(action, entityName, actionDataLvl, value)) {
                        return false;
                    }
                }
            }
            else {
                return false;
            }
            return true;
        }

        private bool or(int action, string entityName, int actionDataLvl, int value) {
            // A true child decides the result at once, and this trigger's own conditions are
            // skipped. An empty list with no true child gives false.
            bool childTrigger = hasChild && child.or(action, entityName, actionDataLvl, value);
            if (childTrigger) {
                return true;
            }
            for (int i = 0; i < conditions.Count; i++) {
                if (conditions[i].trigger(action, entityName, actionDataLvl, value)) {
                    return true;
                }
            }
            return false;
        }

        public bool isSingleShoot() {
            return singleShoot;
        }

        /// <summary>
        /// Only this trigger's conditions are reset, not the child's.
        /// </summary>
        public void reset() {
            for (int i = 0; i < conditions.Count; i++) {
                conditions[i].reset();
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Trigger: " + id);
            for (int i = 0; i < conditions.Count; i++) {
                sb.AppendLine("- " + conditions[i]).ToString();
            }
            sb.AppendLine("---------------------");
            return sb.ToString();
        }
    }
}
