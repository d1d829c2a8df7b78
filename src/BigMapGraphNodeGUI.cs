/*
 * Keeps the sprites and texts of one big-map node in step with that node's info: name, level
 * badge, league icon, shield and fire overlays, online or under-attack icon, ring, quest badge,
 * honor decorations and clan flag. init resets the cached flags and subscribes to the node's
 * change events once. Quest-guy nodes subscribe only to selection and time events. init then calls
 * every handler with the current values, so the display is correct before any event fires.
 * Selecting the node starts looping CCActionManager actions on the main sprite and on any enabled
 * honor decorations, and deselecting removes them and restores a fixed color, scale and local Y.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cocos2D;
using GarnoVik.Loading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

public class BigMapGraphNodeGUI : MonoBehaviour
{
    /// <summary>
    /// Rest local Y positions that the honor decorations return to when their selection animation
    /// is removed; spriteR instead returns to startLocalPosY, which init captures.
    /// </summary>
    private const float HonorTHDecMiddleSpriteLocalY = 0.21f;

    private const float HonorTHDecBackSpriteLocalY = 0.88f;

    private const float HonorTHDecTopSpriteLocalY = 0.8f;

    private const float HonorTHDecDefaultScale = 1.0f;

    public BigMapGraphNode node;

    public SpriteRenderer spriteR;

    public SpriteRenderer levelSpriteR;

    public TextMeshPro levelText;

    public TextMeshPro nameText;

    public SpriteRenderer leagueSpriteR;

    public TextMeshPro tileText;

    public SpriteRenderer ringSprite;

    public SpriteRenderer questBadge;

    public SpriteRenderer shieldSpR;

    public SpriteRenderer fireSpR;

    public SpriteRenderer onlineUnderAttackSprite;

    public SpriteRenderer honorTHDecMiddleSprite;
    public SpriteRenderer honorTHDecBackSprite;
    public SpriteRenderer honorTHDecTopSprite;
    public TextMeshPro honorTitleText;

    public SpriteRenderer clanFlagBgSprite;
    public SpriteRenderer clanFlagBannerSprite;
    public SpriteRenderer clanFlagIconSprite;
    public TextMeshPro clanTagText;

    public SpriteRenderer[] starsSprites;

    /// <summary>
    /// Last selection state that was applied. Animations start or stop only when a new state
    /// differs from it, and OnDestroy uses it to undo a running selection.
    /// </summary>
    private bool oldSel;

    /// <summary>
    /// Event subscription and the capture of startLocalPosY happen once per component, so calling
    /// init again on a reused component does not add handlers twice.
    /// </summary>
    private bool registered;

    private float startLocalPosY;

    /// <summary>
    /// Set once the name box width has been adjusted, either by the name handler when ShowName is
    /// on or by the first selection.
    /// </summary>
    private bool nameContentSizeSetup;

    /// <summary>
    /// True once a model color has been applied to the name, so the white fallback on selection
    /// does not overwrite it.
    /// </summary>
    private bool nameColorSetup;

    /// <summary>
    /// Honor tier applied last; setupHonor compares it by reference to skip repeated work.
    /// </summary>
    private HonorModel lastHonorModel;

    /// <summary>
    /// onSelectedChangedHandler runs last on purpose: it sets nameText visibility after
    /// onColorNameChangedHandler has set it, and it reads the two setup flags that the name handler
    /// may just have set. Because oldSel was reset to false, a node that is already selected starts
    /// its animation again.
    /// </summary>
    public void init()
    {
        // Clearing these caches makes a reused component reapply the honor visuals, the name width
        // and the name color from scratch.
        lastHonorModel = null;
        oldSel = false;
        nameContentSizeSetup = false;
        nameColorSetup = false;
        if (!registered)
        {
            if (node.getBigMapNodeInfo().model.isQuestGuy())
            {
                node.OnNodeSelectedChanged += onSelectedChangedHandler;
                node.OnNodeTimeChanged += onTimeChanged;
            }
            else
            {
                node.OnNodeNameChanged += onNameChangedHandler;
                node.OnNodeLevelChanged += onLevelChangedHandler;
                node.OnNodeSelectedChanged += onSelectedChangedHandler;
                node.OnNodeOnlineChanged += onNodeOnlineChanged;
                node.OnShieldTimeChanged += onShieldTimeChanged;
                node.OnDeadTimeChanged += onDeadTimeChanged;
                node.OnFireTimeChanged += onFireTimeChanged;
                node.OnUnderAttackTimeChanged += onUnderAttackTimeChanged;
                node.OnNodeCapturedChanged += onNodeCapturedChanged;
                node.OnNodeTargetedByTargetSys += onNodeTargetedByTargetSys;
                node.OnNodeCrownsChanged += onNodeCrownsChanged;
                node.OnClanInfoChanged += onClanInfoChanged;
                node.OnNodeLifeChanged += onNodeLifeChanged;
                node.OnRepairTimeChanged += onRepairTimeChanged;
            }
            // Read before any selection animation can move the sprite, so it holds the resting
            // height that removeActionFrom restores.
            startLocalPosY = spriteR.transform.localPosition.y;
            registered = true;
        }
        var nodeInfo = node.getBigMapNodeInfo();
        onNameChangedHandler(nodeInfo.playerName);
        onLevelChangedHandler(nodeInfo.model.Level);
        onNodeOnlineChanged(nodeInfo.online);
        onNodeTargetedByTargetSys(node.isQuestBadgeTarget());
        onShieldTimeChanged(nodeInfo.shieldCompleteTime);
        onDeadTimeChanged(nodeInfo.deadCompleteTime);
        onFireTimeChanged(nodeInfo.fireCompleteTime);
        onUnderAttackTimeChanged(nodeInfo.underAttack);
        onRingChangedHandler();
        onNodeCrownsChanged(nodeInfo.crowns);
        setupHonor();
        onClanInfoChanged(node.getBigMapNodeInfo());
        onNodeLifeChanged(node.getBigMapNodeInfo().lifes);
        onRepairTimeChanged(nodeInfo.repairCompleteTime);

        onSelectedChangedHandler(node.isSelected());
    }

    /// <summary>
    /// Sets the text, fixes the name box width once per init when names are shown, then recomputes
    /// the name color and visibility.
    /// </summary>
    private void onNameChangedHandler(string newName)
    {
        nameText.text = newName;
        var model = node.getBigMapNodeInfo().model;
        if (model.ShowName)
        {
            if (!nameContentSizeSetup)
            {
                if (model.isPVP())
                {
                    // Turning the ContentSizeFitter off and on makes it mark its layout dirty, so
                    // the box is resized to fit the new PVP name.
                    var c = nameText.GetComponent<ContentSizeFitter>();
                    c.enabled = false;
                    c.enabled = true;
                }
                else
                {
                    setDefaultNameContentSize();
                }
                nameContentSizeSetup = true;
            }
        }
        onColorNameChangedHandler();
    }

    /// <summary>
    /// Only widens the name box, never narrows it. A width of 2.5 becomes 3.97, while a width of 5
    /// is kept.
    /// </summary>
    private void setDefaultNameContentSize()
    {
        var s = nameText.rectTransform.sizeDelta;
        if (s.x < 3.97f)
        {
            s.x = 3.97f;
            nameText.rectTransform.sizeDelta = s;
        }
    }

    /// <summary>
    /// Shows or hides the name from ShowName. The player's own town gets its own title color. PVP
    /// nodes get TID_PVE_CAPTURABLE_PLAYER_TITLE_COLOR when in the main player's clan and
    /// TID_PVE_MAIN_PLAYER_TITLE_COLOR otherwise. Other shown names keep their color, and
    /// nameColorSetup stays false, so a later selection paints them white.
    /// </summary>
    private void onColorNameChangedHandler()
    {
        var nodeInfo = node.getBigMapNodeInfo();
        var mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        var isMyTown = nodeInfo.ID == mainPlayer.getPlayerInfo().getPlayerID();
        var showName = nodeInfo.model.ShowName;
        nameText.enabled = showName;
        nameText.renderer.enabled = showName;
        if (showName)
        {
            if (isMyTown)
            {
                nameText.color = BaseModel<BigMapNodeLevelColorModel>.FindByName(TID.TID_MAIN_PLAYER_TITLE_COLOR.ToString()).getColor();
                nameColorSetup = true;
            }
            else if (nodeInfo.model.isPVP())
            {
                var mainPlayerIsInSameCapitalClan = mainPlayer.getClanSys()
                    .belongsToMyClan(nodeInfo.clanId);
                var tid = mainPlayerIsInSameCapitalClan ? TID.TID_PVE_CAPTURABLE_PLAYER_TITLE_COLOR : TID.TID_PVE_MAIN_PLAYER_TITLE_COLOR;
                nameText.color = BaseModel<BigMapNodeLevelColorModel>.FindByName(tid.ToString()).getColor();
                nameColorSetup = true;
            }
        }
    }

    /// <summary>
    /// Shows the level text and badge only when the model's ShowLevel is set. The level indexes the
    /// Utils.stringsFrom0ToXXX table, so it must lie within that table's range.
    /// </summary>
    private void onLevelChangedHandler(int level)
    {
        var show = node.getBigMapNodeInfo().model.ShowLevel;
        levelText.enabled = show;
        levelSpriteR.enabled = show;
        levelText.renderer.enabled = show;
        if (show)
        {
            levelText.text = Utils.stringsFrom0ToXXX[level];
            onLevelColorChangedHandler();
        }
    }

    /// <summary>
    /// Move bases, flags and PVE nodes have no league icon; for them it is made fully transparent
    /// and disabled. Any other node shows the league sprite chosen from its crown count.
    /// </summary>
    private void onNodeCrownsChanged(int crowns)
    {
        var tid = node.getBigMapNodeInfo().model.TID;
        if (tid == TID.TID_BIG_MAP_NODE_MOVE_BASE || tid == TID.TID_BIG_MAP_NODE_FLAG || node.getBigMapNodeInfo().model.isPVE())
        {
            leagueSpriteR.color = new Color(1f, 1f, 1f, 0);
            leagueSpriteR.enabled = false;
        }
        else
        {
            var leaguesModel = LeaguesModel.getByCrowns(crowns);
            leagueSpriteR.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(leaguesModel.ExportName, leaguesModel.ExportNameBase);
            leagueSpriteR.color = new Color(1f, 1f, 1f, 1f);
            leagueSpriteR.enabled = true;
        }
    }

    /// <summary>
    /// The player's own town uses a fixed color. For any other node the color comes from the target
    /// level minus the player level: a target at 12 and a player at 10 pass 2 to
    /// getLevelBadgeColor.
    /// </summary>
    private void onLevelColorChangedHandler()
    {
        var nodeInfo = node.getBigMapNodeInfo();
        var isMyTown = nodeInfo.ID == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        if (isMyTown)
        {
            levelText.color = BaseModel<BigMapNodeLevelColorModel>.FindByName(TID.TID_MAIN_PLAYER_LEVEL_COLOR.ToString()).getColor();
        }
        else if (nodeInfo.model.ShowLevel)
        {
            var targetPlayerLevel = nodeInfo.model.Level;
            var mainPlayerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();

            var levelDiff = (targetPlayerLevel - mainPlayerLevel);
            levelText.color = BigMapNodeLevelColorModel.getLevelBadgeColor(levelDiff);
        }
    }

    /// <summary>
    /// Recomputes name and tile visibility and the online icon on every call, but starts or stops
    /// animations only when the state changes from oldSel.
    /// </summary>
    private void onSelectedChangedHandler(bool selected)
    {
        // The name shows when the node is captured, when a non-quest node is selected, or whenever
        // the node is PVP.
        var nameRendererEnabled = !string.IsNullOrEmpty(node.getBigMapNodeInfo().capturedId);
        nameRendererEnabled |= (selected && ! node.getBigMapNodeInfo().model.isQuestGuy() );
        var isPVP = node.getBigMapNodeInfo().model.isPVP();
        nameRendererEnabled |= (isPVP || nameRendererEnabled);
        // The tile text shows the cell as "(x,y)"; a cell at 12,7 gives "(12,7)". The
        // StringBuilder argument is only its starting capacity.
        var tileRendEnabled = (selected && !node.getBigMapNodeInfo().model.isQuestGuy());
        nameText.enabled = nameText.renderer.enabled = nameRendererEnabled;
        tileText.enabled = tileText.renderer.enabled = tileRendEnabled;
        if (tileRendEnabled)
        {
            var tmpCell = node.getBigMapNodeInfo().cell;
            tileText.text = new StringBuilder(2 + 4 * 2 + 1)
                .Append("(").Append(tmpCell.x).Append(",").Append(tmpCell.y).Append(")")
                .ToString();
        }
        setupOnlineOrUnderAttack(node.getBigMapNodeInfo().underAttack, node.getBigMapNodeInfo().online);
        if (oldSel != selected)
        {
            if (selected)
            {
                // A node selected before its name width was set gets the default minimum width,
                // and gets white text if no model color was applied.
                if (!nameContentSizeSetup)
                {
                    setDefaultNameContentSize();
                    nameContentSizeSetup = true;
                }
                if (!nameColorSetup)
                {
                    nameColorSetup = true;
                    nameText.color = Color.white;
                }

                // spriteR takes these action instances, while each enabled decoration gets its own
                // copies instead of sharing them.
                var upDownSeq = ActionAnimLibrary.selectUpDownAction();
                var blackWhite = ActionAnimLibrary.selectLightDarkAction();
                var scaleUpDown = ActionAnimLibrary.selectScaleUpDownAction();
                
                addActionTo(spriteR, upDownSeq, scaleUpDown, blackWhite);

                if (!node.getBigMapNodeInfo().model.isQuestGuy())
                {
                    if (honorTHDecMiddleSprite.enabled)
                    {
                        addActionTo(honorTHDecMiddleSprite, upDownSeq.Copy(), scaleUpDown.Copy(), blackWhite.Copy());
                    }

                    if (honorTHDecBackSprite.enabled)
                    {
                        addActionTo(honorTHDecBackSprite, upDownSeq.Copy(), scaleUpDown.Copy(), blackWhite.Copy());
                    }

                    if (honorTHDecTopSprite.enabled)
                    {
                        addActionTo(honorTHDecTopSprite, upDownSeq.Copy(), scaleUpDown.Copy(), blackWhite.Copy());
                    }
                }
            }
            else if (oldSel)
            {
                // Only decorations that are enabled at this moment have their actions removed and
                // their rest position restored.
                removeActionFrom(spriteR, startLocalPosY);

                if (!node.getBigMapNodeInfo().model.isQuestGuy())
                {
                    if (honorTHDecMiddleSprite.enabled)
                    {
                        removeActionFrom(honorTHDecMiddleSprite, HonorTHDecMiddleSpriteLocalY);
                    }

                    if (honorTHDecBackSprite.enabled)
                    {
                        removeActionFrom(honorTHDecBackSprite, HonorTHDecBackSpriteLocalY);
                    }

                    if (honorTHDecTopSprite.enabled)
                    {
                        removeActionFrom(honorTHDecTopSprite, HonorTHDecTopSpriteLocalY);
                    }
                }
            }
            oldSel = selected;
        }
    }

    /// <summary>
    /// Movement and scaling run on the transform, while the light/dark action targets the
    /// SpriteRenderer itself, so both must be removed separately.
    /// </summary>
    private void addActionTo(SpriteRenderer sp, CCAction upDownSeq, CCAction scaleUpDown, CCAction blackWhite)
    {
        var t = sp.transform;
        SingletonMono<CCActionManager>.Instance.AddAction(upDownSeq, t);
        SingletonMono<CCActionManager>.Instance.AddAction(scaleUpDown, t);
        SingletonMono<CCActionManager>.Instance.AddAction(blackWhite, sp);
    }

    /// <summary>
    /// Removes every action from both targets, then resets the color to white, the scale to
    /// defaultScale, and the local Y to localPosy, keeping X and Z.
    /// </summary>
    private void removeActionFrom(SpriteRenderer sp, float localPosy, float defaultScale = HonorTHDecDefaultScale)
    {
        var t = sp.transform;
        SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(sp);
        SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(t);
        sp.color = Color.white;
        t.setLocalScaleXY(defaultScale);
        var n = t.getLocalPosition();
        n.y = localPosy;
        t.setLocalPosition(n);
    }

    /// <summary>
    /// The ring shows for the player's own town, a quest target or a captured node. The own town
    /// uses the main-player ring color and the other cases the PVE ring color.
    /// </summary>
    private void onRingChangedHandler()
    {
        var nodeInfo = node.getBigMapNodeInfo();
        var isMyTown = nodeInfo.ID == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        var isQuestTarget = node.isQuestBadgeTarget();
        var capturedClan = !string.IsNullOrEmpty(nodeInfo.capturedId);
        var visible = isMyTown || isQuestTarget || capturedClan;
        if (visible)
        {
            if (isMyTown)
            {
                ringSprite.color = BaseModel<BigMapNodeLevelColorModel>.FindByName(TID.TID_MAIN_PLAYER_RING_COLOR.ToString()).getColor();
            }
            else
            {
                ringSprite.color = BaseModel<BigMapNodeLevelColorModel>.FindByName(TID.TID_PVE_PLAYER_RING_COLOR.ToString()).getColor();
            }
        }
        ringSprite.enabled = visible;
    }

    /// <summary>
    /// The badge follows the passed flag, while the ring is recomputed from
    /// node.isQuestBadgeTarget().
    /// </summary>
    private void onNodeTargetedByTargetSys(bool visible)
    {
        onRingChangedHandler();
        questBadge.enabled = visible;
    }

    /// <summary>
    /// Under attack has priority over online, so the current under-attack time is passed along with
    /// the new online time.
    /// </summary>
    private void onNodeOnlineChanged(double prop)
    {
        setupOnlineOrUnderAttack(node.getBigMapNodeInfo().underAttack, prop);
    }

    private void onShieldTimeChanged(double prop)
    {
        // Drawn 7 above the cell's layer order; the fire overlay uses 8, so on the same cell fire
        // draws over the shield.
        propChanged(prop, shieldSpR, TileUtils.calculateLayerSortingOrder(node.getBigMapNodeInfo().cell) + 7);
    }

    /// <summary>
    /// For nodes other than PVE, flag and move-base nodes, a set repair time whose remaining
    /// seconds have gone negative counts as repaired. The node is redrawn as if it had the maximum
    /// town hall lives. A time of zero or less is ignored.
    /// </summary>
    private void onRepairTimeChanged(double prop)
    {
        if (!node.getBigMapNodeInfo().model.isPVE() &&
            node.getBigMapNodeInfo().model.TID != TID.TID_BIG_MAP_NODE_FLAG &&
            node.getBigMapNodeInfo().model.TID != TID.TID_BIG_MAP_NODE_MOVE_BASE)
        {
            if (prop > 0)
            {
                var rt = GlobalTimePlanner.Instance.remainingTimeSec(prop);
                if (rt < 0)
                {
                    var max = BaseModel<GlobalsModel>.FindByName("MAX_TOWN_HALL_LIVES").NumberValue;
                    onNodeLifeChanged(max);
                }
            }
        }
    }

    private void onDeadTimeChanged(double prop)
    {
    }

    private void onFireTimeChanged(double prop)
    {
        propChanged(prop, fireSpR, TileUtils.calculateLayerSortingOrder(node.getBigMapNodeInfo().cell) + 8);
    }

    private void onNodeCapturedChanged(string capturedId)
    {
        onRingChangedHandler();
        onNameChangedHandler(node.getBigMapNodeInfo().playerName);
    }

    /// <summary>
    /// The assignment inside the condition enables the overlay only while time remains, for example
    /// 30 seconds left. Its sorting order is updated only when it is shown.
    /// </summary>
    private void propChanged(double prop, SpriteRenderer tempSpR, int sortingOrder)
    {
        if (tempSpR.enabled = GlobalTimePlanner.Instance.remainingTimeSec(prop) > 0)
        {
            tempSpR.sortingOrder = sortingOrder;
        }
    }

    private void onUnderAttackTimeChanged(double prop)
    {
        setupOnlineOrUnderAttack(prop, node.getBigMapNodeInfo().online);
    }

    /// <summary>
    /// One renderer shows at most one icon: under attack while that time is not complete, otherwise
    /// online while that time is not complete, otherwise nothing.
    /// </summary>
    private void setupOnlineOrUnderAttack(double underAttackCt, double onlineCt)
    {
        if (!GlobalTimePlanner.Instance.isComplete(underAttackCt))
        {
            onlineUnderAttackSprite.enabled = true;
            onlineUnderAttackSprite.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName("gui_node_underattack_icon", "textures/bigmap");
        }
        else if (!GlobalTimePlanner.Instance.isComplete(onlineCt))
        {
            onlineUnderAttackSprite.enabled = true;
            onlineUnderAttackSprite.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName("gui_node_online_icon", "textures/bigmap");
        }
        else
        {
            onlineUnderAttackSprite.enabled = false;
        }
    }

    /// <summary>
    /// Subscribed only for quest-guy nodes. The child named "NextAvaliableTime" is searched for on
    /// every call.
    /// </summary>
    private void onTimeChanged(double remaining)
    {
        transform.Search<TextMeshProUGUI>("NextAvaliableTime").text = TimeUtils.getTimeString(remaining, false, 2);
    }

    /// <summary>
    /// Picks the honor tier from honorPoints and always updates the level badge sprite. PVP nodes
    /// also get a title text and up to three decorations, which are hidden while the town is
    /// destroyed. Non-PVP nodes have all of these hidden. Back decorations use sorting order 4,
    /// below middle and top at 6.
    /// </summary>
    private void setupHonor(bool? isBroken = null)
    {
        var bigMapNodeInfo = node.getBigMapNodeInfo();
        var honorPoints = bigMapNodeInfo.honorPoints;
        var nextHonorModel = HonorModel.getHonorModel(honorPoints);
        var model = bigMapNodeInfo.model;
        // Reference comparison against the last applied honor tier: if the tier has not changed,
        // the sprites, title and decorations are left as they are, so repeated calls cost nothing.
        // init and life changes clear lastHonorModel first so they always reapply them.
        if ((object)nextHonorModel == (object)lastHonorModel)
        {
            return;
        }
        lastHonorModel = nextHonorModel;
        var isPVP = model.isPVP();
        levelSpriteR.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(nextHonorModel.LevelBadgeExportName, model.ExportNameBase);
        if (isPVP)
        {
            // An explicit isBroken comes from onNodeLifeChanged's new life value; without it the
            // stored lives decide.
            var hasNotBeenDestroyed = !(isBroken ?? pvpIsDestroyed(bigMapNodeInfo));
            var hasHonorText = !string.IsNullOrEmpty(nextHonorModel.TitleText);
            if (hasHonorText)
            {
                var honorText = nextHonorModel.TitleText;
                honorTitleText.text = TextModel.findByNameAndReplaceLbs(honorText);
                honorTitleText.color = nextHonorModel.getColor();
            }
            // The title text and color are only written when the tier has a title, and the text is
            // hidden otherwise.
            honorTitleText.enabled = honorTitleText.renderer.enabled = hasHonorText;
            var hasTHDecMiddleSprite = hasNotBeenDestroyed && !string.IsNullOrEmpty(nextHonorModel.THDecMiddleExportName);
            honorTHDecMiddleSprite.enabled = hasTHDecMiddleSprite;
            if (hasTHDecMiddleSprite)
            {
                honorTHDecMiddleSprite.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(nextHonorModel.THDecMiddleExportName, "textures/bigmap");
                honorTHDecMiddleSprite.sortingOrder = 6;
            }
            var hasTHDecBackSprite = hasNotBeenDestroyed && !string.IsNullOrEmpty(nextHonorModel.THDecBackExportName);
            honorTHDecBackSprite.enabled = hasTHDecBackSprite;
            if (hasTHDecBackSprite)
            {
                honorTHDecBackSprite.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(nextHonorModel.THDecBackExportName, "textures/bigmap");
                honorTHDecBackSprite.sortingOrder = 4;
            }
            var hasTHDecTopSprite = hasNotBeenDestroyed && !string.IsNullOrEmpty(nextHonorModel.THDecTopExportName);
            honorTHDecTopSprite.enabled = hasTHDecTopSprite;
            if (hasTHDecTopSprite)
            {
                honorTHDecTopSprite.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(nextHonorModel.THDecTopExportName, "textures/bigmap");
                honorTHDecTopSprite.sortingOrder = 6;
            }
        }
        else
        {
            honorTitleText.enabled = false;
            honorTHDecTopSprite.enabled = false;
            honorTHDecBackSprite.enabled = false;
            honorTHDecMiddleSprite.enabled = false;
        }
    }

    /// <summary>
    /// With a maximum of 3 lives, a node holding 2 counts as destroyed.
    /// </summary>
    private bool pvpIsDestroyed(BigMapNodeInfo nodeInfo)
    {
        var max = BaseModel<GlobalsModel>.FindByName("MAX_TOWN_HALL_LIVES").NumberValue;
        return nodeInfo.lifes < max;
    }

    /// <summary>
    /// Swaps between the intact and destroyed sprite, then clears lastHonorModel so setupHonor runs
    /// even though the tier is unchanged. Decoration visibility depends on the broken state, which
    /// the tier cache does not track.
    /// </summary>
    private void onNodeLifeChanged(int curLife)
    {
        if (!node.getBigMapNodeInfo().model.isPVE() &&
            node.getBigMapNodeInfo().model.TID != TID.TID_BIG_MAP_NODE_FLAG &&
            node.getBigMapNodeInfo().model.TID != TID.TID_BIG_MAP_NODE_MOVE_BASE)
        {
            var max = BaseModel<GlobalsModel>.FindByName("MAX_TOWN_HALL_LIVES").NumberValue;
            var bmInfo = node.getBigMapNodeInfo();
            var isBroken = curLife < max;
            spriteR.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(isBroken ? bmInfo.model.DestroyedExportName : bmInfo.model.ExportName,
                bmInfo.model.ExportNameBase);
            lastHonorModel = null;
            setupHonor(isBroken);
        }
    }

    /// <summary>
    /// A value of 255 means no stars are set, and stars show only on PVP nodes. Sprite i is full
    /// when stars is at least i+1, so 2 stars over three sprites gives full, full, empty.
    /// </summary>
    private void onNodeStarsChanged(int stars)
    {
        var isSet = stars != 255;
        var model = node.getBigMapNodeInfo().model;
        var shouldBeVisible = isSet && model.isPVP();
        Sprite[] a = null;
        if (shouldBeVisible)
        {
            a = new Sprite[2];
            a[0] = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName("gui_full_star", model.ExportNameBase);
            a[1] = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName("gui_empty_star", model.ExportNameBase);
        }
        for (var i = 0; i < starsSprites.Length; i++)
        {
            starsSprites[i].enabled = shouldBeVisible;
            if (shouldBeVisible)
            {
                var isFull = stars >= i + 1;
                starsSprites[i].sprite = a[isFull ? 0 : 1];
            }
        }
    }

    /// <summary>
    /// Skipped while reloading or quitting. Otherwise a selected node has its actions removed and
    /// its positions restored, so the action manager keeps no actions for this node's sprites or
    /// transforms.
    /// </summary>
    void OnDestroy()
    {
        if (StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        if (oldSel)
        {
            removeActionFrom(spriteR, startLocalPosY);

            oldSel = false;
            lastHonorModel = null;

            if (!node.getBigMapNodeInfo().model.isQuestGuy())
            {
                if (honorTHDecMiddleSprite.enabled)
                {
                    removeActionFrom(honorTHDecMiddleSprite, HonorTHDecMiddleSpriteLocalY);
                }

                if (honorTHDecBackSprite.enabled)
                {
                    removeActionFrom(honorTHDecBackSprite, HonorTHDecBackSpriteLocalY);
                }

                if (honorTHDecTopSprite.enabled)
                {
                    removeActionFrom(honorTHDecTopSprite, HonorTHDecTopSpriteLocalY);
                }
            }
        }
    }

    /// <summary>
    /// Every clan element is hidden when clanId is empty. The flag background shows only when a
    /// ClanHonorModel tier exists for the clan honor. The icon is looked up by its IconID property.
    /// </summary>
    public void onClanInfoChanged(BigMapNodeInfo info)
    {
        var hasClanInfo = !string.IsNullOrEmpty(info.clanId);
        clanFlagBgSprite.enabled = clanFlagIconSprite.enabled = 
            clanFlagBannerSprite.enabled = clanTagText.enabled =
            clanTagText.renderer.enabled = hasClanInfo;
        if (hasClanInfo)
        {
            var lvModel = ClanHonorModel.getHonorModel(info.clanHonor);
            clanFlagBgSprite.enabled = lvModel != null;
            if (lvModel != null)
            {
                clanFlagBgSprite.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getBigMapSprite(lvModel.LevelBadgeExportName);
            }
            clanFlagBannerSprite.color = ClanFlagModel.getColor(info.clanBannerColor);
            clanFlagIconSprite.sprite = SpriteCache<GarnoVikSpriteCache>
                .Instance.getBigMapSprite(BaseModel<ClanFlagModel>.findByProperty("IconID", (int)info.clanIcon)
                .ExportName);
            clanFlagIconSprite.color = ClanFlagModel.getColor(info.clanIconColor);

            // TID_TAG_TEXT is resolved with its "<current>" placeholder replaced by the clan tag.
            // The result is wrapped in a TextMeshPro rich-text color tag.
            var clanTagPair = new KeyValuePair<string, string>("<current>", info.clanTag);
            clanTagText.text = "<color=#"+"B77AC9FF"+">"+ TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, clanTagPair) + "</color>";
        }
    }
}
