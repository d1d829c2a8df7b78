/*
 * Answers some commands locally instead of posting them to the command endpoint.
 * GetPlayerGameState loads an NPC level as JSON, reading it straight from disk in debug testing or
 * fetching it through client.GET from a level path. GetReplay is served from the cached replay or
 * from a replay file path. GetBigMapCellState builds a {"c":[...]} array from an in-memory table
 * of all cells and completes synchronously. Any other command completes at once with status 501.
 */
using GarnoVik.Cmd.Common;
using GarnoVik.Replay;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Warlanders.Networking
{
    public class LocalSendCmd : ClientAction
    {
        Stack<string> argsStack;
        /// <summary>
        /// The static table is built once on first use and kept for every later instance.
        /// </summary>
        static BigMapReadAll bmReadAll;

        CMD cmdID;
        string[] args;
        public LocalSendCmd(GameClient client, CMD cmdID, Action<ClientAction> onCmdComplete, params string[] args) : base(client, onCmdComplete)
        {
            this.cmdID = cmdID;
            this.args = args;
        }
        public override void send()
        {
            switch (cmdID)
            {
                case CMD.GetPlayerGameState:
                    string resource;
                    string levelName = string.Empty;
                    // In debug testing, the level file is read synchronously and completion fires
                    // inside send(). args[0] must match an NPC Name, or npcModel stays null and
                    // LevelFile throws.
                    if (GUIDebugMenu.debugTesting)
                    {
                        var NPC = NPCModel.getAllExcelRows();
                        NPCModel npcModel = null;
                        for (int i = 0; i < NPC.Length; i++)
                        {
                            if (args[0] == NPC[i].Name)
                            {
                                npcModel = NPC[i];
                                break;
                            }
                        }
                        var levelFile = npcModel.LevelFile;
                        resource = File.ReadAllText(levelFile);
                        onRequestCompleteHandlerForGetPlayerGameState(HttpStatusCode.OK, resource, "application/json");
                    }
                    else
                    {
                        string npcName = args[0];
                        // The path has the form level/gamestates/<npc name>.json, resolved by
                        // getConcatPath.
                        levelName = InputOutputString.getConcatPath("level/gamestates/") + npcName + ".json";
                        client.GET(levelName, null, onRequestCompleteHandlerForGetPlayerGameState);
                    }
                    break;
                case CMD.GetReplay:
                    var replayID = args[0];
                    var replayCached = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getReplayCached();
                    if (replayCached != null &&
                        replayCached.getReplayID().Equals(replayID) &&
                        replayCached.isLongReplay()
                        )
                    {
                        this.onRequestCompleteHandlerForGetPlayerGameState(HttpStatusCode.OK, replayCached.getReplayData().ToString(), "application/json");
                        return;
                    }

                    var path = InputOutputString.getConcatPath("replays/" + replayID+".json");
                    client.GET(path, null, onRequestCompleteHandlerForGetPlayerGameState);
                    break;

                case CMD.GetBigMapCellState:
                    //the resquest is batched, so we need to request the cells one by one
                    //we parse the cells and bake into a single string, then we reply ourselves
                    int stackSize = args.Length;
                    argsStack = new Stack<string>(stackSize);
                    while (stackSize-- > 0)
                    {
                        // The args are pushed in reverse so that Pop returns them in their
                        // original order. For example, args "3","1","8" are pushed as 8, 1, 3, and
                        // 3 is popped first.
                        argsStack.Push(args[stackSize]);
                    }
                    // Each cell is resolved through a recursive call between processStackArg and
                    // its handler. All of it is synchronous, so completion fires before send()
                    // returns.
                    processStackArg();
                    break;
                default:
                    // Unhandled commands complete immediately, and notImplemented() then reports
                    // true.
                    setResponseWWW(HttpStatusCode.NotImplemented, "{}", "json");
                    onCmdComplete();
                    break;
            }
        }

        protected void onRequestCompleteHandlerForGetPlayerGameState(HttpStatusCode resStatus, string resStr, String contentType)
        {
            setResponseWWW(resStatus, resStr, contentType);
            onCmdComplete();
        }

        void processStackArg()
        {
            int cellID = int.Parse(argsStack.Pop());
            if (bmReadAll == null)
            {
                bmReadAll = new BigMapReadAll();// load all bigmap cells.. we keep it on memory
            }
            // The key is the cell id padded to five digits, so cell 42 becomes bm_cell_id00042.
            // Debug.Assert only logs, and a missing key still throws on the indexer.
            string cellIDKey = "bm_cell_id" + cellID.ToString("00000");
            UnityEngine.Debug.Assert(bmReadAll.cellID.ContainsKey(cellIDKey), "BigMap trying to resolve an unknown cellID");
            onRequestCompleteHandlerForGetBigMapCellState(HttpStatusCode.OK, bmReadAll.cellID[cellIDKey]);
        }
        protected void onRequestCompleteHandlerForGetBigMapCellState(HttpStatusCode resStatus, string resStr)
        {
            var res = JSONNode.Parse(resStr).AsObject;
            if (response==null)
            {
                var mainObj = JSONNode.Parse("{}");
               
                var arr = new JSONArray();
                mainObj["c"] = arr;
                arr.Add(res);
                //ok we set the response
                setResponseWWW(resStatus, mainObj.ToString());
            }

            else
            {
                //queue res into response array
                JSONArray rArr = response["c"].AsArray;
                rArr.Add(res);
            }
            if (argsStack.Count > 0)
            {
                processStackArg();
            }
            else
            {
                // Completion fires once, after the last cell has been added.
                onCmdComplete();
            }
        }

        public CMD getCmd() { return cmdID; }
        public string[] getArgs() { return args; }

    }
}
