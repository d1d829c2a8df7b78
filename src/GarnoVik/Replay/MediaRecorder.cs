/*
 * Records an attack battle so it can be replayed, in one of two formats chosen by the static
 * MediaReplay.USE_DT_REPLAY_ON flag. The constructor subscribes to the attack items' spawn event
 * and the battle controller's start and end events. In frame mode, spawns are buffered and written
 * with each frame's dt into a memory stream by recordFrame. In command mode, each spawn becomes a
 * timestamped BattleCMD. When the battle ends, completeReplay writes the sequence, rewards,
 * destruction percentage and start and end times into the ReplayLog, which createReplayLog must
 * have built beforehand.
 */
using System.Collections.Generic;
using SimpleJSON;
using System.Collections;
using UnityEngine;
using System;

namespace GarnoVik.Replay
{
    /// <summary>
    /// One spawn buffered in frame mode: the attack item's TID and the map cell it was placed on,
    /// later written as three ints by recordFrame.
    /// </summary>
    public struct SpawnInfo
    {
        public TID spawnTID;
        public Point spawnCell;

        public SpawnInfo(TID t, Point c) {
            spawnTID = t;
            spawnCell = c;
        }
    };

    public class MediaRecorder
    {
        /// <summary>
        /// Only one storage set is built. battleCmds exists in command mode, while spawnInfos and
        /// memStream exist in frame mode.
        /// </summary>
        private IList<BattleCMD> battleCmds;
        private ReplayLog replayLog;
        private ReplayMemoryStream memStream;
        private IList<SpawnInfo> spawnInfos;

        /// <summary>
        /// Set by onStartBattle and cleared by onEndBattle; recordFrame writes nothing while it is
        /// false.
        /// </summary>
        private bool recording;
        /// <summary>
        /// Both times are seconds from GlobalTimePlanner.nowSec. startTS stays 0 if the start event
        /// never fired, which completeReplay checks.
        /// </summary>
        private double startTS;
        private double endTS;
        /// <summary>
        /// Example: with 5 attack items the code is 6, which MediaReplay.updateCMDs sees as not
        /// less than getNumItems() and treats as the end of the battle.
        /// </summary>
        private int endBattleBtnCode = -1;
        private int prevSpawnCount = 0;

        public MediaRecorder()
        {
            // The mode is fixed here; the collections of the other mode stay null, so the flag
            // must not change while this recorder is in use.
            if (MediaReplay.USE_DT_REPLAY_ON)
            {
                spawnInfos = new List<SpawnInfo>(100);
                memStream = new ReplayMemoryStream();
            }
            else {
                battleCmds = new List<BattleCMD>(200);
            }
            
            replayLog = null;
            // These subscriptions stay on the shared BattleMap objects until clear() removes them.
            AttackItems atkItems = SingletonMono<BattleMap>.Instance.getAttackManager().getAttackItems();
            atkItems.OnItemSpawn += handleOnItemSpawn;
            // Past the item list, so the replay takes it for the end of the battle and no item.
            endBattleBtnCode = atkItems.getNumItems() + 1;

            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnEndBattle += onEndBattle;
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnStartBattle += onStartBattle;
        }

        private void onStartBattle()
        {
            recording = true;
            startTS = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
        }

        /// <summary>
        /// Each call while recording appends one frame: the float dt, a one-byte spawn count, then
        /// three ints (TID, cell x, cell y) per spawn. A frame with no spawns is still written, so
        /// the replay can rebuild the exact dt sequence.
        /// </summary>
        public void recordFrame(float dt)
        {
            if (!recording) return;
            if (MediaReplay.USE_DT_REPLAY_ON)
            {
                // The count is stored in a single byte, matching the ReadByte in
                // MediaReplay.update.
                byte spawnCount = (byte)spawnInfos.Count;
                memStream.WriteFloat(dt);
                memStream.WriteByte(spawnCount);
                if (spawnCount > 0)
                {
                    for (int i = 0; i < spawnCount; i++)
                    { 
                        memStream.WriteInt((int)spawnInfos[i].spawnTID);
                        memStream.WriteInt(spawnInfos[i].spawnCell.x);
                        memStream.WriteInt(spawnInfos[i].spawnCell.y);
                    }
                    // Cleared after writing, so each buffered spawn lands in exactly one frame;
                    // spawns raised between two calls go into the next frame.
                    spawnInfos.Clear();
                }
            }
        }

        private void onEndBattle()
        {
            recording = false;
            // In command mode the synthetic end command below also takes this moment as its
            // timestamp, so the replay ends the battle at the recorded time.
            endTS = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
            //artificially add end battle button
            if (!MediaReplay.USE_DT_REPLAY_ON)
            {
                handleOnItemSpawn(endBattleBtnCode, new Point(0,0));
            }
            completeReplay();
        }

        /// <summary>
        /// selected is the index into the attack item list. Command mode stores it directly with
        /// the current time; frame mode stores the item's TID instead.
        /// </summary>
        private void handleOnItemSpawn(int selected, Point cell)
        {
            if (!MediaReplay.USE_DT_REPLAY_ON)
            {
                BattleCMD record = new BattleCMD();
                record.atkItemIndx = selected;
                record.cell = cell;
                record.timeStamp = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
                battleCmds.Add(record);
            }
            else
            {
                // Frame mode records the spawned item by its TID, which the replay maps back to
                // its index.
                spawnInfos.Add(new SpawnInfo(SingletonMono<BattleMap>.Instance.getAttackManager().getAttackItems().getItems()[selected].getTID(), cell));
            }
        }

        /// <summary>
        /// Must be called before the battle ends, because completeReplay and the getters write to
        /// and read from replayLog.
        /// </summary>
        public void createReplayLog(JSONNode replayN)
        {
            replayLog = new ReplayLog(replayN);
        }

        /// <summary>
        /// Reads the current gold, food and stone rewards and the destruction percentage from
        /// BattleInfo at the moment the battle ends.
        /// </summary>
        private void completeReplay()
        {
            BattleController battleCtrl = SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController();
            BattleInfo bInfo = battleCtrl.getBattleInfo();
            int goldResouce = bInfo.getCurResourceReward(EResource.GOLD);
            int foodRes = bInfo.getCurResourceReward(EResource.FOOD);
            int stoneRes = bInfo.getCurResourceReward(EResource.STONES);

            replayLog.saveAttackItems();
            if (MediaReplay.USE_DT_REPLAY_ON)
            {
                // The whole frame stream becomes one string under bi.sq, which MediaReplay reads
                // back through its ReplayMemoryStream constructor.
                String replayStr = memStream.getDataAsStrAndClose();
                replayLog.getReplayData()["bi"]["sq"] = replayStr;
            }
            else {
                replayLog.saveBattleCmdsSeq(battleCmds);
            }
            replayLog.saveReward(goldResouce, foodRes, stoneRes);
            replayLog.savePercentageDestroyed(bInfo.getCurPercentageDestroyed());
            // A battle that ended without a start event gets a start equal to its end, giving a
            // zero-length time span.
            if (startTS == 0) 
            {
                startTS = endTS;
            }
            // Times are truncated to whole seconds and stored as strings under bi.ts.st and
            // bi.ts.ct.
            replayLog.getReplayData()["bi"]["ts"]["st"] = ((int)startTS).ToString();
            replayLog.getReplayData()["bi"]["ts"]["ct"] = ((int)endTS).ToString();
        }

        /// <summary>
        /// Detaches all three handlers from the BattleMap singletons. Without this the recorder
        /// keeps receiving events after its battle.
        /// </summary>
        public void clear()
        {
            SingletonMono<BattleMap>.Instance.getAttackManager().getAttackItems().OnItemSpawn -= handleOnItemSpawn;
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnEndBattle -= onEndBattle;
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnStartBattle -= onStartBattle;
        }

        //gets

        public JSONNode getLongReplay()
        {
            // Returns the live node, so changes made by the caller also change this recorder's
            // replay data.
            return replayLog.getReplayData();
        }

        /// <summary>
        /// Builds a new node with the id, ex, and the pi of both sides, plus clan only where
        /// present, and a battle info section without the sequence data.
        /// </summary>
        public JSONNode getShortReplay()
        {
            JSONNode rd = replayLog.getReplayData();
            JSONNode sr = new JSONClass();

            sr["i"] = rd["i"].Value;
            sr["s"] = 2.ToString();
            sr["ex"] = rd["ex"].Value;
            sr["ai"]["pi"] = rd["ai"]["pi"];
            sr["dgs"]["pi"] = rd["dgs"]["pi"];
            // Clan entries are copied only when they exist in the full replay, so the short replay
            // holds no empty clan nodes.
            if(rd["ai"]["clan"] != null)
            {
                sr["ai"]["clan"] = rd["ai"]["clan"];
            }

            if (rd["dgs"]["clan"] != null)
            {
                sr["dgs"]["clan"] = rd["dgs"]["clan"];
            }

            // Serialising and parsing again gives an independent copy of bi, so removing sq here
            // leaves the long replay untouched.
            sr["bi"] = JSONNode.Parse(rd["bi"].ToString());
            sr["bi"].Remove("sq");

            return sr;
        }
    };
};
