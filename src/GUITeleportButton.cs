/*
 * A teleport button shown where the base scene rules allow it and the main player's teleport is
 * active. It has an arrow that slides back and forth while a teleport is known. Loading the main
 * player binds its teleport and follows its state changes, each of which reruns the activation
 * check. Clicking asks for confirmation, and accepting teleports when the constraints allow, then
 * stops the arrow.
 */
using Cocos2D;
using GarnoVik.Loading;
using UnityEngine;

public class GUITeleportButton : GUISceneActivation
{
	private Teleport _teleport;

	[Header("Arrow vars")]
	public float _duration;
	public float _distance;
	private Transform _arrow;
	private Vector3 _initialPos;

	protected override void Awake()
	{
		base.Awake();

		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += this.onPlayerLoad;
		this._arrow = this.transform.Find("Arrow");
		// The arrow's world position at Awake is the point every animation cycle returns to and
		// every stop resets to.
		this._initialPos = this._arrow.transform.position;
	}

	public override void sceneLoaded()
	{
		base.sceneLoaded();
		
		if (this.gameObject.activeSelf)
		{
			this.gameObject.SetActive(Singleton<DataPersistent>.Instance.getMainPlayer().getTeleport().isActive());
		}

		// Checked again because the teleport test above may just have hidden the object.
		if (this.gameObject.activeSelf)
		{
			if (this._teleport != null)
			{
				checkAndShowArrow(true);
			}
			else{
				checkAndShowArrow(false);
			}
		}
		else
		{
			checkAndShowArrow(false);
		}

	}
		
	private void checkAndShowArrow(bool show)
	{
		if (show)
		{
			if (this._teleport != null) {
				if (!this._arrow.gameObject.activeSelf)
				{
					this._arrow.gameObject.SetActive(true);
				}
				// Moves diagonally down and left by the distance times the arrow's world x scale;
				// with a distance of 10 and a scale of 0.5, that is (-5, -5).
				CCFiniteTimeAction moveToLeft = new CCMoveBy(this._duration, - Vector2.one * this._distance * this._arrow.lossyScale.x);
				CCFiniteTimeAction moveToRight = new CCMoveTo(this._duration, this._initialPos);

				CCSequence middleSequence = new CCSequence(moveToLeft, moveToRight);
				var sequence = new CCRepeatForever(middleSequence);
				// Each call clears earlier actions and restarts from the saved position before adding a new one.
				this._arrow.transform.position = this._initialPos;
				SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(this._arrow);
				SingletonMono<CCActionManager>.Instance.AddAction(sequence, this._arrow,false);
			}
			else
			{
				// Without a teleport, a show request falls back to hiding the arrow.
				this.checkAndShowArrow(show: false);
			}
		}
		else
		{
			this._arrow.transform.position = this._initialPos;
			SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(this._arrow);
			if (this._arrow.gameObject.activeSelf)
			{
				this._arrow.gameObject.SetActive(false);
			}
		}
	}

	public void onClick()
	{
		GUIConfirmationDialogInfo dialogInfo = new GUIConfirmationDialogInfo();
		dialogInfo.headerText = TID.TID_CONFIRMATION_TELEPORT_HEADER;
		dialogInfo.mainText = TID.TID_CONFIRMATION_TELEPORT;
		// The dialog has two buttons, and only accepting calls confirmTeleport.
		dialogInfo.oneButton = false;
		dialogInfo.acceptMethod = this.confirmTeleport;
			
		SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(dialogInfo);
	}

	private void confirmTeleport()
	{
		if (ActionConstraints.checkCanTeleport(this._teleport, true))
		{
			this._teleport.teleport();
			//Stop arrow anim
			checkAndShowArrow(false);
		}
	}
		
	// Player loaded
	private void onPlayerLoad(Player p, bool mainP)
	{
		if (mainP)
		{
			// Moves the state subscription from any earlier teleport to the new one.
			if (this._teleport != null)
			{
				this._teleport.OnStateChanged -= this.handleOnStateChanged;
			}
			this._teleport = p.getTeleport();
			this._teleport.OnStateChanged += this.handleOnStateChanged;
			checkAndShowArrow(true);
		}
	}
		
	private void handleOnStateChanged(bool active)
	{
		this.sceneLoaded();
	}

	/// <summary>
	/// Removes the listeners on destroy
	/// </summary>
	protected override void OnDestroy()
	{
		if (StartGameFlow.reLoading || GameApplication.quitting)
			return;

		base.OnDestroy();
		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= this.onPlayerLoad;
		// _teleport stays null until a main player was loaded.
		if (this._teleport != null)
		{
			this._teleport.OnStateChanged -= this.handleOnStateChanged;
		}
	}
}
