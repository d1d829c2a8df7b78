/*
 * A debug touch handler that logs, for each touch, whether the pointer is over a UI object. It
 * claims touches from the moment a popup is seen open during a move until the release resets the
 * flag.
 */
using UnityEngine;




public class TouchOnUnityDebugGUI : TouchDelegate {
	Ray _ray;
	LayerMask _layerMaskGUI;
	bool _clickOnGui = false;

	GUIManager _guiManager;
	
	void Start () {
		// A one-bit mask for the "UI" layer, used by the raycast helper.
		_layerMaskGUI = 1 << LayerMask.NameToLayer("UI");
	}


	public override void init() {
		base.init();
		_guiManager = SingletonMono<GUIManager>.Instance;
	}

	//TOUCH IN GAME
	public override bool onTouchBegan( TouchData[] touch, TouchController.TouchState state, int numberTouches) {
		_guiManager = SingletonMono<GUIManager>.Instance;

		for(int i = 0; i < numberTouches; i++) {
			// The parameterless IsPointerOverGameObject checks the default pointer rather than the
			// touch at index i.
			if(!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
			{ 
				Debug.Log("just a left-click!");
			}
			Debug.Log("left-click over a GUI element!"+UnityEngine.EventSystems.EventSystem.current.gameObject);
		}
		// _clickOnGui is only set in onTouchMoved, so this returns whatever the last move left.
		return _clickOnGui;
	}

	public override bool onTouchMoved( TouchData[] touch, TouchController.TouchState state, int numberTouches){
		// Once set, the flag stays true until onTouchReleased, even if the popup closes first.
		if(!_clickOnGui && _guiManager != null && _guiManager.isSomePopUpOpen()) {
			_clickOnGui = true;
		}
		return _clickOnGui;
	}
	
	public override bool onTouchReleased( TouchData[] touch, TouchController.TouchState state, int numberTouches){
		// Reports the flag for this release and clears it for the next touch.
		bool click = _clickOnGui;
		_clickOnGui = false;
		return click;
	}

	bool isPointerOverGameObjectGUI(Vector2 position) {
		Ray rayTmp = Camera.main.ScreenPointToRay(position);
		// A 2D raycast up to 20 units against UI colliders. The hit converts to true when it
		// struck a collider.
		return (bool)Physics2D.Raycast(rayTmp.origin, rayTmp.direction, 20, _layerMaskGUI);
	}
}
