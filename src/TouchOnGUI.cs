/// <summary>
/// Tracks whether the current touch is on the UI, so that the touch controller can keep it from
/// other delegates. On touch begin, each touch counts if the EventSystem reports the pointer over
/// an object and no selected object sits on a non-UI layer. It also counts if a 2D raycast against
/// the UI layer mask set in Start hits something; that path plays a button sound for Buttons and
/// shows a message. Any open popup marks the touch too. Moves keep the flag and can set it when a
/// popup opens. Release returns the flag and clears it, so each gesture starts unmarked.
/// </summary>
public class TouchOnGUI : TouchDelegate
{
    private UnityEngine.Ray _ray;
    private UnityEngine.LayerMask _layerMaskGUI;
    private bool _clickOnGui;
    private GUIManager _guiManager ;

    public TouchOnGUI () : base ()
    {
    }

    private void Start ()
    {
        _layerMaskGUI = 1 << UnityEngine.LayerMask.NameToLayer ("UI");
    }

    public override void init ()
    {
        base.init ();
        _guiManager = SingletonMono<GUIManager>.Instance;
    }

    public override bool onTouchBegan (TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        _guiManager = SingletonMono<GUIManager>.Instance;

        _clickOnGui = false;
        for (int i = 0; i < numberTouches; i++) {
            if (UnityEngine.EventSystems.EventSystem.current != null && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject (touch [i].buttonId)) {
                if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != null) {
                    if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.layer == UnityEngine.LayerMask.NameToLayer ("UI")) {
                        _clickOnGui = true;
                    }
                } else {
                    _clickOnGui = true;
                }
            } else if (isPointerOverGameObjectGUI (touch [i].position)) {
                SingletonMono<BothGUIManager>.Instance.showMessage(":( " + touch[i].buttonId.ToString(), UnityEngine.Color.white);
                _clickOnGui = true;
            }

            if (_guiManager != null && _guiManager.isSomePopUpOpen()) {
                _clickOnGui = true;
            }
        }

        return _clickOnGui;
    }

    public override bool onTouchMoved (TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        if (!_clickOnGui && _guiManager != null && _guiManager.isSomePopUpOpen()) {
            _clickOnGui = true;
        }

        return _clickOnGui;
    }

    public override bool onTouchReleased (TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        bool wasOnGUI_Aux = _clickOnGui;
		_clickOnGui = false;
		return wasOnGUI_Aux;
    }

    private bool isPointerOverGameObjectGUI (UnityEngine.Vector2 position)
    {
        UnityEngine.Ray ray = UnityEngine.Camera.main.ScreenPointToRay (position);
        UnityEngine.RaycastHit2D hit = UnityEngine.Physics2D.Raycast (ray.origin, ray.direction, 20f, _layerMaskGUI);
        if (hit.collider != null) {
            buttonForSound (hit.collider.gameObject);
        }
        return hit;
    } 

    private void buttonForSound (UnityEngine.GameObject obj)
    {
        if (obj != null) {
            UnityEngine.UI.Button btn = obj.GetComponent<UnityEngine.UI.Button> ();
            if (btn != null) {
                EffectManager.Instance.addEffectAndPlay ("GUIButtonEffect", 0, 0, 0);
            }
        }
    }
}
