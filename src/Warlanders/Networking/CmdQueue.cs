/*
 * Holds back SendCmd actions that cannot be sent yet and releases them later, one object at a
 * time. A command is held if it needs an object id that is not yet positive. It is also held if a
 * conflicting command for the same object, compared by reference, is in flight in the shared
 * currentActions list or is already waiting. Held commands are kept per object in arrival order.
 * When a command for that object completes, tryToDequeueNextCmd takes the front entry, writes in
 * the entity's id if still needed, and re-runs the hold check. If the command is still blocked, it
 * goes back to the front and is not sent yet.
 */
using GarnoVik.Cmd.Common;
using GarnoVik.Replay;
using System;
using System.Collections.Generic;

namespace Warlanders.Networking
{
    /// <summary>
    ///  Used to order and classify the cmd sent to the server
    /// </summary>
    public class CmdQueue
    {
        /// <summary>
        /// This list belongs to the caller and is only read here, so its contents must reflect the
        /// requests currently in flight.
        /// </summary>
        IList<ClientAction> currentActions;
        IDictionary<object, List<SendCmd>> cmdPerObjectQueue;//each element is the waiting cmd list of an object(building, unit, etc) ordered by time of arraibal
        GameClient gameCl;

        public CmdQueue(IList<ClientAction> currentActions)
        {
            this.currentActions = currentActions;
            // The initial capacity of one is just the starting size. More objects are added as
            // needed.
            cmdPerObjectQueue = new Dictionary<object, List<SendCmd>>(1);// we asume one building having one cmd at a time
        }

        /// <summary>
        /// Tries to enqueue the cmd couse some cmds requires others to be completed finishing the requiered (not necesarly an same object needed)
        /// it also checks for not valid objects(buildings are created at runtime on the client and the server have to name them)
        /// </summary>
        /// <param name="sendCmd"></param>
        /// <returns>True if the cmd need to be enqueue</returns>
        public bool tryToEnqueueCmd(SendCmd sendCmd, bool firstInTheQueue = false)
        {
            // The id check comes first. A command with an invalid id is held without checking its
            // dependencies.
            var needToEnqueue = needToEnqueueBecauseInvalidId(sendCmd);

            if (!needToEnqueue)
            {
                if (hasCMDDependence(sendCmd.getCmd()))
                {
                    CMD[] cmdDependencies = getCMDDependences(sendCmd.getCmd());
                    var cmdCheck = sendCmd.getCmdCheck();
                    // A command that reaches this point must carry a CMDCheck, because
                    // getCmdCheck() is dereferenced without a check.
                    var keyOfBuilding = cmdCheck.getobject();
                    needToEnqueue = needToEnqueueBecauseRequiresCurrCmdsToBeSent(sendCmd, keyOfBuilding, cmdDependencies);
                    // A command being put back at the front is not blocked by the entries waiting
                    // behind it.
                    if (!needToEnqueue && !firstInTheQueue)
                    {
                        needToEnqueue = needToEnqueueBecauseRequiresQueuedCmdsToBeSent(sendCmd, keyOfBuilding, cmdDependencies);
                    }
                }
            }
            if (needToEnqueue)
            {
                var keyOfBuilding = sendCmd.getCmdCheck().getobject();
                // Each object gets its own list, created on first use, and the list is keyed by
                // the object reference from the CMDCheck.
                if (keyOfBuilding != null)
                {
                    List<SendCmd> sendCMDOfBuilding;
                    if (!cmdPerObjectQueue.TryGetValue(keyOfBuilding, out sendCMDOfBuilding))
                    {
                        sendCMDOfBuilding = new List<SendCmd>(1);
                        cmdPerObjectQueue.Add(keyOfBuilding, sendCMDOfBuilding);
                    }
                    // The front insert is used only when re-queueing from the dequeue path, so the
                    // command keeps its place ahead of later arrivals.
                    if (firstInTheQueue)
                        sendCMDOfBuilding.Insert(0, sendCmd);
                    else
                        sendCMDOfBuilding.Add(sendCmd);
                }
            }
            return needToEnqueue;
        }

        /// <summary>
        /// Tries to get the next cmd that might be sent in the queue, (so for instance upgrade cmd might be validated now)
        /// </summary>
        /// <param name="cmdArrived"></param>
        /// <param name="nextCmdToSend"></param>
        /// <returns>True if there is another cmd to process</returns>
        public bool tryToDequeueNextCmd(SendCmd cmdArrived, out SendCmd nextCmdToSend)
        {

            // Only the queue of the completed command's object is consulted. Commands without a
            // CMDCheck release nothing.
            var keyOfBuilding = cmdArrived.hasCmdCheck() ? cmdArrived.getCmdCheck().getobject() : null;
            if (keyOfBuilding != null)
            {
                List<SendCmd> sendCMDOfBuilding;
                if (cmdPerObjectQueue.TryGetValue(keyOfBuilding, out sendCMDOfBuilding))
                {
                    int count = sendCMDOfBuilding.Count;
                    if (count > 0)
                    {
                        nextCmdToSend = sendCMDOfBuilding[0];
                        sendCMDOfBuilding.Remove(sendCMDOfBuilding[0]);
                        // count was taken before the removal, so a count of 1 means the list is
                        // now empty and its key is removed. This keeps the dictionary free of
                        // empty lists.
                        if (count == 1)
                            cmdPerObjectQueue.Remove(keyOfBuilding);

                        // By now the entity is expected to hold its real id. For example, args[0]
                        // "0" on an entity whose id is 57 becomes "57". The key must be a
                        // BaseGameEntity, or the cast throws.
                        if (requieresValidateId(nextCmdToSend.getCmd()) && !isValidId(nextCmdToSend))
                        {
                            nextCmdToSend.setFirstArg(((BaseGameEntity)keyOfBuilding).getID().ToString());
                        }
                        var needToReQueue = tryToEnqueueCmd(nextCmdToSend, firstInTheQueue: true); //if leaves the same cmd again in the queue it may cause an infinite loop ;)
                        // Returns true only if the command can be sent now. If it was queued
                        // again, the caller gets false and the command waits for the next
                        // completion.
                        return !needToReQueue;
                    }
                }
            }
            nextCmdToSend = null;
            return false;
        }

        /// <summary>
        /// The check stops at the first in-flight command with a CMDCheck for the same object. For
        /// example, with dependencies {FinishNowBuilding, CollectResources, CancelConstruction} and
        /// CollectResources in flight on that building, the result is true. Any other command in
        /// flight there gives false.
        /// </summary>
        private bool needToEnqueueBecauseRequiresCurrCmdsToBeSent(SendCmd sendCmd, object objKey, CMD[] cmdDependArr)
        {
            for (int ptr = 0; ptr < currentActions.Count; ptr++)//check that there are not current cmds on the cmdDependArr
            {
                var cmdAction = currentActions[ptr];
                var cmdSent = cmdAction as SendCmd;
                if (cmdSent != null)
                {
                    if (!cmdSent.hasCmdCheck()) continue;// it might be a ping or other commands
                    var otherkKey = cmdSent.getCmdCheck().getobject();

                    // Both sides are typed object, so == compares references and not values.
                    if (objKey == otherkKey)
                    {
                        var cmd = cmdSent.getCmd();
                        var ptr2 = indxOf(cmd, cmdDependArr);
                        if (ptr2 != -1)
                        {// some cmd that might be executed after cmd arrived might ruin it
                            return true;
                        }
                        else return false;//not neccesary to find others cmds since there might be only one cmd per building at a time
                    }
                }
            }
            return false;
        }
        private bool needToEnqueueBecauseRequiresQueuedCmdsToBeSent(SendCmd sendCmd, object objKey, CMD[] cmdDependArr)
        {
            List<SendCmd> sendCMDOfBuilding;
            if (cmdPerObjectQueue.TryGetValue(objKey, out sendCMDOfBuilding))
            {
                // Only the first waiting command for the object decides, since both branches
                // return on the first iteration.
                for (var i = 0; i < sendCMDOfBuilding.Count; ++i)
                {
                    var otherSendCmd = sendCMDOfBuilding[i];
                    var cmd = otherSendCmd.getCmd();
                    var ptr = indxOf(cmd, cmdDependArr);
                    if (ptr != -1)
                    {
                        return true;
                    }
                    else
                        return false;
                }
            }
            return false;
        }
        /// <summary>
        /// The array is scanned from the end and the result is -1 when the command is absent. With
        /// length 3, the indexes checked are 2, 1 and 0, and the final post-decrement leaves ptr at
        /// -1. A match at index 1 breaks with ptr at 1.
        /// </summary>
        private int indxOf(CMD cmdSent, CMD[] cmdArr)
        {
            int ptr = cmdArr.Length;
            while (ptr-- > 0)
            {
                if (cmdSent == cmdArr[ptr])
                {
                    break;
                }
            }
            return ptr;
        }
        private bool needToEnqueueBecauseInvalidId(SendCmd sendCmd)
        {
            if (requieresValidateId(sendCmd.getCmd()) && !isValidId(sendCmd))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// These are the commands whose first argument is an object id, which must be positive
        /// before sending.
        /// </summary>
        private bool requieresValidateId(CMD cmd)
        {
            switch (cmd)
            {
                case CMD.UpgradeBuilding:
                case CMD.CancelConstruction:
                case CMD.CollectResources:
                case CMD.ClearObstacle:
                case CMD.TrainUnit:
                case CMD.Research:
                case CMD.BoostBuilding:
                case CMD.CollectCaravan:
                case GarnoVik.Cmd.Common.CMD.TrainMana:
                case GarnoVik.Cmd.Common.CMD.CancelManaProduction:
                case GarnoVik.Cmd.Common.CMD.FinishNowTrainUnit:
                case GarnoVik.Cmd.Common.CMD.FinishNowTrainMana:
                case GarnoVik.Cmd.Common.CMD.FinishNowClearing:
                case GarnoVik.Cmd.Common.CMD.FinishNowBuilding:
                case GarnoVik.Cmd.Common.CMD.FinishNowResearch:
                case GarnoVik.Cmd.Common.CMD.OpenItem:
                case GarnoVik.Cmd.Common.CMD.UseItem:
                case GarnoVik.Cmd.Common.CMD.ChangeDefenseArmyTid:
                case GarnoVik.Cmd.Common.CMD.CancelClearing:
                case GarnoVik.Cmd.Common.CMD.UpgradeTrap:
                case GarnoVik.Cmd.Common.CMD.FinishNowTrap:
                case GarnoVik.Cmd.Common.CMD.CancelTrap:
                case GarnoVik.Cmd.Common.CMD.RepairTownHall:
                case GarnoVik.Cmd.Common.CMD.CancelRepair:
                case GarnoVik.Cmd.Common.CMD.FinishNowRepair:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Every command listed here has a matching case in getCMDDependences, so the throw there
        /// is not reached from tryToEnqueueCmd.
        /// </summary>
        private bool hasCMDDependence(CMD cmd)
        {
            switch (cmd)
            {
                case CMD.TrainMana:
                case CMD.FinishNowTrainMana:
                case CMD.FinishNowClearing:
                case CMD.FinishNowBuilding:
                case CMD.FinishNowResearch:
                case CMD.UpgradeBuilding:
                case CMD.CancelConstruction:
                case CMD.CollectResources:
                case CMD.UpgradeTrap:
                case CMD.FinishNowTrap:
                case CMD.CancelTrap:
                case CMD.GetPlayerGameState:
                case CMD.CancelClearing:
                    return true;
                default:
                    return false;
            }
        }
        private CMD[] getCMDDependences(CMD cmd)
        {
            switch (cmd)
            {
                case CMD.UpgradeBuilding:
                    // Most pairs are mutual. An upgrade waits for collect, finish-now or cancel on
                    // the same building, and those in turn wait for an upgrade.
                    return new CMD[] { CMD.FinishNowBuilding, CMD.CollectResources, CMD.CancelConstruction };
                case CMD.UpgradeTrap:
                    return new CMD[] { CMD.FinishNowTrap, CMD.CollectResources, CMD.CancelTrap };
                case CMD.FinishNowBuilding:
                case CMD.CancelConstruction:
                    return new CMD[] { CMD.UpgradeBuilding, CMD.CollectResources };
                case CMD.CollectResources:
                    return new CMD[] { CMD.UpgradeBuilding, CMD.FinishNowBuilding, CMD.CancelConstruction };
                case CMD.FinishNowTrap:
                case CMD.CancelTrap:
                    return new CMD[] { CMD.UpgradeTrap };
                case CMD.FinishNowClearing:
                case CMD.CancelClearing:
                    return new CMD[] { CMD.ClearObstacle };
                case CMD.FinishNowResearch:
                    return new CMD[] { CMD.Research };
                case CMD.TrainMana:
                    return new CMD[] { CMD.UpgradeBuilding, CMD.FinishNowBuilding };
                case CMD.FinishNowTrainMana:
                    return new CMD[] { CMD.TrainMana };
                case CMD.GetPlayerGameState:
                    // A game-state request waits while an EndBattle for the same object key is in
                    // flight or queued.
                    return new CMD[] { CMD.EndBattle };
                default:
                    throw new ArgumentException("CMD: " + cmd + " doesn't have a CMD dependence");
            }
        }
        private bool isValidId(SendCmd sndCmd)
        {
            //_id>0;
            int _idVal = 0;
            // A missing or non-numeric first argument parses to 0. So "0", "-3" and "abc" are
            // invalid and "12" is valid. An empty args array throws IndexOutOfRangeException.
            int.TryParse(sndCmd.getArgsArr()[0], out _idVal);
            return (_idVal > 0);
        }
    }


}
