/*
 * Base class for dialog bodies shown inside the shared GUIGenericDialog frame. initContent stores
 * the frame and runs the subclass hook init. update stores the entity and model, sets the frame's
 * background interactivity, exit, back and header visibility, header text and size from this
 * content's inspector fields, and then calls the subclass hook updateData. show and hide go
 * through the frame, and by default every click handler just hides.
 */
using UnityEngine;

public class GUIDialogContent : MonoBehaviour{

    public bool _showBackButton;
	[Header("Dialog Type")]
	public GUIManager.EDialogs _type;
	public bool _canPressBackground = true;
	public bool _showExitButton = true;
	public bool _showHeader = true;

	[Header("Dialog Size")]
	public Vector2 _size = new Vector2(1640, 1110);

	protected BattleMapGameEntity _entity;
	protected ICommonModel _model;
    protected GUIGenericDialog _dialog;

	/// <summary>
	/// Back-button visibility for the current showing only; the frame can force it on, and
	/// initContent and onDisable reset it to _showBackButton.
	/// </summary>
	private bool _showBackButtonTemp;

	public virtual void initContent(GUIGenericDialog buildingDialog){
		_dialog = buildingDialog;
		_showBackButtonTemp = _showBackButton;
		init();
	}

	protected virtual void init(){ 
	}

	/// <summary>
	/// Requires initContent to have run first, because setHeaderObjects dereferences _dialog.
	/// </summary>
	public void update(BattleMapGameEntity entity = null, ICommonModel model = null){
		_entity = entity;
		_model = model;
		setHeaderObjects();
		updateData();
	}

	private void setHeaderObjects(){
		if(_canPressBackground){
			if(!_dialog.getBackground().interactable){
				_dialog.getBackground().interactable = true;
			}
		}else{
			if(_dialog.getBackground().interactable){
				_dialog.getBackground().interactable = false;
			}
		}
		if(_showExitButton){
			if(!_dialog.getExitButton().gameObject.activeSelf){
				_dialog.getExitButton().gameObject.SetActive(true);
			}
		}else{
			if(_dialog.getExitButton().gameObject.activeSelf){
				_dialog.getExitButton().gameObject.SetActive(false);
			}
		}

		if(_showBackButtonTemp){
			if(!_dialog.getBackButton().gameObject.activeSelf){
				_dialog.getBackButton().gameObject.SetActive(true);
			}
		}else{
			if(_dialog.getBackButton().gameObject.activeSelf){
				_dialog.getBackButton().gameObject.SetActive(false);
			}
		}
		if(_showHeader){
			if(!_dialog.getHeaderText().transform.gameObject.activeSelf){
				_dialog.getHeaderText().transform.gameObject.SetActive(true);
			}
			if(!_dialog.getHeaderBg().transform.gameObject.activeSelf){
				_dialog.getHeaderBg().transform.gameObject.SetActive(true);
			}
			// The header text comes from GUIManager, based on this content's dialog type and on
			// the content itself.
			_dialog.getHeaderText().text = SingletonMono<GUIManager>.Instance.eDialogToStringHeader(_type, this); 

		}else{
			if(_dialog.getHeaderText().transform.gameObject.activeSelf){
				_dialog.getHeaderText().transform.gameObject.SetActive(false);
			}
			if(_dialog.getHeaderBg().transform.gameObject.activeSelf){
				_dialog.getHeaderBg().transform.gameObject.SetActive(false);
			}
		}
		// The frame is resized only when either dimension differs from _size, which defaults to
		// 1640 by 1110.
		if(_size.x != _dialog.getImageBg().rect.width || _size.y != _dialog.getImageBg().rect.height){
			_dialog.getImageBg().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _size.x);
			_dialog.getImageBg().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _size.y);
		}
	}

	protected virtual void updateData(){
		
	}

	public GUIManager.EDialogs getDialogType(){
		return _type;
	}

	public GUIGenericDialog getDialog(){
		return _dialog;
	}

	public virtual void show(){
		// If the frame is already visible, show does nothing here, and this content is not made
		// active.
		if(!_dialog.isVisible()){
			_dialog.setDialog(this);
			_dialog.show();
		}
	}
    public virtual void onEnable(){
        gameObject.SetActive(true);
    }
	public virtual void hide(){
		// Skipped while the frame is already hiding, so a second click does not start another
		// hide.
		if(_dialog.isVisible() && !_dialog.isHiding()){
			_dialog.hide();
		}
	}
    public virtual void onDisable(){
		_showBackButtonTemp = _showBackButton;
        gameObject.SetActive(false);
    }
	public void setShowBackButtonTemp(bool backButton){
		_showBackButtonTemp = backButton;
	}
	public virtual void clickInExit(){
		hide();
	}
	public virtual void clickInBack(){
		hide();
	}
	public virtual void clickInBackgrond(){
		hide();
	}
	protected GUIGenericDialog getGenericDialog(){
		return _dialog;
	}
}
