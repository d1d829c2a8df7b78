using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;


/// <summary>
/// Action menu for a moving troop group; it follows the group's position and rebuilds itself when
/// the movement changes state.
/// </summary>
public class PVEMovableItemSelectedGUI : MonoBehaviour {
	
	private PVEMovableItemSelected _movableItemSelected;
	
	public enum TypeButton {INFO = 0, RECALL = 1, BOOST = 2, FINISH_NOW = 3, BATTLE = 4, SCOUT = 5, CANCEL = 6}
	
	public delegate void AttackBattleMap ();
	
	private MovableItem _item;
	public List<TypeButton> _currentButtons; //currents button that can be select from this menu
	
	private Image _backGroundButton; //image behind the buttons
	
	private Dictionary<TypeButton, GUIMovableItemButton> _buttons; //pool of buttons, we associate with each type a button
	
	public float _distanceBetweenButtons; //space between buttons
	
	private Vector2 _buttonSize; // size of one button
	
	public float _offsetYBase; //extra distance from the middle of button to the beginning of the base button
	public float _offsetYButton; //Extra displacement of the buttons based
	public float _offsetYButtonCurve; //curve of the distance between butttons and the central one
	
	
	/// <summary>
	/// True while the buttons are shown; position updates and the rebuild check in
	/// updateCurrentButtons depend on it.
	/// </summary>
	private bool _showingButtons;
	
	void Awake() {
		useGUILayout = false;
		enabled = false;
		loadButtons();
	}
	
	public void init (PVEMovableItemSelected parent) {
		_movableItemSelected = parent;
	}
	
	private void loadButtons () {
		Transform buttonsPanel = transform.Find("Buttons"); //panel that have all the buttons
		
		_buttons = new Dictionary<TypeButton, GUIMovableItemButton>();
		GUIMovableItemButton button = null;
		foreach (Transform buttonChild in buttonsPanel) {
			button = buttonChild.GetComponent<GUIMovableItemButton>();
			_buttons.Add(button.getTypeButton(), button);
			buttonChild.localPosition = -Vector3.up * 1000f;
			button.init();
			buttonChild.gameObject.SetActive(false);
		}
		_backGroundButton = transform.Find("BackGroundButton").GetComponent<Image>();
		_backGroundButton.transform.position = -Vector3.up * 1000f;
		
		if (button != null) {
			_buttonSize = button.GetComponent<RectTransform>().sizeDelta * transform.localScale.x; 
		}
	}
	
	/// <summary>
	/// Takes the movement events off the old item before subscribing to the new one, so a menu that
	/// is no longer selected never reacts to them.
	/// </summary>
	public void showInfo(MovableItem item){ // this method is called when select a bigMap node, think that we can also select a movable inside the Node
		if (_item != null) {
			_item.OnBigMapMovePosChanged -= updatePosition; //desuscribe for the pos changed of the old movable
			_item.OnBigMapMoveWaitatDest -= onCompleteMovement;
			_item.OnBigMapMoveArrivedAtDest -= onCompleteMovement;
			_item.OnBigMapMoveRecall -= onCompleteMovement;
		}
		_item = item;
		
		_item.OnBigMapMoveWaitatDest += onCompleteMovement;
		_item.OnBigMapMoveArrivedAtDest += onCompleteMovement;
		_item.OnBigMapMoveRecall += onCompleteMovement;
		_item.OnBigMapMovePosChanged += updatePosition; //suscribe for the pos changed of the new movable
		
		Vector2 pos = item.getPos();
		Transform transfInstance = this.transform;
		transfInstance.setPosition(pos); 
		if (updateCurrentButtons(item)) {
			showButtons(item);
		}
			
	}
	
	
	public bool updateCurrentButtons (MovableItem item) { // fill the buttons of the menu
		// Keeps a copy of the previous buttons, so a change can be detected and the old buttons hidden.
		List<TypeButton> cachedButtons = new List<TypeButton>(_currentButtons);
		_currentButtons.Clear();
		
		BigMapMoveInfo moveInfo = item.getMoveInfo();
		
		// Another player's movable gets no buttons; false tells showInfo to skip showing.
		if(!moveInfo.isMainPlayer()) { // if is not your movable you can only see the info
			hideStaleButtons(cachedButtons);
			return false;
		}
		
		if(item.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT ||
				item.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY ||
					item.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT || 
						item.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_BASE) { //only army or scout
			// Only the two states listed give buttons; any other state leaves the list empty.
			switch(moveInfo.moveState) {
				case BigMapMoveInfo.MoveState.GoToDest:
					// A support movement going to its target cannot be cancelled, only finished
					// now.
					if(item.getMoveInfo().moveTID != TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT)
					{
						_currentButtons.Add(TypeButton.CANCEL);
					}
					_currentButtons.Add(TypeButton.FINISH_NOW);
					break;
				// Waiting at the target: scouts offer SCOUT, every other movable type offers
				// BATTLE.
				case BigMapMoveInfo.MoveState.WaitAtDest:
					_currentButtons.Add(TypeButton.CANCEL);
					if(moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT) {
						_currentButtons.Add(TypeButton.SCOUT);
					} else {
						_currentButtons.Add(TypeButton.BATTLE);						
					}
					break;
			}
		}
		
		// True when the buttons are not shown or the set of buttons changed.
		hideStaleButtons(cachedButtons);
		return (!_showingButtons || !cachedButtons.SequenceEqual(_currentButtons));
	}
	
	private void hideStaleButtons(List<TypeButton> oldButtons) { // hides the shown buttons of the previous list when it changed
		if (!_showingButtons || oldButtons.SequenceEqual(_currentButtons)) return;
		List<TypeButton> newButtons = _currentButtons;
		_currentButtons = oldButtons;
		hideButtons();
		_currentButtons = newButtons;
	}
	
	public void showButtons(MovableItem item) { // shows all the buttons
		if (_currentButtons.Count <= 0) return; // no button to show
		_showingButtons = true;
		// Enabled only while buttons are visible; hideButtons turns it off again.
		enabled = true;
		
		//the distance of the buttons in y axis is a curve
		
		Vector3 middlePos = (Vector3)item.getPos();
		Vector3 posButton = (Vector3)item.getPos();
		float middleXPos = posButton.x;
		
		_backGroundButton.gameObject.SetActive(true);	
		SingletonMono<CCActionManager>.Instance.AddAction(new CCFadeIn(0.2f), _backGroundButton.GetComponent<Image>(), false);
		
		if (_currentButtons.Count > 1) //distance between the first button and last button
		{
			posButton -= Vector3.right*(_buttonSize.x*0.5f +  _distanceBetweenButtons*0.5f* (1f/(_currentButtons.Count-1)))*(_currentButtons.Count-1);
		}
		
		_backGroundButton.transform.position = posButton; //the object is shifted because we are changing his anchors point
		_backGroundButton.transform.position -= Vector3.up * _offsetYBase;
		
		_backGroundButton.transform.localPosition = new Vector3(0, _backGroundButton.transform.localPosition.y, 0) ;
				
		float initialY = posButton.y - _buttonSize.y*0.5f;
		posButton.Set(posButton.x, initialY, posButton.z);
		posButton += Vector3.up * _offsetYButtonCurve*(((Mathf.Abs(middleXPos - posButton.x)) + _offsetYButton));		
		
		GUIMovableItemButton button;
		Vector3 finalPosButton = middlePos;
		for (int i = 0; i < _currentButtons.Count; ++i) {
			TypeButton typeButton = _currentButtons[i];
			button = _buttons[typeButton];
			
			finalPosButton = middlePos;
			button.transform.position = finalPosButton;
			finalPosButton.Set(finalPosButton.x - posButton.x, finalPosButton.y - posButton.y, 0);
			button.show(item);
			
			// Moves by an offset relative to the node centre, so the result depends on the button
			// starting at middlePos, set just above.
			SingletonMono<CCActionManager>.Instance.AddAction(new CCLocalMoveBy(0.1f, new Vector2(-finalPosButton.x, -finalPosButton.y)), button.transform, false);
			SingletonMono<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(0.1f, 0, 1), button.GetComponent<CanvasGroup>(), false);
			
			posButton += Vector3.right*(_buttonSize.x + _distanceBetweenButtons/(_currentButtons.Count-1));
			posButton.Set(posButton.x, initialY, posButton.z);
			posButton += Vector3.up * _offsetYButtonCurve*(((Mathf.Abs(middleXPos - posButton.x)) + _offsetYButton));		
		}
	}
	
	private void updateScoutButton () {
		ScoutSys scoutSys = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutSys();
		if(scoutSys.isAtMyBase()) {
			
		}
	}
	
	private void updateAttackButton() {
	}
	
	public void hideButtons() { //hide the buttons
		_showingButtons = false;
		enabled = false;
		foreach (TypeButton key in _currentButtons) {
			_buttons[key].hide();
			// Stops move and fade actions still running, so a hidden button is not pushed back
			// into view.
			SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_buttons[key].transform);
		}
		_backGroundButton.gameObject.SetActive(false);	
	}
	
	//**************************************************************
	//handler for evetns of the user, each buttonevent call one method of this class
	
	private void updatePosition (Vector2 pos) {//updates the pos
		if(_showingButtons)
			transform.position = pos;
	}

	/// <summary>
	/// Runs on wait, arrival and recall; all of them rebuild the menu, because the allowed actions
	/// change with the move state.
	/// </summary>
	void onCompleteMovement (MovableItem move)
	{
		// Nothing is rebuilt when the item is not selected.
		if (_item.isSelected()) //just update if you are selected buttons, not if you are visiting enemy movable.
		{
			hideButtons();
			updateCurrentButtons(_item);
			showButtons(_item);
		}
	}
		
	public void onInfoHandler (GUIMovableItemButton button){
		_movableItemSelected.onInfoHandler();
	}
	
	/// <summary>
	/// While a shield is still running, the player must confirm removing it before the battle
	/// starts; otherwise the battle starts at once.
	/// </summary>
	public void onAttackHandler(GUIMovableItemButton button){
		double shieldCountDown = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getShieldCT();
		double remainingTimeSec = GlobalTimePlanner.Instance.remainingTimeSec(shieldCountDown);
		
		if(remainingTimeSec > 0)
		{
			GUIConfirmationDialogInfo confirmationDialogInfo = new GUIConfirmationDialogInfo();
			confirmationDialogInfo.headerText = TID.TID_REMOVE_SHIELD_BEFORE_BATTLE_HEADER;
			confirmationDialogInfo.mainText = TID.TID_REMOVE_SHIELD_BEFORE_BATTLE;
			confirmationDialogInfo.oneButton = false;
			confirmationDialogInfo.acceptMethod = new GUIConfirmationDialog.AcceptButton(removeShieldAndEnterBattle);
						
			SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(confirmationDialogInfo);
		} else {
			_movableItemSelected.onEnterBattleHandler();
		}
	}
	
	/// <summary>
	/// The order matters: the shield is removed first, then the battle starts.
	/// </summary>
	private void removeShieldAndEnterBattle()
	{
		_movableItemSelected.removeShield();
		_movableItemSelected.onEnterBattleHandler();
	}
	
	public void onScoutHandler(GUIMovableItemButton button){
		_movableItemSelected.onEnterScoutHandler();
	}
	
	public void onCallBackHandler(GUIMovableItemButton button){
		_movableItemSelected.onCallBackHandler();
	}
	
	public void onCancelHandler(GUIMovableItemButton button){
		_movableItemSelected.onCancelHandler();	
	}
	
	public void onBoostHandler(GUIMovableItemButton button){
		_movableItemSelected.onBoostHandler();	
	}
	
	public void onFinishNowHandler (GUIMovableItemButton button){
		_movableItemSelected.onFinishNowHandler();
	}
}
