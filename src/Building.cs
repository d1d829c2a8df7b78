/*
 * Represents a building on the battle map. init sets its footprint, team, model, animations and
 * cell; per-frame work goes through the entity controller, and damage and state changes arrive as
 * dispatched messages through handleMessage. Static counters shared by all instances track how
 * many non-wall buildings exist, are destroyed and are undetectable, so the battle can ask whether
 * only hidden buildings remain. Those counters are only zeroed by clearStaticVars.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Building : BattleMapGameEntity {

	private BuildingGraphic _graphic;
	/// <summary>
	/// Counted only for non-walls: the total rises in init, the destroyed count in takeHitPoints,
	/// and the undetectable count moves with the detectability messages.
	/// </summary>
	private static short NUM_TOTAL_BUILDINGS_BUT_WALLS;
	private static short NUM_BUILDINGS_DESTROYED_BUT_WALLS;
	private static short NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS;
	private static readonly string[] buildingAnims = new []{"idle", "attack", "attack_cool_down"};
	/// <summary>
	///  Building Attributes
	/// </summary>
	public BuildingModel buildingModel;

	protected Point _offsetFromPivotCell;
	public bool isWall;
	protected bool detectable;
	protected bool _isFromItem;
	protected TimePlanner _timePlanner;
	protected BuildingAnimatorSystem animSys;

	public void setTimePlanner(TimePlanner planner) {
		_timePlanner = planner;
		_isFromItem = true;
	}

	public TimePlanner getTimePlanner() {
		return _timePlanner;
	}

	public bool isFromItem() {
		return _isFromItem;
	}

	public void setIsFromItem(bool fromItem) {
		_isFromItem = fromItem;
	}

	/// <summary>
	/// Draws a debug ID label 15 pixels above the building; y is flipped because GUI coordinates
	/// start at the top of the screen while WorldToScreenPoint measures from the bottom.
	/// </summary>
	public override void onGUI() {
		if (!this.isDead()) {
			Vector2 pos = getPos();
			var pixelPos = Camera.main.WorldToScreenPoint(pos);
			var pixelPosInVec2 = (Vector2)pixelPos;
			pixelPosInVec2.y += 15;
			if (SingletonMono<DebugConstants>.Instance.drawBuildingsIDText) {
				GUI.Label(new Rect(pixelPosInVec2.x, Screen.height - pixelPosInVec2.y, 100 + pixelPosInVec2.x, 20), " ID: " + this.id);
			}
		}
	}

	/**
	 * Initial creation, call just once,
	 * for reset or rebirth you still need to call init(BattleMap world, BuildingModel buildingModel)
	 */
	protected override void Awake() {
		//Get sprite renderers (children of me)
		//build animator system:
		base.Awake();

		base.Awake();

		Transform spriteTransform = this.transform.Search<Transform>("Sprite");
		this.animSys = new BuildingAnimatorSystem(spriteTransform);
		this.animSys.setTransform(spriteTransform);

		//initial state:
		this.detectable = true;
	}

	/// <summary>
	/// Bounds are set before setCell and updatePosFromCell so position and collider match the
	/// footprint, and the model is set before loadAnimations and calculateOffsetPivotToCell, which
	/// read it. Each init of a non-wall adds one to the shared total.
	/// </summary>
	public virtual bool init(BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id) {
		init(id, world);
		setBounds(buildingModel.BuildingW, buildingModel.BuildingH, buildingModel.Width, buildingModel.Height);
		isWall = buildingModel.TID == TID.TID_BUILDING_WALL;
		if (!isWall) {
			Building.NUM_TOTAL_BUILDINGS_BUT_WALLS++;
		}
		this.team = team;
		this.buildingModel = buildingModel;
		this.animSys.init(this);
		this.animSys.scheduleUpdate();//you should call this
		loadAnimations();
		initTriggers(team.action == TeamAction.defender, true);
		setCell(cell);
		//align color position and collider to cell
		updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
		updateCenter();
		// Radius is the larger side times 0.825, e.g. a 3 by 4 model gives 4 * 0.825 = 3.3.
		boundingRadius = Mathf.Max(buildingModel.Width, buildingModel.Height) * 0.275f * 3f;
		calculateOffsetPivotToCell();
		state = Status.alive;
		_graphic = GetComponentInChildren<BuildingGraphic>();
		return true;
	}
		
	public override void update(float dt) {
		battleMapEntityController.update(dt);
	}
	/// <summary>
	/// Offset from the pivot cell to the blocking footprint using integer halves: Width 5 and
	/// BuildingW 3 give 5/2 - 3/2 = 2 - 1 = 1.
	/// </summary>
	public void calculateOffsetPivotToCell() {
		int offsetX = this.buildingModel.Width / 2 - this.buildingModel.BuildingW / 2; //may not be: /2 exact f:e: 3 / 2 = 1
		int offsetY = this.buildingModel.Height / 2 - this.buildingModel.BuildingH / 2;
		this._offsetFromPivotCell = new Point(offsetX, offsetY);
	}
	public Point getBlockingPivotCell() {
		return this.cell + this._offsetFromPivotCell;
	}
	public override Vector2 getCenter() {
		return center;
	}
	public override Point getBlockingCenterCell() {
		return centerCell;
	}
	public Point getOffsetFromPivotCell() {
		return this._offsetFromPivotCell;
	}
	public override void render() {
		base.render();

		// Debug overlay over a 100 by 100 block of cells starting AttackRange cells left of and
		// below this cell. It marks red where a defense building's range behavior finds a 1 by 1
		// target attackable and blue elsewhere; other buildings draw nothing.
		if (SingletonMono<DebugConstants>.Instance.drawBuildingsAttackRange) { //only draw attack range for buildings
			Point basecell = new Point(-this.buildingModel.AttackRange, -this.buildingModel.AttackRange);
			for (int cy = 0; cy < 100; cy++) {
				for (int cx = 0; cx < 100; cx++) {
					Point curcell = basecell + new Point(cx, cy) + this.cell;
					if (this is DefenseBuilding) {
						DefenseBuilding defbuilding = (DefenseBuilding)this;
						if (defbuilding != null) {
							if (defbuilding.getSensorMem().getCombatRangeBehavior().isTargetAttackable(getBlockingPivotCell(), this.cellsCollW, this.cellsCollH, curcell, 1, 1)) {
								DebugUtils.drawCircle(GridExtensions.gridSpaceToWorldSpace(curcell, Constants.BATTLE_MAP_GRID_SPACE), 0.02f, Color.red);
							}
							else {
								DebugUtils.drawCircle(GridExtensions.gridSpaceToWorldSpace(curcell, Constants.BATTLE_MAP_GRID_SPACE), 0.02f, Color.blue);
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Runs only while hit points are positive, so the death steps below happen once, on the hit
	/// that brings them to zero or below.
	/// </summary>
	protected override void takeHitPoints(int val) {
		bool wasAlive = this.hitPoints > 0;
		if (wasAlive) {
			base.takeHitPoints(val);

			BattleMapGameEntity.onBuildingTakeHitPoints(this);

			if (this.hitPoints <= 0) {
				if (!isWall) {
					Building.NUM_BUILDINGS_DESTROYED_BUT_WALLS++;
					// A building that dies while undetectable leaves the undetectable count, so
					// onlyRemainUndetectablesButWalls does not subtract it twice.
					if (!this.detectable) {
						Building.NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS--;
					}
				}
				this.battleMap.unblockAndDecrementCount(this);
				transform.Search<BuildingGraphic>("Sprite").setDestroyedGraphic();
				this.setDisabled();
				EffectManager.Instance.addEffectAndPlay(buildingModel.DestroyEffect, 0, 0, 0, 0, 0);

				BattleMapGameEntity.onBuildingDestroyed(this);
			}
		}
	}
	 
	/// <summary>
	/// The base class gets the first chance; only messages it leaves unhandled reach the cases
	/// here, each of which reports true.
	/// </summary>
	public override bool handleMessage(Telegram msg) {
		if (base.handleMessage(msg)) {
			return true;
		}
		switch (msg.msg) {
		case MessageType.Msg_TakeHitPoints:
			bool wasAlive = this.hitPoints > 0;
			takeHitPoints((int)msg.extraInfo);
			// Msg_YouKillMe goes back to the sender only for the hit that crossed from alive to
			// dead.
			if (wasAlive && this.hitPoints <= 0) {
				MessageDispatcher.Instance.DispatchMsg(0, this.getID(), msg.sender, MessageType.Msg_YouKillMe, null, true, true);
			}
			return true;
		case MessageType.Msg_TakeHitpointsAndSlow:
			// extraInfo arrives as the attacking Unit; the message is rewritten in place into a
			// plain hit carrying that unit's Damage and handled again, so the sender still gets
			// Msg_YouKillMe on a kill.
			UnitModel unitModel = ((Unit)msg.extraInfo).unitModel;
			msg.extraInfo = unitModel.Damage;
			msg.msg = MessageType.Msg_TakeHitPoints;
			handleMessage(msg);
			return true;
		case MessageType.Msg_BuildingUpgradeTimeFinished:
			this.getController().setUpgrading(false);
			return true;
		case MessageType.Msg_MakeBuildingDetectable:
			// Both detectability cases act only on a real change, keep the non-wall undetectable
			// counter in step, tell the opposing team and toggle the undetectable customization.
			if (!this.detectable) {
				if (!isWall) {
					Building.NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS--;
				}
				this.team.getOpponent().notifyTeam(0, 0, MessageType.Msg_MakeBuildingDetectable, this);
				this.setCustomization("undetectable", false);
				this.detectable = true;
			}
			return true;
		case MessageType.Msg_MakeBuildingUndetectable:
			if (this.detectable) {
				if (!isWall) {
					Building.NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS++;
				}
				this.team.getOpponent().notifyTeam(0, 0, MessageType.Msg_MakeBuildingUndetectable, this);
				this.setCustomization("undetectable", true);
				this.detectable = false;
			}
			return true;
		}
		return false;
	}
	public override void finalize() {
		base.finalize();
		animSys.finalize ();
		animSys.finalize ();
	}
	public bool isDetectable() {
		return this.detectable;
	}
	/// <summary>
	/// Loads each suffix the atlas has under ExportName and starts idle at frame 0 at once. If none
	/// exist, the Sprite child shows the static frame named by ExportNameBase. The result comes
	/// from the last loadAnimation call, or true when none ran.
	/// </summary>
	public bool loadAnimations() {
		string atlasName = "buildings_and_misc";
		SpriteInfo spInfo = GarnoVikSpriteCache.Instance.spriteInfo(atlasName);
		string animation = this.buildingModel.ExportName;
		bool loaded = true;
		string buildingName_anim = null;
		SpriteInfo.AnimationInfo internAnimInfo;
		bool loadedAtLeastOneAnim = false;
		var buildingTransf = transform.Find("Sprite").transform;
		for (int i = 0; i < buildingAnims.Length; i++) {
			buildingName_anim = animation + "_" + buildingAnims[i];
			if (spInfo.animationsDic.TryGetValue(buildingName_anim, out internAnimInfo)) { //animation exist, load animation into memory and set anim sys
				loaded = loadAnimation(buildingName_anim, buildingAnims[i], spInfo, true);
				if (i == 0 && loaded) {
					animSys.setAnim(buildingAnims[0], 0);
					animSys.update(0);
				}
				loadedAtLeastOneAnim = true;
			}
		}
		if (!loadedAtLeastOneAnim) {
			Sprite sprite = GarnoVikSpriteCache.Instance.spriteFrameByName(animation, buildingModel.ExportNameBase);
			SpriteRenderer spRenderer = buildingTransf.GetComponent<SpriteRenderer>();
			spRenderer.sprite = sprite;
		}
		return loaded;
	}

	/**
	 * Return's true if animation and transform exists and can be loaded
	 */
	public bool loadAnimation(string buildingName_anim, string buildingAnim, SpriteInfo spInfo, bool looping) {
		// Fixed playback settings for every building animation; actionFrame -1 is passed to the
		// animator system as is.
		float speed = 0.5f;
		short fps = 60;
		short actionFrame = -1;

		// A UnityException from the animator is logged rather than thrown, so one bad animation
		// does not stop the building from loading.
		try {
			if (this.animSys.loadAnimation(buildingName_anim, buildingAnim, spInfo, looping, speed, fps, actionFrame)) {
			}
		} catch (UnityException e) {
			Debug.LogError(e);
		}
		return true;
	}
	protected void loadAnimationsEvents(string animStr, int frame, System.Action action) {
		IList<System.Action> actions = new List<System.Action>();
		actions.Add(action);
		this.animSys.setActionFrames(animStr, frame, actions);
	}
	public override AnimatorSystem getAnimSys() {
		return this.animSys;
	}

	/// <summary>
	/// True when every non-wall building is destroyed or undetectable, e.g. 10 total, 7 destroyed
	/// and 3 undetectable give 10 - 7 - 3 = 0.
	/// </summary>
	public static bool onlyRemainUndetectablesButWalls() {
		return Building.NUM_TOTAL_BUILDINGS_BUT_WALLS - Building.NUM_BUILDINGS_DESTROYED_BUT_WALLS - Building.NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS == 0;
	}

	public static int getRemainingButWalls() {
		return Building.NUM_TOTAL_BUILDINGS_BUT_WALLS - Building.NUM_BUILDINGS_DESTROYED_BUT_WALLS;
	}

	public static short getDestroyedButWalls() {
		return Building.NUM_BUILDINGS_DESTROYED_BUT_WALLS;
	}

	public static void clearStaticVars() {
		short clear_all = 0;
		Building.NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS = clear_all;
		Building.NUM_BUILDINGS_DESTROYED_BUT_WALLS = clear_all;
		Building.NUM_TOTAL_BUILDINGS_BUT_WALLS = clear_all;
	}

	public override void entityLevelUp() {
		this.buildingModel = this.buildingModel.getBMNextLevel(this.buildingModel.TID);
	}
	public override ICommonModel getCommonModel() {
		return this.buildingModel;
	}
	public override ICommonEffectModel getCommonEffectModel() {
		return this.buildingModel;
	}
	public BuildingGraphic getGraphic() {
		return this._graphic;
	}
}
