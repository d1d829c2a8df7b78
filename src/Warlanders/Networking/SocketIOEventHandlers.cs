/*
 * Turns socket.io events from the server into changes in client state: moves on the big map, map
 * nodes, caravans and server notices. Each handler reads the JSON payload from e.dataNode and
 * works on shared singletons, mainly the BigMap move controller and graph and the main player from
 * DataPersistent, so these must exist before events arrive. Move handlers look a move up with
 * indxOfMoveInfo, where -1 means the client does not know it. Create-style events then add the
 * move, while change-style events on an unknown move are dropped. AllMoves loads a full batch and
 * raises OnMovesStartLoading before it and OnMovesLoaded after it.
 */
using SocketIO;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SimpleJSON;
using static Warlanders.Networking.Client;
using GarnoVik.Loading;

namespace Warlanders.Networking
{
    /// <summary>
    /// Class that handle all the events from the Server 
    /// </summary>
    public class SocketIOEventHandlers
    {
        /// <summary>
        /// Both events use this signature. Subscribers learn when a full move batch from AllMoves
        /// starts and when it ends.
        /// </summary>
        public delegate void MovesLoaded();
        public event MovesLoaded OnMovesStartLoading;
        public event MovesLoaded OnMovesLoaded;

        public SocketIOEventHandlers()
        {
        }

        /// <summary>
        /// socket.io event is new moves.create
        /// </summary>
        /// <param name="e"></param>
        public void CreateMove(SocketIOEvent e)
        {
            JSONNode jsonNodeData = e.dataNode;
            // The move is matched by type, origin, destination, player and completion time rather
            // than by id. It is updated in place if found, and otherwise added under its own id.
            BigMapMoveInfo moveInfo = GameStateVP400.getBigMapMoveInfoFromJSON(jsonNodeData, SingletonMono<BigMap>.Instance.getMoveController());
            int moveInfoIndex = SingletonMono<BigMap>.Instance.getMoveController().indxOfMoveInfo(
                                moveInfo.moveTID, moveInfo.origin, moveInfo.dest, moveInfo.playerID, moveInfo.completeTime);

            if (moveInfoIndex != -1)
            {
                SingletonMono<BigMap>.Instance.getMoveController().updateMoveAt(moveInfoIndex, moveInfo);
            }
            else
            {
                SingletonMono<BigMap>.Instance.getMoveController().createAndAddMovableItem(moveInfo, moveInfo.moveID);
            }
        }
        /// <summary>
        /// socket.io event is new move.retrun
        /// </summary>
        /// <param name="e"></param>
        public void RecallMove(SocketIOEvent e)
        {
            JSONNode jsonNodeData = e.dataNode;
            // The move id is read from the "i" field. The payload is parsed into a move only when
            // the id is already known, so a recall for an unknown move changes nothing.
            int moveID = jsonNodeData["i"].AsInt;
            int moveInfoIndex = SingletonMono<BigMap>.Instance.getMoveController().indxOfMoveInfo(moveID);
            if (moveInfoIndex != -1)
            {
                BigMapMoveInfo newMoveInfo = GameStateVP400.getBigMapMoveInfoFromJSON(jsonNodeData, SingletonMono<BigMap>.Instance.getMoveController());
                SingletonMono<BigMap>.Instance.getMoveController().updateMoveAt(moveInfoIndex, newMoveInfo);
            }
        }
        /// <summary>
        /// socket.io event is move.cancel
        /// </summary>
        /// <param name="e"></param>
        public void CancelMove(SocketIOEvent e)
        {
            JSONNode jsonNodeData = e.dataNode;
            int moveID = jsonNodeData["i"].AsInt;
            int moveInfoIndex = SingletonMono<BigMap>.Instance.getMoveController().indxOfMoveInfo(moveID);
            if (moveInfoIndex != -1)
            {
                // The main player's base-move system is told first, and then the controller
                // cancels the move at that index.
                Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().moveIsBeingToCancel(moveID);
                SingletonMono<BigMap>.Instance.getMoveController().cancelMoveAt(moveInfoIndex);
            }
        }
        /// <summary>
        /// socket.io event is move.finishNow
        /// </summary>
        /// <param name="e"></param>
        public void FinishNowMove(SocketIOEvent e)
        {
            JSONNode jsonNodeData = e.dataNode;
            int moveID = jsonNodeData["i"].AsInt;
            int moveInfoIndex = SingletonMono<BigMap>.Instance.getMoveController().indxOfMoveInfo(moveID);
            if (moveInfoIndex != -1)
            {
                // This call takes the move id, not the index. The index only decides whether the
                // call is made.
                SingletonMono<BigMap>.Instance.getMoveController().finishNowMove(moveID);
            }
        }
        /// <summary>
        /// socket.io event for a boosted move
        /// </summary>
        /// <param name="e"></param>
        public void BoostMove(SocketIOEvent e)
        {
            JSONNode jsonNodeData = e.dataNode;
            int moveID = jsonNodeData["i"].AsInt;
            int moveInfoIndex = SingletonMono<BigMap>.Instance.getMoveController().indxOfMoveInfo(moveID);
            if (moveInfoIndex != -1)
            {
                BigMapMoveInfo newMoveInfo = GameStateVP400.getBigMapMoveInfoFromJSON(jsonNodeData, SingletonMono<BigMap>.Instance.getMoveController());
                SingletonMono<BigMap>.Instance.getMoveController().updateMoveAt(moveInfoIndex, newMoveInfo);
            }
        }

        /// <summary>
        /// socket.io event is moves.all
        /// </summary>
        /// <param name="e"></param>
        public void AllMoves(SocketIOEvent e)
        {
            if (OnMovesStartLoading != null)
            {
                OnMovesStartLoading();
            }
            // The batch is under "m". The controller and the main player are fetched once for the
            // whole loop.
            JSONArray jsonNodeData = e.dataNode["m"].AsArray;
            JSONNode jsonNodeMove;
            BigMapMoveInfo moveInfo;
            MoveController moveCont = SingletonMono<BigMap>.Instance.getMoveController();
            Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
            for (int i = 0; i < jsonNodeData.Count; i++)
            {
                // Each move is parsed and applied in its own try block. A bad entry is logged and
                // skipped, the rest still load, and OnMovesLoaded still fires.
                try
                {
                    jsonNodeMove = jsonNodeData[i];
                    moveInfo = GameStateVP400.getBigMapMoveInfoFromJSON(jsonNodeMove, moveCont);
                    bool isMoveForTheMainPlayer = moveInfo.playerID == mainPlayer.getPlayerInfo().getPlayerID();
                    // Moves of other players skip the switch and only reach the controller below.
                    int moveInfoIndex = moveCont.indxOfMoveInfo(moveInfo.moveID);
                    if (isMoveForTheMainPlayer)
                    {
                        // For the main player, a move is attached to the matching system only when
                        // that system has no move yet, so a move already set there is kept. The
                        // cast to BigMapUnitMoveInfo throws for any other move type, and the catch
                        // then skips that move, including the controller step.
                        switch (moveInfo.moveTID)
                        {
                            case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
                                UnitsSys scoutSys = mainPlayer.getScoutSys();
                                if (scoutSys.getMoveInfo() == null)
                                {
                                    scoutSys.setBigMapMoveInfo((BigMapUnitMoveInfo)moveInfo);
                                }
                                break;
                            case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
                                AttackSys attackSys = mainPlayer.getAttackSys();
                                bool hasTheMoveAlreadySet = attackSys.getMoveInfo() != null;
                                if (!hasTheMoveAlreadySet)
                                {
                                    attackSys.setBigMapMoveInfo((BigMapUnitMoveInfo)moveInfo);
                                }
                                // Runs whenever the army is away from its base, even when its move
                                // was already set.
                                if (!attackSys.isAtMyBase())
                                {
                                    attackSys.identifyWhichUnitsAreSentToAttack();
                                }

                                break;
                            case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
                                SupportSys supportSys = mainPlayer.getSupportSys();
                                bool hasTheMoveAlreadyBeenSet = supportSys.getMoveInfo() != null;
                                if (!hasTheMoveAlreadyBeenSet)
                                {
                                    supportSys.setBigMapMoveInfo((BigMapUnitMoveInfo)moveInfo);
                                }
                                break;

                            case TID.TID_BIG_MAP_MOVABLE_BASE:
                                MoveBaseSys moveBaseSys = mainPlayer.getBigMapMoveBaseSys();
                                bool hasTheBuildingNewBaseMoveAlreadyBeenSet = moveBaseSys.getMoveInfo() != null;
                                if (!hasTheBuildingNewBaseMoveAlreadyBeenSet)
                                {
                                    moveBaseSys.setBigMapMoveInfo((BigMapUnitMoveInfo)moveInfo);
                                }
                                break;
                        }
                    }

                    if (moveInfoIndex != -1)
                    {
                        moveCont.updateMoveAt(moveInfoIndex, moveInfo);
                    }
                    else
                    {
                        moveCont.createAndAddMovableItem(moveInfo, moveInfo.moveID);
                    }
                }
                catch (System.Exception e2)
                {
                    Debug.LogError("Error In moves. Check WHY " + e2);
                }
            }
            if (OnMovesLoaded != null)
            {
                OnMovesLoaded();
            }
        }
        /// <summary>
        /// Evento socket.io -> Actualiza o crea un nuevo nodo en la posicion p del map , tambien es usado por NotifyNewUnit
        /// </summary>
        /// <param name="e"></param>
        public void NodeUpdate(SocketIOEvent e)
        {
            JSONNode node = e.dataNode["n"];
            BigMapNodeInfo nodeInfo = new BigMapNodeInfo();
            GameStateVP400.setBigMapNodeInfoFromJSON(nodeInfo, node);
            Point bigMapCell = nodeInfo.cell;
            // The node's cell is converted from big map grid space to sector grid space and then
            // to a sector index. That index decides whether the client has this part of the map
            // cached.
            Point sectorCell = bigMapCell.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
            int sectorIndex = GridExtensions.cellToIndx(sectorCell, Constants.BIG_MAP_SECTOR_GRID_SPACE);
            BigMapRefresh bigMapRef = SingletonMono<BigMap>.Instance.getBigMapRefresh();
            int[] sectorsToLoad = new int[] { sectorIndex };
            bool isTheSectorLoaded = bigMapRef.areTheseCellsLoaded(sectorsToLoad);
            if (isTheSectorLoaded)
            {
                //Si el sector esta en la cache del cliente, actualiza la imagen
                //en caso de no existe el nodo devuelve falso
                bool isUpdated = SingletonMono<BigMap>.Instance.getGraph().updateNodeByCell(nodeInfo.cell, nodeInfo);

                if (!isUpdated)
                {
                    //si el nodo no existe se crea
                    SingletonMono<BigMap>.Instance.createAndAddBigMapNode(nodeInfo);
                }
            }
            else
            {
                // When the sector is not loaded, the update goes to BigMapRefresh under its sector
                // index instead of being applied now.
                bigMapRef.tryToEnqueNodeUpdate(sectorIndex, nodeInfo);
            }
        }

        /// <summary>
        /// Evento socket.io -> Destruye nodo en la posicion p de big map
        /// </summary>
        /// <param name="e"></param>
        public void NodeRemoved(SocketIOEvent e)//destroy
        {
            JSONNode node = e.dataNode["n"];
            // The removal payload only needs the x and y of the node's cell. A cell with no node
            // info is ignored.
            Point nodeCell = new Point(node["x"].AsInt, node["y"].AsInt);
            BigMapNodeInfo bigMapInfo = SingletonMono<BigMap>.Instance.getGraph().getNodeInfo(nodeCell);
            if (bigMapInfo != null)
            {
                SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(bigMapInfo.ID, true);
            }
        }

        /// <summary>
        /// Evento socket.io -> Evento que devuelve el back con el bigmap si el cliente lo había pedido
        /// Parsea el json que le llega y carga la info en el big map
        /// </summary>
        /// <param name="e"></param>
        public void GetBigMapCellState(SocketIOEvent e)
        {
            SingletonMono<BigMap>.Instance.getBigMapRefresh().reqDone(e.dataNode);
        }
        #region deprecated
        /// <summary>
        /// Evento socket.io -> Evento para crear nuevos caravans en el jugador
        /// </summary>
        /// <param name="e"></param>
        public void CaravanCreated(SocketIOEvent e)
        {
            // The error is logged on every call, but the event is still processed.
            Debug.LogError("CaravanCreated socket notification is deprecated.");
            JSONNode node = e.dataNode;
            string player = node["i"].Value;


            // Caravans are loaded only for the main player, found by comparing the "i" string with
            // the player id, and only when that player's battle map scene is cached.
            if (player.Equals(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID()))
            {

                if (!SingletonMono<SceneManager>.Instance.isMainPlayerBattleMapSceneCached())
                {
                    return;
                }
                JSONArray basePositionsNode = node["c"].AsArray;
                GameStateVP400.loadCaravans(basePositionsNode);
            }
        }
        #endregion deprecated

        /// <summary>
        /// Manages the notifications sent from the server.
        /// </summary>
        /// <param name="e"></param>
        public void Notification(SocketIOEvent e)
        {
            var data = e.dataNode;
            // The "t" field is read as an int and cast to TID to pick the notice type. Types other
            // than the two below are ignored.
            TID notificationType = (TID)data["t"].AsInt;
            switch (notificationType)
            {
                case TID.TID_NOTIFICATION_SERVER_SHUTTING_DOWN:
                    int endTime = data["ct"].AsInt;
                    // The "ct" end time is turned into seconds left. Nothing is shown once that is
                    // zero or less.
                    float remainingTime = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(endTime);
                    if (remainingTime > 0)
                    {
                        // Rounded up so any part of a minute counts: 90 s gives 1.5 and shows 2,
                        // and 30 s shows 1. The value replaces the <count> placeholder in the
                        // localized text.
                        int timeInMinutes = Mathf.CeilToInt(remainingTime / 60);
                        KeyValuePair<string, string> minutesToReplace = new KeyValuePair<string, string>("<count>", timeInMinutes.ToString());
                        string toShow = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SERVER_SHUTTING_DOWN_TEXT, minutesToReplace);
                        SingletonMono<BothGUIManager>.Instance.showMessage(toShow, Color.white);
                    }
                    break;
                case TID.TID_NOTIFICATION_SERVER_SHUT_DOWN:
                    // A shut-down notice disconnects the client at once.
                    Client.disconnect();
                    break;
                default:
                    break;
            }
        }
    }
}
