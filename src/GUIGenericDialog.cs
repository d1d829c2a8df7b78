/*
 * Shared dialog frame that hosts one GUIDialogContent at a time and remembers one previous
 * content. setDialog moves the outgoing content into _lastDialog, so opening a content from inside
 * another swaps them and forces a back button on the new one. Exit, back and background clicks set
 * _goingBack when a previous content exists and pass the click to the active content, whose
 * default handlers call hide. hide and onDisable then return to the previous content, reopen after
 * a short timer, or close fully and tell GUIManager. Entity and model are read from GUIManager on
 * each show.
 */
using UnityEngine;
using TMPro;

public class GUIGenericDialog : GUIElement {

	protected GameObject _headerBg;
	protected RectTransform _imageBg;
	protected TextMeshProUGUI _headerText;
	protected UIButton _background;
	protected UIButton _backButton;
	protected UIButton _exitButton;
	
	protected bool _goingBack;

	protected BattleMapGameEntity _entity;
	protected ICommonModel _model;

	private GUIDialogContent _activeDialog;
	private GUIDialogContent _lastDialog;

    public override void init()
    {
        base.init();
        _imageBg = transform.Find("ImageBg").GetComponent<RectTransform>();
		_headerBg = transform.Find("ImageBg/Headers/HeaderBg").gameObject;
		_headerText = transform.Find("ImageBg/Headers/Text").GetComponent<TextMeshProUGUI>();
		_background = transform.Find("Background").GetComponent<UIButton>();
		_backButton = transform.Find("ImageBg/Headers/Back").GetComponent<UIButton>();
		_exitButton = transform.Find("ImageBg/Headers/Exit").GetComponent<UIButton>();
		// Overrides the inherited show and hide durations to 0.2 seconds.
		_timeToShow = 0.2f;
		_timeToHide = 0.2f;
    }

	public override void show(bool addToPopUpOpen = true){
		// A previous content that is still enabled means a nested open: it is disabled and the new
		// content gets a back button, and the frame's own show animation is not replayed.
		if(_lastDialog != null && _lastDialog.enabled){
			_lastDialog.onDisable();
			_activeDialog.setShowBackButtonTemp(true);
		}else{
			// When returning to a previous content the frame is already visible, so the base show
			// is skipped and the flag cleared.
			if(!_goingBack){
				base.show(addToPopUpOpen);
			}
			_goingBack = false;
		}
		_entity = SingletonMono<GUIManager>.Instance.getCurrentEntity();
		_model = SingletonMono<GUIManager>.Instance.getCurrentModel();
		// update runs before the content's show so the header and size are set first.
		_activeDialog.update(_entity, _model);
		_activeDialog.show();
		_activeDialog.onEnable();
	}
    protected override void onEnable(){
        base.onEnable();
        if(_activeDialog){
            _activeDialog.onEnable();
        }
    }

	public override void hide(){
		// With no previous content the base hide runs; with one, onDisable handles the return or
		// the reopen directly.
		if(_lastDialog == null){
			base.hide();
			if(isVisible() && !isHiding()){
                if (_lastDialog != null){
                    if (!_goingBack) {
                        _lastDialog.hide();
                    }else{
                        onDisable();
                    }
                }else{
                    _activeDialog.hide();
                }
			}
		}else{
			onDisable();
		}
	}

    protected override void onDisable()
    {
        base.onDisable();
		float difTime = 0.016f;
		// A previous content exists, so the frame either goes back to it or reopens the current
		// content instead of closing.
		if(_lastDialog != null){
			if(_goingBack){
				_activeDialog.onDisable();
				// setDialog stores the outgoing content as _lastDialog, so it is cleared on the
				// next line to end the history.
				setDialog(_lastDialog);
				_lastDialog = null;
				showDelayed();
            }else{
				// Not going back: the previous content is disabled and show is rescheduled after
				// 0.016 seconds; with no GlobalTimePlanner present no reopen is scheduled.
				_lastDialog.onDisable();
				if(SingletonMono<GlobalTimePlanner>.Instance != null)
					SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), difTime, new InvokeTimeFinish(showDelayed), difTime);
			}
		}else{
			// Closing fully: GUIManager hides its dialog if it has a current entity, otherwise it
			// restores its last data and hides if that brings back an entity.
			if (SingletonMono<GUIManager>.Instance != null) {
				if (SingletonMono<GUIManager>.Instance.getCurrentEntity() != null)
					SingletonMono<GUIManager>.Instance.hideDialog ();
				else {
					SingletonMono<GUIManager>.Instance.restoreLastData ();
					if (SingletonMono<GUIManager>.Instance.getCurrentEntity () != null)
						SingletonMono<GUIManager>.Instance.hideDialog ();
				}
			}

			if (_activeDialog) {
				_activeDialog.onDisable ();
			}
			_activeDialog = null;
        }
    }

	private void showDelayed(){
		// When returning, GUIManager's last data is restored before show reads the entity and
		// model.
		if(_goingBack && SingletonMono<GUIManager>.Instance != null){
			SingletonMono<GUIManager>.Instance.restoreLastData();
		}
		show();
	}

	public void setDialog(GUIDialogContent activeDialog){
		if(_activeDialog != null && _activeDialog != activeDialog){
			_lastDialog = _activeDialog;
		}
		_activeDialog = activeDialog;
	}

    public GameObject getHeaderBg()
    {
        return _headerBg;
    }

    public TextMeshProUGUI getHeaderText()
    {
        return _headerText;
    }

    public RectTransform getImageBg()
    {
        return _imageBg;
    }
	public UIButton getBackground(){
		return _background;
	}
	public UIButton getBackButton(){
		return _backButton;
	}
	public UIButton getExitButton(){
		return _exitButton;
	}
	public GUIDialogContent getActiveDialog(){
		return _activeDialog;
	}

	public void clickInExit(){
		// _goingBack is true only when there is a previous content to return to.
		_goingBack = _lastDialog != null;
		_activeDialog.clickInExit();
	}
	public void clickInBack(){
		_goingBack = _lastDialog != null;
		_activeDialog.clickInBack();
	}
	public void clickInBackgrond(){
		_goingBack = _lastDialog != null;
		_activeDialog.clickInBackgrond();
	}

	/// <summary>
	/// The history is dropped first so that hide takes the full-closing path.
	/// </summary>
	public void hideAll(){
		if (_lastDialog != null) {
			_lastDialog.onDisable ();
		}
		_lastDialog = null;
		hide();
		_goingBack = false;
	}


}
