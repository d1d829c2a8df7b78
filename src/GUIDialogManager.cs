/*
 * Builds the lookup from dialog type to dialog content and from building button to dialog type.
 * init starts a coroutine that initializes the shared generic frame. It then registers each
 * GUIDialogContent under "Dialogs/Contents" by its type and initializes it with the frame, and
 * finally reads the inspector button list. openDialog resolves a button or a type to its content,
 * hands the content to the frame and shows it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIDialogManager : MonoBehaviour {

	[System.Serializable]
	public class GUIDialogManagerInfo{
		public GUIBuildingButtonsManager.TYPE_BUTTON button;
		public GUIManager.EDialogs dialog;
	}

	public GUIGenericDialog _genericDialog;

	[Header("buttons / dialogs")]
	public List<GUIDialogManagerInfo> _buttonToDialog;

	private Dictionary<GUIBuildingButtonsManager.TYPE_BUTTON, GUIManager.EDialogs> _dialogTypeByButton;
	private Dictionary<GUIManager.EDialogs, GUIDialogContent> _dialogObjByDialogType;

	public void init(){
		initDialogs();
	}

	private void initDialogs(){
		// With a null or empty button list nothing is built. Both dictionaries stay null, so
		// hasDialog, openDialog by type and getDialog throw, while openDialog by button returns
		// false.
		if(_buttonToDialog != null && _buttonToDialog.Count > 0){
			// The coroutine runs on the BattleMap singleton, and the lookups stay incomplete until
			// it has walked all contents.
			SingletonMono<BattleMap>.Instance.StartCoroutine(initDialogsCo());
		}
	}

	/// <summary>
	/// Synchronous form of the same setup, without yielding between contents.
	/// </summary>
	private void initDialogsTEST(){
		_genericDialog.init();

		_dialogObjByDialogType = new Dictionary<GUIManager.EDialogs, GUIDialogContent >();
		_dialogTypeByButton = new Dictionary<GUIBuildingButtonsManager.TYPE_BUTTON, GUIManager.EDialogs >();
		foreach(Transform child in transform.Find("Dialogs/Contents")){
			GUIDialogContent dialog = child.GetComponent<GUIDialogContent>();
			if(dialog == null){
				continue;
			}
			// Dictionary.Add throws an ArgumentException if two contents report the same dialog
			// type.
			_dialogObjByDialogType.Add(dialog.getDialogType(), dialog);
			dialog.initContent(_genericDialog);
		}
		for(int i = _buttonToDialog.Count - 1; i >= 0; i--){
			_dialogTypeByButton.Add(_buttonToDialog[i].button, _buttonToDialog[i].dialog);
		}
	}

	IEnumerator initDialogsCo(){
		int amount = 2;
		int current = amount;
		_genericDialog.init();

		_dialogObjByDialogType = new Dictionary<GUIManager.EDialogs, GUIDialogContent >();
		_dialogTypeByButton = new Dictionary<GUIBuildingButtonsManager.TYPE_BUTTON, GUIManager.EDialogs >();
		foreach(Transform child in transform.Find("Dialogs/Contents")){
			GUIDialogContent dialog = child.GetComponent<GUIDialogContent>();
			if(dialog == null){
				continue;
			}
			// current starts at 2, so the first content brings it to 1 and the second to 0, which
			// yields one frame and resets it. This spreads initialization at two contents per
			// frame.
			if(--current <= 0){
				yield return null;
				current = amount;
			}
			_dialogObjByDialogType.Add(dialog.getDialogType(), dialog);
			dialog.initContent(_genericDialog);
		}
		// A button type listed twice makes Add throw.
		for(int i = _buttonToDialog.Count - 1; i >= 0; i--){
			_dialogTypeByButton.Add(_buttonToDialog[i].button, _buttonToDialog[i].dialog);
		}
	}

	public bool openDialog(GUIBuildingButton buildingButton){
		// SIZE is only the default for the out argument; TryGetValue overwrites it.
		GUIManager.EDialogs dialogType = GUIManager.EDialogs.SIZE;
		if(_dialogTypeByButton != null && _dialogTypeByButton.TryGetValue(buildingButton.getTypeButton(),out dialogType)){
			return openDialog(dialogType);
		}
		return false;
	}

	public bool hasDialog(GUIManager.EDialogs dialogType){
		return _dialogObjByDialogType.ContainsKey(dialogType);
	}

	public bool openDialog(GUIManager.EDialogs dialogType){
		if(_dialogObjByDialogType.ContainsKey(dialogType)){
			_genericDialog.setDialog(_dialogObjByDialogType[dialogType]);
			_genericDialog.show();
			return true;
		}
		return false;
	}
	public Dictionary<GUIManager.EDialogs, GUIDialogContent> getAllDialogs(){
		return _dialogObjByDialogType;
	}
	public GUIDialogContent getDialog(GUIManager.EDialogs dialogType){
		if(_dialogObjByDialogType.ContainsKey(dialogType)){
			return _dialogObjByDialogType[dialogType];
		}
		return null;
	}

	public void hideAll(){
		_genericDialog.hideAll();
	}
}
