/*
 * Draws an animated route line for a move between its origin and destination. init must run first
 * because it sets up mat: it stretches the transform to the distance, rotates it along the
 * direction and centres it between the endpoints. It also colours the material by whether the move
 * belongs to the main player and tiles the texture by distance. update then scrolls the texture
 * offset by dt.
 */
using UnityEngine;

public class MovableItemLine : MonoBehaviour {
	/// <summary>
	/// Texture offset change per second; for example, a dt of 0.5 shifts offset.x by -0.6.
	/// </summary>
	const float MOVABLE_ITEM_LINE_SPEED = -1.2f;
	const float STEPS_X_UNITY_UNIT = 2;
	
	Material mat;
	Vector2 tmp = new Vector2(0, 0);
	public MovableItemLine (){}
	
	// Use this for initialization
	public void init (MovableItem item) {
		BigMapMoveInfo moveInfo = item.getMoveInfo();
		float distance = moveInfo.origin.distance(moveInfo.dest,1f);
		Vector2 dir = moveInfo.origin.dir(moveInfo.dest);
		
		Vector2 worldPosOrigin = moveInfo.origin.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		Vector2 worldPosDestination = moveInfo.dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);

        Transform trans = transform;
		trans.setLocalScaleX(distance);
		trans.setRotationZ(-dir);
		// The line sits at the midpoint, so an origin at 0 and a destination at 10 put it at 5.
		trans.setPosition(worldPosOrigin + (worldPosDestination - worldPosOrigin)/2);
		
		
		Renderer movableItemLineRenderer = GetComponent<Renderer>();
		
		mat = movableItemLineRenderer.material;
		
		
		bool playerItem = moveInfo.playerID == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		Color lineColor;
		
		if(playerItem){
			lineColor = BaseModel<BigMapNodeLevelColorModel>.FindByName(TID.TID_MAIN_PLAYER_RING_COLOR.ToString(),1).getColor();
		}else{
			lineColor = BaseModel<BigMapNodeLevelColorModel>.FindByName(TID.TID_OTHER_PLAYER_RING_COLOR.ToString(),1).getColor();
		}
		
		movableItemLineRenderer.material.EnableKeyword("_EMISSION");
		movableItemLineRenderer.material.color = lineColor;
		
		movableItemLineRenderer.sortingOrder = 2;
		movableItemLineRenderer.sortingLayerName = "Items";

        mat.mainTextureScale = new Vector2(distance * -STEPS_X_UNITY_UNIT, 1);
		// Reparenting to the item's parent makes the line a sibling of the item, so moving the
		// item does not carry the line.
		trans.parent = item.transform.parent;
	}

	public void update(float dt){
		tmp.x += MOVABLE_ITEM_LINE_SPEED * dt;
		mat.mainTextureOffset = tmp;
	}
	void OnDestroy(){
    }
}
