/*
 * An experience-gain image effect whose timing comes from a UHEXPGain state machine instead of the
 * base class timer. init runs the base setup and creates an inactive child sprite at the world
 * position. It then hands both the sprite and this effect to the state machine, which it registers
 * with UserHelperManager.
 */
using UnityEngine;
using Cocos2D;

public class EffectImageEXPGain : EffectImage
{
	private UserHelperStateMachine _stateMachine;
	private Transform _imageTransform;

	public EffectImageEXPGain() {

	}

	public override bool init(BattleMap world, EffectModel model, Vector2 worldPos, float secondsAlive, Effect effect)
	{
		base.init(world, model, worldPos, secondsAlive, effect);
		_imageTransform = generateImage(worldPos);

		UHEXPGain userHelper = new UHEXPGain();
		userHelper.setImage(_imageTransform);
		userHelper.setEffectImage(this);
		_stateMachine = userHelper;
		SingletonMono<UserHelperManager>.Instance.addStateMachines(_stateMachine);
		return true;
	}

	public override bool isFinish()
	{
		// A missing state machine counts as finished; otherwise the machine's own state decides.
		return _stateMachine == null || _stateMachine.isFinish();
	}

	public override void finish (bool checkIfFinish = true)
	{
		base.finish(checkIfFinish);

	}

	private Transform generateImage (Vector2 worldPos)
	{
		GameObject go = new GameObject("Graphic").gameObject;
		SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();

		go.transform.SetParent(this.transform);

		Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_exp_icon");

		renderer.sprite = sprite;

		go.transform.position = new Vector3(worldPos.x, worldPos.y);

		// The child is created inactive, and nothing in this class activates it.
		go.SetActive(false);
		return go.transform;
	}
}
