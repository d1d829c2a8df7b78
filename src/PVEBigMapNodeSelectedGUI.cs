using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Cocos2D;

/// <summary>
/// Menu of action buttons shown in an arc over a selected big map node; the set of buttons depends
/// on who owns the node and its model.
/// </summary>
public class PVEBigMapNodeSelectedGUI : MonoBehaviour {
	
	private const int MAX_TREASURES = 3; //max treasures of the level box
	private PVEBigMapNodeSelected pveBigMapNodeSelected;
	public enum TypeButton {ATTACK = 0, SCOUT = 1, HOME = 2, MESSAGE = 3, SUPPORT = 4, QUEST_INFO = 5, MOVE_BASE = 6, DONATE = 7}
	public List<TypeButton> _currentButtons; //currents button that can be select from this menu
	
	
	private Image _backGroundButton; //image behind the buttons
	
	/// <summary>
	/// Built once in loadButtons from the "Buttons" children, keyed by each button's own type, so
	/// two children with the same type make Add throw.
	/// </summary>
	private Dictionary<TypeButton, GUIBigMapNodeButton> _buttons; //pool of buttons, we associate with each type a button
	
	public float _distanceBetweenButtons; //space between buttons
	
	private Vector2 _buttonSize; // size of one button
	
	public float _offsetYBase; //extra distance from the middle of button to the beginning of the base button
	public float _offsetYButton; //Extra displacement of the buttons based
	public float _offsetYButtonCurve; //curve of the distance between butttons and the central one
	
	/// <summary>
	/// The component is turned off at start, so it has no per-frame work; the button pool is built
	/// here, before any showInfo call can use it.
	/// </summary>
	void Awake() {
		useGUILayout = false;
		enabled = false;
		loadButtons();
	}
	
	private void loadButtons () {
		Transform buttonsPanel = transform.Find("Buttons"); //panel that have all the buttons
		
		_buttons = new Dictionary<TypeButton, GUIBigMapNodeButton>();
		GUIBigMapNodeButton button = null;
		// Every button is parked far below the view and deactivated until showButtons places it.
		foreach (Transform buttonChild in buttonsPanel) {
			button = buttonChild.GetComponent<GUIBigMapNodeButton>();
			_buttons.Add(button.getTypeButton(), button);
			buttonChild.localPosition = -Vector3.up * 1000f;
			button.init();
			buttonChild.gameObject.SetActive(false);
		}
		_backGroundButton = transform.Find("BackGroundButton").GetComponent<Image>();
		_backGroundButton.transform.position = -Vector3.up * 1000f;
		
		// Size comes from the last child and is scaled by this transform's x scale, so all buttons
		// are assumed the same size; with no children it stays zero.
		if (button != null) {
			_buttonSize = button.GetComponent<RectTransform>().sizeDelta * transform.localScale.x;
		}
	}
	
	/// <summary>
	/// Moves the menu onto the node, then rebuilds the button list before placing the buttons,
	/// since showButtons reads _currentButtons.
	/// </summary>
	public void showInfo(PVEBigMapNodeSelected bigMapnodeSel){ // this method is called when select a bigMap node, think that we can also select a movable inside the Node
		pveBigMapNodeSelected = bigMapnodeSel;
		BigMapGraphNode node = bigMapnodeSel.getNnode(); //get the node info and position
		Vector2 pos = node.getPos();
		Transform transfInstance = this.transform;
		transfInstance.setPosition(pos); 
		updateCurrentButtons(node); //update the current buttons
		showButtons(node);
	}
	
	
	public void updateCurrentButtons (BigMapGraphNode bigMapNodeSel) { // fill the buttons of the menu
		
		// The list is reused between selections, so it is cleared first; if no branch below
		// matches, it stays empty and showButtons draws nothing.
		_currentButtons.Clear();
		
		BigMapNodeModel nodeModel = bigMapNodeSel.getBigMapNodeInfo().model;
		
		bool bigMapNodeIsHome = Singleton<DataPersistent>.Instance.getMainPlayer().isPlayerNode(bigMapNodeSel.getBigMapNodeInfo().ID);
		
		// Own node gets only HOME, even when its model is PVE or PVP.
		if(bigMapNodeIsHome)	//verify if the main player is on a base or a friend's base
		{
			_currentButtons.Add(TypeButton.HOME);
		}
		else if (nodeModel.isPVE() && nodeModel.TID != TID.TID_BIG_MAP_NODE_PVE_DESTROYED && nodeModel.Interactuable){ //pve node that is not destroyed
			_currentButtons.Add (TypeButton.SCOUT);
			_currentButtons.Add(TypeButton.ATTACK);
		}else if(nodeModel.isPVP()){
			_currentButtons.Add(TypeButton.SCOUT);
			if (Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan()) //has clan
			{
				if(bigMapNodeSel.getBigMapNodeInfo().clanId == Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo().id)//verify is the main player node is from his clan
				{
					_currentButtons.Add(TypeButton.DONATE);
				}else
				{
					_currentButtons.Add(TypeButton.ATTACK); //PVP is blue but not from the clan.
				}
			}
			else
			{
				_currentButtons.Add(TypeButton.ATTACK); //PVP is blue but no clan. I show attak anyway
			}
		}else if (nodeModel.isQuestGuy()) {
			//we can do something for scout if you are loading the VS and you don't have clicked in the Letter
			if (!bigMapNodeSel.isClaimAQuest()) {
				_currentButtons.Add (TypeButton.SCOUT);
			} else if (bigMapNodeSel.isClaimAQuest()){
				_currentButtons.Add (TypeButton.QUEST_INFO);
			}
		} else if(nodeModel.TID == TID.TID_BIG_MAP_NODE_MOVE_BASE) {
			_currentButtons.Add(TypeButton.MOVE_BASE);
		}
	}
	
	/// <summary>
	/// Lays the buttons on a curve centred on the node: x steps evenly from left to right, and y
	/// rises with the distance from the centre x.
	/// </summary>
	public void showButtons(BigMapGraphNode bigMapNodeSel) { // shows all the buttons
		if (_currentButtons.Count <= 0) return; // no button to show
		
		//the distance of the buttons in y axis is a curve
		
		Vector3 middlePos = (Vector3)bigMapNodeSel.getPos();
		Vector3 posButton = (Vector3)bigMapNodeSel.getPos();
		float middleXPos = posButton.x;
		
		_backGroundButton.gameObject.SetActive(true);	
		SingletonMono<CCActionManager>.Instance.AddAction(new CCFadeIn(0.2f), _backGroundButton.GetComponent<Image>(), false);
		
		// Shifts the start left by half the total width. E.g. 3 buttons of width 100 with spacing
		// 40: 2*(50 + 40*0.5/2) = 120 left of the centre.
		if (_currentButtons.Count > 1) //distance between the first button and last button
		{
			// With one button this is skipped, which avoids dividing by Count-1 = 0.
			posButton -= Vector3.right*(_buttonSize.x*0.5f +  _distanceBetweenButtons*0.5f* (1f/(_currentButtons.Count-1)))*(_currentButtons.Count-1);
		}
		
		_backGroundButton.transform.position = posButton; //the object is shifted because we are changing his anchors point
		
		// Keeps only the y of the shifted position and puts the background back at local x 0, so
		// it stays centred under the node.
		_backGroundButton.transform.localPosition = new Vector3(0, _backGroundButton.transform.localPosition.y, 0) ;
		_backGroundButton.transform.position -= Vector3.up * _offsetYBase;
				
		float initialY = posButton.y - _buttonSize.y*0.5f;
		posButton.Set(posButton.x, initialY, posButton.z);
		// The y offset grows linearly with |x - centre|, so the outer buttons sit higher than the
		// middle ones.
		posButton += Vector3.up * _offsetYButtonCurve*(((Mathf.Abs(middleXPos - posButton.x)) + _offsetYButton));		
		
		GUIBigMapNodeButton button;
		Vector3 initialPosButton = middlePos;
		for (int i = 0; i < _currentButtons.Count; ++i) {
			button = _buttons[_currentButtons[i]];	
			initialPosButton = middlePos;
			// Each button starts on the node centre and is then moved out to its place on the
			// curve, which gives the spread-out effect.
			button.transform.position = initialPosButton; //move the button to the base
			initialPosButton.Set(initialPosButton.x - posButton.x, initialPosButton.y - posButton.y , 0);
			initialPosButton.Set(initialPosButton.x, initialPosButton.y , 0);
			button.show(bigMapNodeSel);
			if (button.getTypeButton() == TypeButton.MOVE_BASE)
			{
				updateMoveBaseButton(button);	
			}
			Vector3 finalPosButton = posButton ;
			finalPosButton.Set(finalPosButton.x, finalPosButton.y, finalPosButton.z);
			// The offset is scaled by lossyScale.x because posButton was worked out with a size
			// already scaled by the transform.
			finalPosButton = button.transform.position - initialPosButton * button.transform.lossyScale.x;
			SingletonMono<CCActionManager>.Instance.AddAction(new CCMoveTo(0.1f, new Vector2(finalPosButton.x, finalPosButton.y)), button.transform, false);
			SingletonMono<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(0.1f, 0, 1), button.GetComponent<CanvasGroup>(), false);
			
			// Step to the next slot. With one button Count-1 is 0, so this float division gives
			// infinity, but the loop ends right after.
			posButton += Vector3.right*(_buttonSize.x + _distanceBetweenButtons/(_currentButtons.Count-1));
			
			posButton.Set(posButton.x, initialY, posButton.z);
			posButton += Vector3.up * _offsetYButtonCurve*(((Mathf.Abs(middleXPos - posButton.x)) + _offsetYButton));
			
		}
	}
	
	/// <summary>
	/// Greys the move base button when the current cell is not a valid target; it is still shown
	/// either way.
	/// </summary>
	private void updateMoveBaseButton (GUIBigMapNodeButton button) {
		MoveBaseSys moveBaseSys = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys();
		
		if(moveBaseSys.isAValidCellToMove()) {
			button.GetComponent<Image>().color = Color.white;
		}
		else {
			button.GetComponent<Image>().color = new Color32(171,171,171,255);
		}
	}
	
	/// <summary>
	/// Only the buttons in _currentButtons are hidden, so it must run before that list is rebuilt.
	/// </summary>
	public void hideButtons() { //hide the buttons
		foreach (TypeButton key in _currentButtons) {
			_buttons[key].hide();
		}
		_backGroundButton.gameObject.SetActive(false);	
		// Moves the menu off view, at the same time as the background is turned off.
		transform.setPosition(new Vector2(-10f,-10f));
	}
	
	
	public void attackHandler(){
		pveBigMapNodeSelected.attackHandler();
	}
	public void scoutHandler(){
		pveBigMapNodeSelected.scoutHandler();
	}
	public void questInfoHandler(){
		GUIManager.Instance.openDialog(GUIManager.EDialogs.ChapterInfoDialog, null);
	}
	public void moveBaseHandler(){
		pveBigMapNodeSelected.moveBaseHandler();
	}
	public void goHomeHandler(GUIBigMapNodeButton button){
		GUIManager.Instance.clickInHomekbutton();
	}
	public void donateTroopHandler(){
		pveBigMapNodeSelected.donateTroopHandler();
	}
	public void supportHandler(){
		pveBigMapNodeSelected.supportHandler();
	}
	
	public PVEBigMapNodeSelected getBigMapNodeSelected () {
		return pveBigMapNodeSelected;
	}
	
	
}
