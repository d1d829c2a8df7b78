/*
 * Turns press-and-hold on a UI element into repeated actions. Pointer down or drag start schedules
 * startToCreateElement after _startHold seconds through GlobalTimePlanner. While holding, each
 * createElement plays an effect and a scale pulse, calls OnCreate, and schedules itself again at
 * an interval that can change to _speed01 and then _speed02. Pointer up, disable and
 * setClickable(false) call finishCreateElements, which calls OnFinishCreate, cancels every timer
 * id in _invokeId and resets the counters. A press that leaves the element before the hold starts
 * fires one OnCreate.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Cocos2D;

public class GUIHoldElement : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IPointerUpHandler, IPointerExitHandler {

	[Header("Timing")]
	public float _startHold;
	public float _initialSpeed;
	[Header("Aceleration")]
	public int _amountStartSpeed01;
	public float _speed01;
	public int _amountStartSpeed02;
	public float _speed02;

	[Header("Debug")]
	public bool _holding;
	private float _spawnSpeed;
	private ObscuredInt _numTimes;

	public System.Action OnCreate;
	public System.Action OnFinishCreate;
	public bool _clickable;

	public bool _noNextSpawn;
	private bool _pressed;

	private List<int> _invokeId;

	/// <summary>
	/// Must run before any pointer event, since _invokeId is created here; a zero threshold becomes
	/// int.MaxValue so that speed stage is never reached.
	/// </summary>
	public void init(System.Action OnCreate, System.Action OnFinishCreate = null){
		_invokeId = new List<int> ();
		this.OnCreate = OnCreate;
		this.OnFinishCreate = OnFinishCreate;
		if(_amountStartSpeed01 == 0){
			_amountStartSpeed01 = int.MaxValue;
		}
		if(_amountStartSpeed02 == 0){
			_amountStartSpeed02 = int.MaxValue;
		}
		_clickable = true;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if(!_clickable){
			return;
		}
		_pressed = true;

		// While a hold is running, a new press does not schedule another start.
		if(!_holding){
			_invokeId.Add(SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _startHold, new InvokeTimeFinish(startToCreateElement), _startHold).id);
		}

	}

	public void OnPointerExit(PointerEventData eventData){
		if(!_clickable){
			return;
		}
		if(gameObject == null){
			return;
		}
		if(_holding){
			finishCreateElements();
		}else{
			// _noNextSpawn, set by finish, swallows the single action that this exit would
			// otherwise fire.
			if(_noNextSpawn){
				_noNextSpawn = false;
			}else if(_pressed){
				_pressed = false;
				createElement();
			}
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if(!_clickable){
			return;
		}
		finishCreateElements();
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if(!_clickable){
			return;
		}
		if(!_holding){
			_invokeId.Add(SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _startHold, new InvokeTimeFinish(startToCreateElement), _startHold).id);
		}
	}

	private void startToCreateElement(){
		if(!_holding){
			_holding = true;
			_pressed = false;
			// The count and interval reset so each hold starts at _initialSpeed.
			_numTimes = 0;
			_spawnSpeed = _initialSpeed;
			createElement();
		}
	}

	private void finishCreateElements(){
		_holding = false;
		if(OnFinishCreate != null){
			OnFinishCreate();
		}
		if (_invokeId != null) {
			for (int i = _invokeId.Count - 1; i >= 0; i--) {
				SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner (_invokeId [i]);
			}
			_invokeId.Clear ();
		}
		_spawnSpeed = _initialSpeed;
		_numTimes = 0;
	}

	private void createElement(){
		string gui_effect_name = "GUIButtonEffect";
		EffectManager.Instance.addEffectAndPlay(gui_effect_name, 0.0f, 0, 0);
		CCScaleTo grow = new CCScaleTo(0.05f, 1.1f);
		CCScaleTo shrink = new CCScaleTo(0.05f, 1.0f);
		CCSequence sequence = new CCSequence(grow, shrink);
		SingletonMono<CCActionManager>.Instance.AddAction(sequence, this.transform, false);
		// Example: with thresholds 5 and 15, calls 0 to 4 schedule the next call after
		// _initialSpeed, calls 5 to 14 after _speed01, and every later call after _speed02.
		if(_numTimes >= _amountStartSpeed01 && _numTimes < _amountStartSpeed02){
			_spawnSpeed = _speed01;
		}else if(_numTimes >= _amountStartSpeed02 ){
			_spawnSpeed = _speed02;
		}
		OnCreate();
		_numTimes++;
		// A call made while not holding is a single press action, so it finishes at once and
		// OnFinishCreate runs.
		if(_holding){
			_invokeId.Add(SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _spawnSpeed, new InvokeTimeFinish(createElement), _spawnSpeed).id);
		}else{
			finishCreateElements();
		}
	}

	void onDestroy(){
        // During a reload or quit it returns early, leaving the timers registered; otherwise it
        // cancels them and resets.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
            return;
		if (_invokeId != null) {
			for (int i = _invokeId.Count - 1; i >= 0; i--) {
				SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner (_invokeId [i]);
			}
			_invokeId.Clear ();
		}
		finishCreateElements();
	}

	public void setClickable(bool clickable){
		_clickable = clickable;
		if(!_clickable){
			finishCreateElements();
		}
	}

	/// <summary>
	/// Always returns false; a running hold is ended and the next exit-triggered action is
	/// suppressed.
	/// </summary>
	public bool finish(){
		if(_holding){
			finishCreateElements();
			_noNextSpawn = true;
			return false;
		}else{ 
			return false;
		}
	}

	public void OnDisable(){
		finishCreateElements();
	}
}
