/*
 * Drives one unit card in the barrack dialog. init caches the child widgets by path, fills in the
 * icon, level label and training resource icon, and hooks the card's GUIHoldElement so presses go
 * to the parent dialog. updateData, called with the barrack's level, re-reads the player's
 * research level for the unit, swaps in the matching unit model, and then either shows the locked
 * state or refreshes the cost colour and restores the unlocked widgets. The _block flag is shared
 * state: block sets it, updateData clears it on unlock, and checkCost does nothing while it is
 * set.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class GUIBarrackDialogElemnt : MonoBehaviour {

	private GUIBarrackDialog _barrackDialog;
	/// <summary>
	/// Tint applied to the unit graphic while the card is locked.
	/// </summary>
	public Vector4 _lockColor;
	private UnitModel _info;
	private Image _background;
	private Image _graphic;
	private Image _botImage;
	private Image _lock;
	private Image _resourceImage;
	private TextMeshProUGUI _cost;
	private TextMeshProUGUI _leverReq;
	private TextMeshProUGUI _level;
	/// <summary>
	/// Last affordability result from checkCost, passed on every click; it keeps its old value
	/// while the card is blocked.
	/// </summary>
	private bool _enoughResource;
	private bool _block;

	/// <summary>
	/// Each transform.Find path must exist under this object, or the chained GetComponent call
	/// throws a NullReferenceException.
	/// </summary>
	public void init(GUIBarrackDialog parent, UnitModel info){
		_background = GetComponent<Image>();
		_graphic = transform.Find("Graphic").GetComponent<Image>();
		_botImage = transform.Find("downImage").GetComponent<Image>();
		_cost = transform.Find("Cost").GetComponent<TextMeshProUGUI>();
		_leverReq = transform.Find("LevelReq").GetComponent<TextMeshProUGUI>();
		_level = transform.Find("LevelText").GetComponent<TextMeshProUGUI>();
		_resourceImage = transform.Find("Cost/Resource").GetComponent<Image>();
		_lock = transform.Find("Lock").GetComponent<Image>();

		_barrackDialog = parent;
		name = "Unit " + info.Name;
		_info = info;
		Sprite icon = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(_info.IconExportName);
		KeyValuePair <string, string> level = new KeyValuePair<string, string>("<level>", _info.Level.ToString());
		_level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, level );
		_graphic.sprite = icon;
		_resourceImage.sprite = ResourceModel.getResourceIcon(_info.TrainingResource);
		// Holding the card repeats clickInElement; releasing it calls stopClicking once.
		GetComponent<GUIHoldElement>().init(clickInElement, stopClicking);
	}

	public void updateData(int barrackLevel, bool clickable){
		bool updateByInfo = false;
		// If the research level differs from the cached model's level, the model for the new level
		// is loaded and a full widget refresh is forced.
		int currentLevel = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(_info.TID);
		if(_info.Level != currentLevel){
			_info = BaseModel<UnitModel>.getByTID(_info.TID, currentLevel);
			updateByInfo = true;
		}
		// Example: with an unlock level of 3 and a barrack level of 2, the card locks and returns
		// before any cost check; at barrack level 3 it continues.
		if(_info.BuildingUnlockLevel > barrackLevel){
			block();
			return;
		}else{
			// Leaving the locked state forces the full refresh, because block hid the resource and
			// bottom images and showed the lock.
			if(_block){
				updateByInfo = true;
				_block = false;
			}
		}
		_background.color = Color.white;
		checkCost();
		// With no level change and no unlock, only the background colour and the cost are
		// refreshed.
		if(!updateByInfo){
			return;
		}
		_block = false;
		KeyValuePair <string, string> level = new KeyValuePair<string, string>("<level>", _info.Level.ToString());
		_level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, level );

		Sprite resourceSprite = ResourceModel.getResourceIcon(_info.TrainingResource);
		_resourceImage.sprite = resourceSprite;
		if(!_resourceImage.gameObject.activeSelf){
			_resourceImage.gameObject.SetActive(true);
		}
		if(!_botImage.gameObject.activeSelf){
			_botImage.gameObject.SetActive(true);
		}
		if(_lock.gameObject.activeSelf){
			_lock.gameObject.SetActive(false);
		}
		if(_leverReq.gameObject.activeSelf){
			_leverReq.gameObject.SetActive(false);
		}
		_graphic.color = Color.white;
	}

	public void checkCost(){
		if(_block){
			return;
		}
		_cost.text = string.Empty + _info.TrainingCost;
		// The resource name is upper-cased and parsed as EResource; a name with no matching member
		// makes Enum.Parse throw an ArgumentException.
		EResource valueretrive = (EResource)System.Enum.Parse(typeof(EResource), _info.TrainingResource.ToUpper() );
		if(Singleton<Requirements>.Instance.haveEnoughResource(valueretrive, _info.TrainingCost)){
			_cost.color = Color.white;
			_enoughResource = true;
		}else{
			_cost.color = Color.red;
			_enoughResource = false;
		}
	}

	private void block(){
		_cost.text = string.Empty;
		_block = true;
		_background.color = new Vector4(0.5764f,0.6039f,0.66666f,1);
		if(!_leverReq.gameObject.activeSelf){
			_leverReq.gameObject.SetActive(true);
		}
		if(!_lock.gameObject.activeSelf){
			_lock.gameObject.SetActive(true);
		}
		if(_botImage.gameObject.activeSelf){
			_botImage.gameObject.SetActive(false);
		}
		if(_resourceImage.gameObject.activeSelf){
			_resourceImage.gameObject.SetActive(false);
		}
		_graphic.color = _lockColor;
		// The requirement text shows the building unlock level, not the unit's own level.
		KeyValuePair <string, string> level = new KeyValuePair<string, string>("<level>", _info.BuildingUnlockLevel.ToString());
		string levelText = TextModel.findByNameAndReplaceLbs(TID.TID_BARRACK_DIALOG_BARRACK_LEVEL_REQUIRED, level);
		_leverReq.text = levelText;
		_leverReq.color = new Color(1f,0.4f,0.4f);
	}

	public void clickInElement(){
		// The parent gets the lock and affordability flags and decides what the click does.
		_barrackDialog.clickInUnit(_info, _block, _enoughResource);
	}
	public void stopClicking (){
		_barrackDialog.stopClickInUnit(_info);
	}
	public void clickInInfo(){
		_barrackDialog.clickInInfo(_info);
	}

}
