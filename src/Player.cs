/*
 * Holds one player's state in two layers. PlayerInfo wraps a string-keyed dictionary of raw values
 * under short keys and casts them on each read. Player bundles the per-player subsystems handed to
 * its constructor. The PlayerInfo setters write straight into that dictionary, and three of them
 * raise events; setPlayerLevel also sends a node update to the server, fires one analytics event
 * per level gained and saves the level under CURRENT_LEVEL. Player.levelUp goes through
 * setPlayerLevel, so both level events fire, and only a main player gets a trigger system and a
 * teleport.
 */
using UnityEngine;
using System.Collections.Generic;

public class Player
{
    /// <summary>
    /// Reads use direct casts, so each key must hold the exact boxed type its getter expects, and a
    /// missing key throws KeyNotFoundException from the dictionary indexer.
    /// </summary>
    public class PlayerInfo
    {
        public delegate void TimeChanged(double cTime);
        public delegate void PlayerCellChanged(Point cell);

        public event TimeChanged OnShieldTimeChanged;
        public event PlayerCellChanged OnPlayerCellChanged;
        /// <summary>
        /// Uses Player.PlayerLevelUp and is raised by setPlayerLevel with the new level after that
        /// level has been saved.
        /// </summary>
        public event PlayerLevelUp OnPlayerLevelChanged;

        /// <summary>
        /// Short keys in use are pid, pn, xp, l, t, m, h, sct, ua and cr; an xp stored as a boxed
        /// long, for example, would make getPlayerXP throw on unboxing.
        /// </summary>
        Dictionary<string, object> data;

        public PlayerInfo(Dictionary<string, object> data)
        {
            // Keeps the caller's dictionary by reference, so every setter also changes the object
            // getData hands out and anything else that holds it.
            this.data = data;
        }

        public string getPlayerID()
        {
            return (string)this.data["pid"];
        }

        public string getPlayerName()
        {
            return (string)this.data["pn"];
        }

        public int getPlayerXP()
        {
            return (int)this.data["xp"];
        }

        public int getPlayerLevel()
        {
            return (int)this.data["l"];
        }

        public TID getType()
        {
            // The t value is unboxed as an int and then converted to TID.
            return (TID)(int)this.data["t"];
        }

        public Point getMapCell()
        {
            return (Point)this.data["m"];
        }

        public int getHonor()
        {
            return (int)this.data["h"];
        }

        public void setMapCell(Point mapCell)
        {
            this.data["m"] = mapCell;

            // Listeners run after the new cell is stored, so they can read it back with
            // getMapCell.
            if (this.OnPlayerCellChanged != null)
            {
                this.OnPlayerCellChanged(mapCell);
            }
        }

        public int getMapCellID()
        {
            // The big-map cell is converted into sector grid space first, and the index comes from
            // flattening that converted cell, not the raw one.
            Point mapInSector1 = getMapCell().gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
            int ret = mapInSector1.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);

            return ret;
        }

        public double getShieldCT()
        {
            return (double)this.data["sct"];
        }

        public bool isUnderAttack()
        {
            // ua holds a time value given to GlobalTimePlanner; the player counts as under attack
            // until the planner reports that time complete.
            return !(SingletonMono<GlobalTimePlanner>.Instance.isComplete((double)this.data["ua"]));
        }

        public int getCrowns()
        {
            return (int)this.data["cr"];
        }

        public Dictionary<string, object> getData()
        {
            return this.data;
        }

        /// <summary>
        /// Stores the id as a string, the type getPlayerID reads back.
        /// </summary>
        public void setPlayerID(int pid)
        {
            this.data["pid"] = pid.ToString();
        }

        public void setPlayerName(string pn)
        {
            this.data["pn"] = pn;
        }

        public void setPlayerXP(int pxp)
        {
            this.data["xp"] = pxp;
        }

        public void setPlayerLevel(int level)
        {
            // Stored first, so the network message, the saved value and the listeners below all
            // see the new level.
            this.data["l"] = level;

            // No node update is sent while a scene is loading, but the analytics and save steps
            // below still run.
            if (!SingletonMono<SceneManager>.Instance.isLoadingScene())
            {
                Point cell = getMapCell();

                SimpleJSON.JSONNode msgUpd = new SimpleJSON.JSONClass();

                // The node id comes from the main player, not from this PlayerInfo, so the update
                // always targets the main player's node.
                msgUpd["i"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
                // Coordinates and level travel as strings inside the nested m and n objects of the
                // JSON message.
                msgUpd["m"]["x"] = cell.x.ToString();
                msgUpd["m"]["y"] = cell.y.ToString();
                msgUpd["n"]["l"] = level.ToString();
                Warlanders.Networking.Client.emitCmd(Warlanders.Networking.CMD.NodeUpdate, msgUpd.ToString());
            }

            //Send event player_reach_level for crt levels;

            int last_player_level = int.Parse(Singleton<SaveSys>.Instance.getString("CURRENT_LEVEL", "1", SaveSys.Mode.Local));

            // Sends one event per level crossed since the saved level: a saved 3 and a new level
            // of 6 give events for 4, 5 and 6, while a level at or below the saved one sends
            // nothing.
            if (last_player_level < level)
            {
                //send untill the current one
                for (int i = last_player_level; i < level; i++)
                {
                    CustomEventsSystem.sendEvent_player_reach_level(i + 1);
                }
            }

            // Overwritten even when the level went down, so the next call compares against this
            // value.
            Singleton<SaveSys>.Instance.setString("CURRENT_LEVEL", level.ToString(), SaveSys.Mode.LocalAndServer);

            if (this.OnPlayerLevelChanged != null)
            {
                this.OnPlayerLevelChanged(level);
            }
        }

        public void setShieldCT(double sh)
        {
            this.data["sct"] = sh;

            if (this.OnShieldTimeChanged != null)
            {
                OnShieldTimeChanged(sh);
            }
        }

        public void setCrowns(int crowns)
        {
            this.data["cr"] = crowns;
        }

        public void setPlayerTID(TID tid)
        {
            this.data["t"] = tid;
        }

        public void dispose()
        {
            // Only drops subscribers; the data dictionary and its values stay as they are.
            this.OnShieldTimeChanged = null;
            this.OnPlayerCellChanged = null;
            this.OnPlayerLevelChanged = null;
        }
    }

    //---------------------------------------

    public event PlayerLevelUp OnPlayerLevelUp;
    /// <summary>
    /// Shared by Player.OnPlayerLevelUp and PlayerInfo.OnPlayerLevelChanged.
    /// </summary>
    public delegate void PlayerLevelUp(int level);
    /// <summary>
    /// Set once in the constructor; it decides whether the trigger system and teleport exist.
    /// </summary>
    private bool mainP;
    PlayerInfo playerInfo;

    private ClanSys clanSys;

    AttackSys attackSys;
    ScoutSys scoutSys;
    SupportSys supportSys;
    ManaSys manaSys;

    DailyQuestSys dailyQuestSys = null;

    private ChapterPerArea chPerArea = null;

    private ItemInventory itemInventory = null;
    private SpellEquipped spellEquipped = null;
    private ResearchInfo reserachInfo = null;
    private ResourceManager resourceManager = null;

    private MoveBaseSys moveBaseSys = null;

    private GarnoVik.Replay.ReplaySys replaySys = null;

    private CaravanManager caravanM = null;

    private CaptureManager captureManager = null;

    private Honor honor = null;

    private Leagues leagues = null;

    private GarnoVikTriggerSys triggerSys = null;

    private Teleport teleport = null;

    AchievementSys achievementSys;

    public Player(bool isMainP, PlayerInfo playerInfo, AttackSys attackSys, ScoutSys scoutSys, SupportSys supportSys, MoveBaseSys moveBaseSys,
                  ManaSys manaSys, DailyQuestSys questSys, ChapterPerArea chPerArea, ItemInventory itemInventory,
                  SpellEquipped spellEquipped, ResearchInfo reserachInfo, ResourceManager resourceManager, GarnoVik.Replay.ReplaySys replaySys,
                  CaravanManager caravanM, CaptureManager captureMan, Honor honor, 
                  ClanSys clanSys,
                  AchievementSys achievementSys)
    {
        this.mainP = isMainP;
        this.playerInfo = playerInfo;

        this.attackSys = attackSys;
        this.scoutSys = scoutSys;
        this.supportSys = supportSys;
        this.manaSys = manaSys;

        this.dailyQuestSys = questSys;
        this.chPerArea = chPerArea;

        this.itemInventory = itemInventory;
        this.spellEquipped = spellEquipped;
        this.reserachInfo = reserachInfo;
        this.resourceManager = resourceManager;

        this.moveBaseSys = moveBaseSys;

        this.replaySys = replaySys;

        this.caravanM = caravanM;
        this.captureManager = captureMan;

        this.honor = honor;
        // Leagues is the one subsystem built here rather than passed in, so each Player gets its
        // own.
        this.leagues = new Leagues();
        this.clanSys = clanSys;

        this.achievementSys = achievementSys;

        // For a non-main player triggerSys and teleport stay null, so getTriggerSys and
        // getTeleport return null.
        if (isMainP)
        {
            this.triggerSys = new GarnoVikTriggerSys(this);
            this.teleport = new Teleport(this);
        }
    }

    // ------------------------------------------

    public bool isMainPlayer()
    {
        return this.mainP;
    }

    public GarnoVikTriggerSys getTriggerSys()
    {
        return this.triggerSys;
    }

    public ItemInventory getItemInventory()
    {
        return this.itemInventory;
    }

    public SpellEquipped getSpellEquipped()
    {
        return this.spellEquipped;
    }

    public ResearchInfo getReserachInfo()
    {
        return this.reserachInfo;
    }

    public ResourceManager getResourceM()
    {
        return this.resourceManager;
    }

    public CaravanManager getCaravanM()
    {
        return this.caravanM;
    }

    public CaptureManager getCaptureMan()
    {
        return this.captureManager;
    }

    public PlayerInfo getPlayerInfo()
    {
        return this.playerInfo;
    }

    public AttackSys getAttackSys()
    {
        return this.attackSys;
    }

    public UnitsSys getUnitSys(TID moveTID)
    {
        UnitsSys sys = null;

        // Each movable TID takes its system from the main player held by DataPersistent, not from
        // this instance's fields, so the result is the same whichever Player is asked.
        switch (moveTID)
        {
            case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
                sys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
                break;
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
                sys = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutSys();
                break;
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
                sys = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys();
                break;
            case TID.TID_BIG_MAP_MOVABLE_BASE:
                sys = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys();
                break;
            default:
                // Any other TID throws rather than returning null.
                throw new UnityException("UnitSys for move TID: " + moveTID.ToString() + "not instantiated!");
        }

        return sys;
    }

    public ScoutSys getScoutSys()
    {
        return this.scoutSys;
    }

    public SupportSys getSupportSys()
    {
        return this.supportSys;
    }

    public MoveBaseSys getBigMapMoveBaseSys()
    {
        return this.moveBaseSys;
    }

    public ManaSys getAvaliableManaSys()
    {
        return this.manaSys;
    }

    public DailyQuestSys getDailyQuestSys()
    {
        return this.dailyQuestSys;
    }

    public ChapterPerArea getChapterPerArea()
    {
        return this.chPerArea;
    }

    public GarnoVik.Replay.ReplaySys getReplaySys()
    {
        return this.replaySys;
    }

    public Honor getHonor()
    {
        return honor;
    }

    public ClanSys getClanSys()
    {
        return this.clanSys;
    }

    public AchievementSys getAchievementSys()
    {
        return this.achievementSys;
    }

    public bool isPlayerNode(string nodeIDOther)
    {
        // Node ids are compared as strings, which matches setPlayerID storing the id with
        // ToString.
        return (this.playerInfo.getPlayerID() == nodeIDOther);
    }

    public void levelUp()
    {
        // setPlayerLevel already sends the node update, the analytics events and
        // OnPlayerLevelChanged; OnPlayerLevelUp then fires with the same new level.
        playerInfo.setPlayerLevel(playerInfo.getPlayerLevel() + 1);

        if (OnPlayerLevelUp != null)
        {
            OnPlayerLevelUp(playerInfo.getPlayerLevel());
        }

        EffectManager.Instance.addEffectAndPlay("EXP Level Up", 0, 0.0f, 0.0f, 0, 0);
    }

    // --- avaliable units
    public void setPlayerInfo(PlayerInfo pInfo)
    {
        // The replaced PlayerInfo is not disposed, and listeners attached to it stay on the old
        // instance.
        this.playerInfo = pInfo;
    }

    public void setAvaliableUnitsForAttackSys(AttackSys pInfo)
    {
        this.attackSys = pInfo;
    }

    public void setAvaliableUnitsForScoutSys(ScoutSys pInfo)
    {
        this.scoutSys = pInfo;
    }

    public void setAvaliableManaForAttackSys(ManaSys pInfo)
    {
        this.manaSys = pInfo;
    }

    public void setItemInventory(ItemInventory pInfo)
    {
        this.itemInventory = pInfo;
    }

    public void setSpellEquipped(SpellEquipped pInfo)
    {
        this.spellEquipped = pInfo;
    }

    public void setResearchInfo(ResearchInfo pInfo)
    {
        this.reserachInfo = pInfo;
    }

    public void setResourceManager(ResourceManager pInfo)
    {
        this.resourceManager = pInfo;
    }

    public Leagues getLeagues()
    {
        return this.leagues;
    }

    public Teleport getTeleport()
    {
        return this.teleport;
    }

    public void dispose()
    {
        // Each subsystem is null-checked on its own; triggerSys, for one, is null on a non-main
        // player.
        this.OnPlayerLevelUp = null;

        if (itemInventory != null)
        {
            itemInventory.dispose();
        }

        if (dailyQuestSys != null)
        {
            dailyQuestSys.dispose();
        }

        if (resourceManager != null)
        {
            resourceManager.dispose();
        }

        if (caravanM != null)
        {
            // The caravan manager is shut down with onGameClose rather than dispose.
            caravanM.onGameClose();
        }

        if (attackSys != null)
        {
            attackSys.dispose();
        }

        if (chPerArea != null)
        {
            chPerArea.dispose();
        }

        if (clanSys != null)
        {
            clanSys.dispose();
        }

        if (triggerSys != null)
        {
            triggerSys.dispose();
        }

        if (achievementSys != null)
        {
            achievementSys.dispose();
        }

        // playerInfo has no null check, so a Player must hold one when it is disposed.
        playerInfo.dispose();

        if (attackSys != null)
        {
            attackSys.dispose();
        }

        if (scoutSys != null)
        {
            scoutSys.dispose();
        }

        if (supportSys != null)
        {
            supportSys.dispose();
        }
    }
}
