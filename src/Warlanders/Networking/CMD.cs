namespace Warlanders.Networking
{
    /// <summary>
    /// Commands of the game server. HTTP commands carry the number ((int)cmd); socket events the
    /// client emits carry the name, and the events the server pushes use CMDToString.
    /// </summary>
    public enum CMD
    {
        //session and save system
        saveSysGet,
        saveSysSet,
        GetPlayerGameState,
        GetGameStateByTypeAndLevel,
        FinishTutorialStep,
        ChangeName,

        //village
        UpgradeBuilding,
        UpgradeMultipleBuildings,
        UnlockBuilding,
        CancelConstruction,
        FinishNowBuilding,
        BoostBuilding,
        CollectResources,
        BuyResources,
        BuyBuilder,
        BuyGems,
        BuyShield,
        RemoveShield,
        AddResource,
        ClearObstacle,
        CancelClearing,
        FinishNowClearing,
        UpgradeTrap,
        CancelTrap,
        FinishNowTrap,
        RepairTownHall,
        CancelRepair,
        FinishNowRepair,
        UPDATE_BUILDINGS_CELLS,
        UPDATE_ENVIORMENT_CENTER,
        CollectCaravan,
        CaravanCreated,
        OpenItem,
        UseItem,
        DestroyItem,

        //army, spells and research
        TrainUnit,
        CancelUnitProduction,
        FinishNowTrainUnit,
        ChangeDefenseArmyTid,
        TrainMana,
        CancelManaProduction,
        FinishNowTrainMana,
        SetSpell,
        Research,
        FinishNowResearch,

        //battle and replays
        StartScout,
        EndScout,
        EndBattle,
        GetReplay,

        //big map
        GetBigMapCellState,
        IdToCell,
        NodeUpdate,
        NodeRemoved,
        CreateMove,
        DebugCreateMove,
        RecallMove,
        CancelMove,
        FinishNowMove,
        BoostMove,
        AllMoves,
        Teleport,
        FinishNowMoveBaseColdDownTime,

        //quests
        DebugQuestStatus,
        DebugAreaQuestStatus,

        //clans and chat
        CreateClan,
        ChangeClanInfo,
        CheckTagAvailable,
        RequestClanInfo,
        LeaveClan,
        ChangeClanMemberRole,
        KickOutClanMember,
        GetLeaderBoard,
        GetClanLeaderBoard,
        RequestSupportDetails,
        ReportBadBehaviour,

        Notification
    }

    public static class CMDEventNames
    {
        /// <summary>
        /// Name of the socket event the server pushes for the command; commands without their own
        /// event name use the enum name.
        /// </summary>
        public static string CMDToString(this CMD cmd)
        {
            switch (cmd)
            {
                case CMD.CreateMove: return "moves.create";
                case CMD.RecallMove: return "move.return";
                case CMD.CancelMove: return "move.cancel";
                case CMD.FinishNowMove: return "move.finishNow";
                case CMD.BoostMove: return "move.boost";
                case CMD.AllMoves: return "moves.all";
                case CMD.CaravanCreated: return "caravan.created";
                case CMD.NodeUpdate: return "node.update";
                case CMD.NodeRemoved: return "node.removed";
                case CMD.Notification: return "notification";
                case CMD.LeaveClan: return "clan.leave";
                default: return cmd.ToString();
            }
        }
    }
}
