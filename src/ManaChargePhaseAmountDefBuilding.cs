/*
 * Shows a defense building's mana charge progress: a fill image tracks the current phase fraction,
 * and the background keeps the last finished phase's colour. init registers with the building and
 * subscribes to its two events. dispose unsubscribes, stops the animations and destroys the
 * object.
 */
using UnityEngine.UI;
using UnityEngine;
using Cocos2D;

public class ManaChargePhaseAmountDefBuilding : MonoBehaviour
{
	
	public Image fillingImage;
	public SpriteRenderer bgSpRenderer;
	
	ManaChargeDefenseBuilding manaChargeDef;
	
	/// <summary>
	/// Phase 0 is applied at once so the colours are set before any event arrives.
	/// </summary>
	public void init (ManaChargeDefenseBuilding manaChargeDef)
	{
		this.manaChargeDef = manaChargeDef;
		this.manaChargeDef.setmcpadb (this);
		
		manaChargeDef.OnPhasePCChanged += handleOnPhasePCChanged;
		manaChargeDef.OnPhaseChanged += handleOnPhaseChanged;
		
		handleOnPhaseChanged (0); //Start it with phase 0
		
		setSortingOrder ();
	}
	
	/// <summary>
	/// Starting from the cell-based order minus 5, the background gets order-4 and the fill canvas
	/// order-3, so the fill draws over the background.
	/// </summary>
	private void setSortingOrder ()
	{
		int order = TileUtils.calculateLayerSortingOrder (manaChargeDef.getBlockingCenterCell (), Constants.BATTLE_MAP_GRID_SPACE.numCols);
		order -= 5;
		fillingImage.canvas.sortingOrder = order + 2;
		bgSpRenderer.sortingOrder = order + 1;
	} 
	
	private void handleOnPhasePCChanged (float curPhasePC)//0.0 .. 1.0
	{
		fillingImage.fillAmount = curPhasePC;
	}
	
	/// <summary>
	/// The background takes the fill's colour before the fill switches to the next phase's colour.
	/// At the last phase the fill is hidden instead.
	/// </summary>
	private void handleOnPhaseChanged (int curPhase)     
	{
		bgSpRenderer.color = fillingImage.color;
		
		if (curPhase == manaChargeDef.buildingModel.ManaChargeMaxPhases) { //MAX phase
			fillingImage.enabled = false;
		
		} else {
			fillingImage.fillAmount = 0.0f;
			fillingImage.color = ColorExtensions.getManaChargePhaseColor (curPhase + 1);
		}
		
		// Phase 0 does not animate, so the call from init stays still.
		if (curPhase > 0) {
			jumpAndScale ();
		}
	}
	
	private void jumpAndScale ()
	{
		CCSequence upDownEffect = ActionAnimLibrary.selectUpDownManaChargeAction ();
		CCSequence scaleEffect = ActionAnimLibrary.selectScaleUpDownManaChargeAction ();
		Transform t = transform;
		
		CCActionManager.Instance.AddAction (upDownEffect, t, false);
		CCActionManager.Instance.AddAction (scaleEffect, t, false);
	}
	
	public void dispose ()
	{
		manaChargeDef.OnPhasePCChanged -= handleOnPhasePCChanged;
		manaChargeDef.OnPhaseChanged -= handleOnPhaseChanged;
		
		CCActionManager.Instance.RemoveAllActionsFromTarget (transform);
		Object.Destroy  (gameObject);
	}
}
