/*
 * Plays back a replay produced by MediaRecorder by re-performing the recorded attack-item spawns
 * on the BattleMap. Frame mode reads recorded frames from the bi.sq stream, sums their dt into
 * GlobalTimePlanner.battleDt, and maps each spawn's TID back to an item index. Command mode
 * advances an elapsed clock by the scaled dt and fires every command whose timestamp has been
 * reached. playFoward, pause and stopReplay change timeScale and push it to GlobalTimePlanner. The
 * battle's end event stops all further updates.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace GarnoVik.Replay
{
    public class MediaReplay
    {
        public static bool DEBUG_REPLAY_ON = false;
        /// <summary>
        /// Shared with MediaRecorder. It must match the mode the replay was recorded in, because
        /// the two formats store different data.
        /// </summary>
        public static bool USE_DT_REPLAY_ON = false;

        public static StringBuilder sb = new StringBuilder();

        /// <summary>
        /// Highest speed in the playFoward cycle; doubling beyond it wraps back to 1.
        /// </summary>
        public const int MAX_PLAY_FOWARD = 4;
        public const int SEC_BEFORE_FIRST_SPAWN = 5;

        private ReplayMemoryStream memStream;

        private IList<BattleCMD> battleCMDs;
        private ReplayLog replayLog;
        /// <summary>
        /// In frame mode, the number of recorded frames consumed per update; in command mode, the
        /// multiplier on dt; 0 while paused.
        /// </summary>
        private int timeScale;
        private int timeScaleOnPaused;
        /// <summary>
        /// Index of the next command to fire in command mode. It only moves forward.
        /// </summary>
        private int cmdIndx;
        /// <summary>
        /// Maps an attack item's TID to its position in the current item list; frame data stores
        /// TIDs, while performAction takes indices.
        /// </summary>
        private IDictionary<TID, int> atkItemToIndx;
        private BattleMap battleMap;
        /// <summary>
        /// Replay clock in the same seconds as the recorded timestamps.
        /// </summary>
        private double elapsed;
        /// <summary>
        /// Once set by onEndBattle, update returns at once.
        /// </summary>
        private bool endBattle;

        public MediaReplay(ReplayLog replay)
        {
            if (MediaReplay.USE_DT_REPLAY_ON)
            {
                elapsed = SEC_BEFORE_FIRST_SPAWN;
                memStream = new ReplayMemoryStream(replay.getReplayData()["bi"]["sq"].Value);
            }
            else {
                battleCMDs = replay.getBattleCMDSeq();
                // Starting the clock at the first command's timestamp makes timestamps relative to
                // it, so the first command fires on the first update. Recordings from
                // MediaRecorder in command mode hold at least the synthetic end command.
                elapsed = battleCMDs[0].timeStamp;
            }
            replayLog = replay;
            timeScale = 1;
            battleMap = SingletonMono<BattleMap>.Instance;
            SingletonMono<GlobalTimePlanner>.Instance.setBattleTimeScale(timeScale);
            // Removed again in onEndBattle.
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleMode().getBattleCntrl().OnEndBattle += onEndBattle;
        }

        /// <summary>
        /// Frame replay calls this on its first update to fill atkItemToIndx.
        /// </summary>
        private void initAtkItemsToIndx()
        {
            // Assumes each attack item has a distinct TID; Dictionary.Add throws on a duplicate
            // key.
            atkItemToIndx = new Dictionary<TID, int>();
            IList<AttackItem> atkItems = battleMap.getAttackManager().getAttackItems().getItems();
            for (int i = 0; i < atkItems.Count; i++)
            {
                atkItemToIndx.Add(atkItems[i].getTID(), i);
            }
        }

        /// <summary>
        /// In frame mode dt is not changed; the replayed dt goes to GlobalTimePlanner.battleDt
        /// instead. In command mode dt is scaled in place, and the planner is told when it changed.
        /// </summary>
        public void update(ref float dt)
        {
            if (endBattle) return;
            if (MediaReplay.USE_DT_REPLAY_ON)
            {
                sb.Length = 0;
                // Built lazily on the first frame update, when the battle's attack items are in
                // place.
                if (atkItemToIndx == null) initAtkItemsToIndx();
                try
                {
                    // Frames are read only while data remains; after the last frame, battleDt is
                    // no longer overwritten.
                    if(memStream.GetPos() < memStream.GetAllocatedSize())
                    {
                        // Consumes timeScale whole frames per update. Example: at speed 2 with
                        // recorded dts 0.02 and 0.03, dTime becomes 0.05 and both frames' spawns
                        // happen now. At speed 0 nothing is read and dTime stays 0, freezing the
                        // battle.
                        int tScale = timeScale;
                        float dTime = 0;
                        while (tScale-- > 0)
                        {
                            dTime += memStream.ReadFloat();
                            byte spawnCount = memStream.ReadByte();
                            while (spawnCount-- > 0)
                            {
                                TID atkItemTID = (TID)memStream.ReadInt();
                                Point spawnCell = new Point(memStream.ReadInt(), memStream.ReadInt());
                                // Selecting the item by index first makes the spawn call below use
                                // that item.
                                int atkIndx = atkItemToIndx[atkItemTID];
                                battleMap.getAttackManager().getAttackItems().performAction(atkIndx);
                                // Units and spells go through different spawn paths; the item's
                                // TID decides which one.
                                if (atkItemTID.isUnit())
                                {
                                    battleMap.tryToSpawnUnit(spawnCell);
                                }
                                else
                                {
                                    battleMap.tryToSpawnSpell(spawnCell);
                                }
                            }
                        }
                        // Skipped if any read or lookup above throws, so a truncated or unmatched
                        // frame leaves battleDt as it was for that update.
                        SingletonMono<GlobalTimePlanner>.Instance.battleDt = dTime;
                    }
                }
                catch
                {
                    //ignore the rest frames
                }
            }
            else{
                float origDt = dt;
                updateCMDs(ref dt);
                // updateCMDs scales dt by timeScale, so a speed other than 1 always reports a
                // change.
                if (origDt != dt)
                {
                    SingletonMono<GlobalTimePlanner>.Instance.battleDtChanged(origDt, dt);
                }
            }
        }

        /// <summary>
        /// Example: dt 0.02 at timeScale 4 becomes 0.08 and is added to elapsed. The loop then
        /// fires, in order, every command whose timestamp is at or below elapsed, so several
        /// commands can fire in one frame.
        /// </summary>
        public void updateCMDs(ref float dt)
        {
            dt = dt * timeScale;
            elapsed += dt;
            while (cmdIndx < battleCMDs.Count && elapsed >= battleCMDs[cmdIndx].timeStamp)
            {
                AttackItems atkItems = battleMap.getAttackManager().getAttackItems();

                int indx = battleCMDs[cmdIndx].atkItemIndx;
                // An index past the item list is the recorded end of the battle: one ended before it was
                // won ends there; a won one plays on to its win.
                if (indx < atkItems.getNumItems())
                {
                    atkItems.performAction(battleCMDs[cmdIndx].atkItemIndx);
                    // performAction makes the item the selected one; its type decides how it is
                    // placed. Types not listed spawn nothing.
                    switch (atkItems.getItemSelected().getAttackItemTID())
                    {
                        case TID.TID_ATTACK_ITEM_UNIT:
                        case TID.TID_ATTACK_ITEM_SQUAD:
                            battleMap.tryToSpawnUnit(battleCMDs[cmdIndx].cell);
                            break;
                        case TID.TID_ATTACK_ITEM_SPELL:
                            battleMap.tryToSpawnSpell(battleCMDs[cmdIndx].cell);
                            break;
                    }
                }
                else if (replayLog.getBattlePercentage() < 1f)
                {
                    // Only a battle recorded with less than full destruction is ended here; a full
                    // one plays on until the game itself ends it.
                    battleMap.getAttackManager().getBattleController().endTheBattle();
                }
                // Advances past end commands too, so each command is handled once.
                cmdIndx++;
            }
        }

        /// <summary>
        /// Unsubscribes itself and returns the battle to normal speed, so later battles are not
        /// affected.
        /// </summary>
        private void onEndBattle()
        {
            endBattle = true;
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleMode().getBattleCntrl().OnEndBattle -= onEndBattle;
            stopReplay();
        }

        //methods

        public void stopReplay()
        {
            timeScale = 1;
            SingletonMono<GlobalTimePlanner>.Instance.setBattleTimeScale(timeScale);
        }

        public void playAgain()
        {
            // Asks the player's replay system to fetch and start this replay again by its id.
            DataPersistent.Instance.getMainPlayer().getReplaySys().downloadAndPlayReplay(replayLog.getReplayID());
        }

        public float playFoward()
        {
            // Cycles 1 → 2 → 4 → 1 with MAX_PLAY_FOWARD 4, and returns the new speed for display.
            timeScale = (((timeScale * 2) <= MAX_PLAY_FOWARD) ? (timeScale * 2) : 1);
            SingletonMono<GlobalTimePlanner>.Instance.setBattleTimeScale(timeScale);
            return timeScale;
        }

        /// <summary>
        /// Pausing saves the current speed and sets 0; resuming restores the saved speed.
        /// </summary>
        public void pause(bool pause)
        {
            if (pause)
            {
                timeScaleOnPaused = timeScale;
                timeScale = 0;
            }
            else {
                timeScale = timeScaleOnPaused;
            }
            SingletonMono<GlobalTimePlanner>.Instance.setBattleTimeScale(timeScale);
        }

        //getters

        public ReplayLog getReplayLog() { return replayLog; }
    }
};
