/*
 * A building that owns a WallLogic created in init, marks itself as a wall, holds its wall graphic
 * and can draw its wall state as a debug label.
 */
using UnityEngine;

public class Wall : Building
{
    public Wall() { }

    private BuildingWallGraphic _graphics;
    public WallLogic wallLogic;

    /**
     * Draws the wall state as a debug label
     */
    public override void onGUI()
    {
        base.onGUI();
        if(SingletonMono<DebugConstants>.Instance.drawWallStateText && !this.isDisabled())
        {
            GUIStyle stileCounter = new GUIStyle();
            stileCounter.normal.textColor = Color.white;
            stileCounter.fontStyle = FontStyle.Bold;
            stileCounter.fontSize = 12;
        
            Vector2 pos = Camera.main.WorldToScreenPoint(getCenter());
            // The y value is flipped because WorldToScreenPoint counts from the bottom of the
            // screen while GUI rectangles count from the top.
            GUI.Label(new Rect(pos.x,Screen.height-pos.y, 100 + pos.x ,20), wallLogic.wallState.ToString(),stileCounter);
        }
    }

    public override bool init(BattleMap world, BuildingModel buildingInfo, Team team, Point cell, int level, int id)
    {
        // The base result is not used; init returns true either way.
        base.init(world, buildingInfo, team, cell, level, id);
        wallLogic = new WallLogic(this);
        isWall = true;

        return true;
    }

    public BuildingWallGraphic getGraphics() 
    {
        return _graphics;
    }
    
    public void setGraphics(BuildingWallGraphic buildGraphic)
    {
        _graphics = buildGraphic;
    }

    public WallLogic getWallLogic()
    {
        return wallLogic;
    }
}
