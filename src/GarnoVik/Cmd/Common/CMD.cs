/*
 * Gives the object commands that take a server id short names in this namespace. Each constant has
 * exactly the value of the networking enum member it names. Because they are const, callers
 * compile that value in, so a changed networking enum needs those callers rebuilt.
 */
using NetCMD = Warlanders.Networking.CMD;

namespace GarnoVik.Cmd.Common
{
    /// <summary>
    /// The commands on one object whose first argument must be a server id; each name stands for
    /// the Warlanders.Networking.CMD of the same name.
    /// </summary>
    public static class CMD
    {
        /// <summary>
        /// Only the commands listed here are mirrored; any other command must be used through
        /// Warlanders.Networking.CMD directly.
        /// </summary>
        public const NetCMD TrainMana = NetCMD.TrainMana;
        public const NetCMD CancelManaProduction = NetCMD.CancelManaProduction;
        public const NetCMD FinishNowTrainUnit = NetCMD.FinishNowTrainUnit;
        public const NetCMD FinishNowTrainMana = NetCMD.FinishNowTrainMana;
        public const NetCMD FinishNowClearing = NetCMD.FinishNowClearing;
        public const NetCMD FinishNowBuilding = NetCMD.FinishNowBuilding;
        public const NetCMD FinishNowResearch = NetCMD.FinishNowResearch;
        public const NetCMD OpenItem = NetCMD.OpenItem;
        public const NetCMD UseItem = NetCMD.UseItem;
        public const NetCMD ChangeDefenseArmyTid = NetCMD.ChangeDefenseArmyTid;
        public const NetCMD CancelClearing = NetCMD.CancelClearing;
        public const NetCMD UpgradeTrap = NetCMD.UpgradeTrap;
        public const NetCMD FinishNowTrap = NetCMD.FinishNowTrap;
        public const NetCMD CancelTrap = NetCMD.CancelTrap;
        public const NetCMD RepairTownHall = NetCMD.RepairTownHall;
        public const NetCMD CancelRepair = NetCMD.CancelRepair;
        public const NetCMD FinishNowRepair = NetCMD.FinishNowRepair;
    }
}
