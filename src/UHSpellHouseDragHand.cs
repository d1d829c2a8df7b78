/*
 * Guides the player with a hand animation that drags from one spell icon to a battle spell slot.
 * init caches the spells dialog transform and the hand component. update then restarts the hand
 * whenever it is idle and the dialog runs no actions, and stops it once the dialog starts
 * animating. finish stops it too.
 */
using UnityEngine;
using Cocos2D;

public class UHSpellHouseDragHand : UserHelperState
{
	#region CONSTRUCTORS
	public UHSpellHouseDragHand(UserHelperStateMachine stateMachine) : base(stateMachine){}
	#endregion

	#region PRIVATE_VARS
	private GUIHandSpell          _hand;
	private Transform   _spellsDialog;
	#endregion

	#region CALLBACKS
	public override void init()
	{
		_spellsDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.SpellDialog).getDialog().transform;

		_hand = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.HandSpell).GetComponent<GUIHandSpell>();
	}

	public void setHand()
	{
		var source = GameObject.Find("Spell Earth quake");
		// Without the source icon no animation starts, so update tries again on its next tick.
		if (source == null)
		{
			return;
		}
		var srcRect = source.GetComponent<RectTransform>();
		var srcRectPos = srcRect.position;
		// Shifts the position by half the scaled size, which gives the top-left corner when the
		// pivot is centred; for example x 100, width 40 and scale 1 give 80.
		float leftEar = srcRectPos.x - (srcRect.sizeDelta.x*srcRect.lossyScale.x)/2;
		float upEar = srcRectPos.y + (srcRect.sizeDelta.y*srcRect.lossyScale.y)/2;
		float zEar = srcRectPos.z;
		srcRectPos = new Vector3(leftEar,upEar,zEar);

		var dst = GameObject.Find("SpellForBattle01").GetComponent<RectTransform>();
		var dstRectPos = dst.position;
		float leftSpell = dstRectPos.x - (dst.sizeDelta.x*dst.lossyScale.x)/2;
		float upSpell = dstRectPos.y + (dst.sizeDelta.y*dst.lossyScale.y)/2;
		float zSpell = dstRectPos.z;
		dstRectPos = new Vector3(leftSpell,upSpell,zSpell);

		_hand.setFirstPos(srcRectPos);
		_hand.setLastPos(dstRectPos);

		_hand.startAnimation();
	}

	public override void update(float time)
	{
		base.update(time);

		if(!_hand.isAnimating())
		{
			if(SingletonMono<Cocos2D.CCActionManager>.Instance.NumberOfRunningActionsInTarget(_spellsDialog.transform) <= 0)
			{
				setHand();
			}
		}
		else 
		{
			if(SingletonMono<Cocos2D.CCActionManager>.Instance.NumberOfRunningActionsInTarget(_spellsDialog.transform) > 0)
			{
				_hand.finishAnimation();
			}
		}
	}

	public override void finish()
	{
		_hand.finishAnimation();
	}
	#endregion
}
