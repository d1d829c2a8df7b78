/*
 * Draws a wall building and adds four connector sprites (top, right, bottom, left) as hidden child
 * objects that callers switch on one by one. init creates the connectors before handing off to the
 * base graphic. The overrides then keep the connectors in step with the wall: selection
 * animations, level sprites after an upgrade, fixed local offsets, layered sorting order and
 * hiding when destroyed. Every override dereferences the four connector fields without null
 * checks, so init must have run first.
 */
using UnityEngine;
using Cocos2D;

public class BuildingWallGraphic : BuildingGraphic {	
	// Logical pixel position* for the wall connectors
	#region usingLogicalPixelsForbuildingConnectors
	public const float RIGHT_WALL_CON_LP_X = 2.2f / 12f;
	public const float TOP_WALL_CON_LP_X = 2.2f / 12f;
	public const float BOTTOM_WALL_CON_LP_X = -2.2f / 12f;
	public const float LEFT_WALL_CON_LP_X = -2.2f / 12f;
	
	public const float RRIGHT_WALL_CON_LP_Y = -0.027291665f;
	public const float TOP_WALL_CON_LP_Y = 3.93f / 24f; 
	public const float BOTTOM_WALL_CON_LP_Y = -0.027291665f;
	public const float LEFT_WALL_CON_LP_Y = 3.93f / 24f;
	#endregion
	
	private SpriteRenderer topWallConnector;
	private SpriteRenderer rightWallConnector;
	private SpriteRenderer bottomWallConnector;
	private SpriteRenderer leftWallConnector;
	
	/// <summary>
	/// The connectors are built before base.init so that the four fields are already set if the
	/// base setup reaches any override below that uses them.
	/// </summary>
	public override void init (BattleMapGameEntity entity)
	{
		addWallConnectors (entity);
		base.init (entity);
	}
	
	private void addWallConnectors (BattleMapGameEntity entity)
	{
		ICommonModel cm = entity.getCommonModel ();
		string exportNameBase = cm.getExportNameBase ();
		int buildingLevel = cm.getLevel ();
		// The connector sprite names come from the building level through the
		// Utils.stringsFrom0ToXXX lookup, so the level must be a valid index into that table.
		string sprNameVer = "defense_wall_ver_connector_lvl" + Utils.stringsFrom0ToXXX [buildingLevel];
		string sprNameHor = "defense_wall_hor_connector_lvl" + Utils.stringsFrom0ToXXX [buildingLevel];
		
		Sprite hor = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName (sprNameHor, exportNameBase);
		Sprite ver = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName (sprNameVer, exportNameBase);
		
		// The vertical sprite serves the right and left connectors, and the horizontal sprite
		// serves the top and bottom ones.
		Transform par = transform;
		rightWallConnector = addConnector ("RightWallConnectorSprite", par, ver, RIGHT_WALL_CON_LP_X, RRIGHT_WALL_CON_LP_Y);
		topWallConnector = addConnector ("TopWallConnectorSprite", par, hor, TOP_WALL_CON_LP_X, TOP_WALL_CON_LP_Y);
		bottomWallConnector = addConnector ("BottomWallConnectorSprite", par, hor, BOTTOM_WALL_CON_LP_X, BOTTOM_WALL_CON_LP_Y);
		leftWallConnector = addConnector ("LeftWallConnectorSprite", par, ver, LEFT_WALL_CON_LP_X, LEFT_WALL_CON_LP_Y);
	}
	
	/// <summary>
	/// Creates a named GameObject with a SpriteRenderer that starts disabled, parents it to the
	/// wall's transform and places it at the given local offset, so it moves with the wall.
	/// </summary>
	private SpriteRenderer addConnector (string name, Transform spriteTrans, Sprite connector, float lpX, float lpY)
	{
		GameObject connectorGo = new GameObject (name);
		
		SpriteRenderer connectorSpr = connectorGo.AddComponent<SpriteRenderer> ();
		connectorSpr.enabled = false;
		connectorSpr.sprite = connector;
		connectorGo.transform.SetParent (spriteTrans);
		connectorGo.transform.setLocalPosition (lpX, lpY); 
		
		return connectorSpr;
	}
	
	public override bool setSelected (bool selected)
	{
		if (selected) {
			// One set of actions is built. The top connector takes the originals and the others
			// take Copy() instances, so no two connectors share one action instance. Only
			// connectors that are currently enabled are animated.
			CCSequence jumpAndScaleAction = ActionAnimLibrary.selectUpDownAction ();
			CCRepeatForever lightDarkAction = ActionAnimLibrary.selectLightDarkAction ();
			CCSequence scaleAction = ActionAnimLibrary.selectScaleUpDownAction ();
			
			if (topWallConnector.enabled) {
				addActionTo (topWallConnector, jumpAndScaleAction, scaleAction, lightDarkAction);
			}
			if (rightWallConnector.enabled) {
				addActionTo (rightWallConnector, jumpAndScaleAction.Copy (), scaleAction.Copy (), lightDarkAction.Copy ());
			}
			if (bottomWallConnector.enabled) {
				addActionTo (bottomWallConnector, jumpAndScaleAction.Copy (), scaleAction.Copy (), lightDarkAction.Copy ());
			}
			if (leftWallConnector.enabled) {
				addActionTo (leftWallConnector, jumpAndScaleAction.Copy (), scaleAction.Copy (), lightDarkAction.Copy ());
			}
		} else {
			// On deselect, actions are removed from all four connectors, whether or not they were
			// shown.
			removeActionFrom (topWallConnector, 1f);
			removeActionFrom (rightWallConnector, 1f);
			removeActionFrom (bottomWallConnector, 1f);
			removeActionFrom (leftWallConnector, 1f);
		}
		
		return base.setSelected (selected);
	}
	
	/// <summary>
	/// After a successful upgrade, both connector sprites are reloaded for the new level. Whether
	/// each connector is shown stays as it was.
	/// </summary>
	public override void finishUpgrade (bool ok)
	{		
		base.finishUpgrade (ok);
		
		if (ok) {
			Building b = (Building)_battleMapEntity;
			string sprNameVer = "defense_wall_ver_connector_lvl" + b.buildingModel.Level;
			string sprNameHor = "defense_wall_hor_connector_lvl" + b.buildingModel.Level;
			
			Sprite hor = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName (sprNameHor, b.buildingModel.ExportNameBase);
			Sprite ver = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName (sprNameVer, b.buildingModel.ExportNameBase);
			
			topWallConnector.sprite = hor;
			bottomWallConnector.sprite = hor;
			
			rightWallConnector.sprite = ver;
			leftWallConnector.sprite = ver;
		}
	}
	
	/// <summary>
	/// Whatever localPos is passed, each connector is put back at its constant offset from the
	/// wall.
	/// </summary>
	protected override void setOriginalPos (Vector3 localPos)
	{
		base.setOriginalPos (localPos);
		
		topWallConnector.transform.setLocalPosition (TOP_WALL_CON_LP_X, TOP_WALL_CON_LP_Y);
		rightWallConnector.transform.setLocalPosition (RIGHT_WALL_CON_LP_X, RRIGHT_WALL_CON_LP_Y);
		bottomWallConnector.transform.setLocalPosition (BOTTOM_WALL_CON_LP_X, BOTTOM_WALL_CON_LP_Y);
		leftWallConnector.transform.setLocalPosition (LEFT_WALL_CON_LP_X, LEFT_WALL_CON_LP_Y);
	}
	
	/// <summary>
	/// Left and top draw one step behind the wall and bottom and right one step in front. For
	/// example, an order of 100 gives left and top 99 and bottom and right 101.
	/// </summary>
	public override void setSoringOrder (int order)
	{
		base.setSoringOrder (order);
		
		leftWallConnector.sortingOrder = order - 1;
		bottomWallConnector.sortingOrder = order + 1;
		topWallConnector.sortingOrder = order - 1;
		rightWallConnector.sortingOrder = order + 1;
	}
	
	public void showTopWallConnector (bool show)
	{
		topWallConnector.enabled = show;
	}
	
	public void showRightWallConnector (bool show)
	{
		rightWallConnector.enabled = show;
	}
	
	public void showBottomWallConnector (bool show)
	{
		bottomWallConnector.enabled = show;
	}
	
	public void showLeftWallConnector (bool show)
	{
		leftWallConnector.enabled = show;
	}
	
	/// <summary>
	/// Sets the same visibility on all four connectors at once.
	/// </summary>
	public void showAllWallConnectors (bool show)
	{
		topWallConnector.enabled = show;
		rightWallConnector.enabled = show;
		bottomWallConnector.enabled = show;
		leftWallConnector.enabled = show;
	}
	
	/// <summary>
	/// A destroyed wall hides all four connectors on top of the base destroyed graphic.
	/// </summary>
	public override void setDestroyedGraphic ()
	{
		base.setDestroyedGraphic ();
		topWallConnector.enabled = leftWallConnector.enabled = bottomWallConnector.enabled = rightWallConnector.enabled = false;
	}
	
	/// <summary>
	/// During a reload or application quit this returns early, skipping both the connector cleanup
	/// and base.OnDestroy. Actions are removed only if the wall was selected.
	/// </summary>
	protected override void OnDestroy ()
	{
		if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting) {
			return;
		}
		if (_oldSelected) {
			removeActionFrom (topWallConnector, 1f);
			removeActionFrom (rightWallConnector, 1f);
			removeActionFrom (bottomWallConnector, 1f);
			removeActionFrom (leftWallConnector, 1f);
		}
		
		base.OnDestroy();
	}
}
