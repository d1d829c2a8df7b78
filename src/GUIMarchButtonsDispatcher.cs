/*
 * Creates, keeps and lays out the march timer buttons, one per main-player move. When the client
 * reports that moves are loaded, or when dispatchMove is called, createBtn picks a prefab by move
 * TID, instantiates it, binds it with trackMove and puts it under BtnsContainer. destroyMarchBtn,
 * called by a button when its move ends, removes and destroys that button. Both paths re-run
 * sortAndRepresent, which places the container's children between the BottomLeft and TopRight
 * markers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cocos2D;
using System;
using Warlanders.Networking;
using GarnoVik.Loading;

public class GUIMarchButtonsDispatcher : SingletonMono<GUIMarchButtonsDispatcher> {

    /// <summary>
    /// Number of slots the layout divides the space into. It does not cap how many buttons are
    /// created.
    /// </summary>
    public const int MAX_BTNS_COUNT = 3;

    private GameObject _resourceMarchButtonRef;
    private GameObject _scoutMarchButtonRef;
    private GameObject _armyMarchButtonRef;
    private GameObject _moveBaseMarchButtonRef;
    private GameObject _donationMarchButtonRef;
    /// <summary>
    /// Tracks the live buttons, matched by moveID, so each move gets at most one button.
    /// </summary>
    private List<GUIMarchButton> _guiMarchBtns;

    public override void Awake()
    {
        base.Awake();
        // Prefabs are loaded once here and instantiated per move in createBtn.
        _resourceMarchButtonRef = Resources.Load<GameObject>("gui/buttons/march_timers/ResourceMarchButton");
        _scoutMarchButtonRef = Resources.Load<GameObject>("gui/buttons/march_timers/ScoutMarchButton");
        _armyMarchButtonRef = Resources.Load<GameObject>("gui/buttons/march_timers/ArmyMarchButton");
        _moveBaseMarchButtonRef = Resources.Load<GameObject>("gui/buttons/march_timers/MoveBaseMarchButton");
        _donationMarchButtonRef = Resources.Load<GameObject>("gui/buttons/march_timers/DonationMarchButton");
        _guiMarchBtns = new List<GUIMarchButton>(MAX_BTNS_COUNT-1);
        Client.getGameUpates().OnMovesLoaded += onMovesWhereLoaded;
        // Turns off this behaviour's per-frame callbacks; the event handlers still run.
        enabled = false;

    }

    /// <summary>
    /// Offers every current move to dispatchMove, which filters them and skips moves that already
    /// have a button.
    /// </summary>
    private void onMovesWhereLoaded() {
        IList<MovableItem> moves = SingletonMono<BigMap>.Instance.getMoveController().getMoves();
        for(int i = 0; i < moves.Count; i++) {
            dispatchMove(moves[i]);
        }  
    }

    /// <summary>
    /// Removes the first entry with the same moveID, scanning from the end. Because
    /// DestroyImmediate is used rather than Destroy, the container's childCount has already dropped
    /// when sortAndRepresent runs, so the gap closes at once.
    /// </summary>
    public void destroyMarchBtn(GUIMarchButton btnToDestroy) {
        for (int i = _guiMarchBtns.Count; i-- > 0; ) {
            if(_guiMarchBtns[i].getMoveInfo().moveID == btnToDestroy.getMoveInfo().moveID) {
                _guiMarchBtns.RemoveAt(i);
                break;
            }
        }
        GameObject.DestroyImmediate(btnToDestroy.gameObject);
        sortAndRepresent();
    }

    /// <summary>
    /// Positions follow the child index in BtnsContainer: child i goes to slot i of MAX_BTNS_COUNT
    /// from sd.getPos. With two children, slots 1 and then 0 are filled, since the loop runs from
    /// the last child down.
    /// </summary>
    private void sortAndRepresent() {
        _guiMarchBtns.Sort(new GUIMarchButton.CompareGUIMarchButton());
        Transform container = transform.Search("BtnsContainer");
        int btnsToShow = container.childCount;
        if (btnsToShow > 0) {
            SpaceDistribution sd = new SpaceDistribution(transform.Search("BottomLeft").position, transform.Search("TopRight").position);
            for (int i = btnsToShow - 1; i >= 0; i--) {
                Transform btn = container.GetChild(i);

                Vector2 pos = sd.getPos(1, 1, i, MAX_BTNS_COUNT);
                btn.setPosition(pos);
            }
        }
    }


    /// <summary>
    /// An unknown TID throws a UnityException, so createBtn stops before instantiating anything.
    /// </summary>
    private GameObject getMarchBtnRef(BigMapMoveInfo bigMapMoveInfo) {
        GameObject refButton = null;
        switch (bigMapMoveInfo.moveTID) {
            case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                refButton = _resourceMarchButtonRef;
                break;
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
                refButton = _scoutMarchButtonRef;
                break;
            case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
                refButton = _armyMarchButtonRef;
                break;
            case TID.TID_BIG_MAP_MOVABLE_BASE:
                refButton = _moveBaseMarchButtonRef;
                break;
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
                refButton = _donationMarchButtonRef;
                break;
            default:
                throw new UnityException("Not refButton(MarchBtn) Found for:  " + bigMapMoveInfo.moveTID);
        }
        return refButton;
    }


    /// <summary>
    /// Static entry point. It does nothing during the tutorial, for moves of other players, or for
    /// moves in state ToBeDestroyed.
    /// </summary>
    public static void dispatchMove(MovableItem move) {
		if (SingletonMono<GameInfo>.Instance.playingTutorial) {
			return;
		}
        if (move.getMoveInfo().isMainPlayer() && move.getMoveInfo().moveState != BigMapMoveInfo.MoveState.ToBeDestroyed) {
            SingletonMono<GUIMarchButtonsDispatcher>.Instance.createBtn(move);
        }
    }

    /// <summary>
    /// The button is added to the list before trackMove, then reparented with its scale reset to
    /// one before layout.
    /// </summary>
    private void createBtn(MovableItem move) {
        for (int i = _guiMarchBtns.Count; i-- > 0; ) {
            if(_guiMarchBtns[i].getMoveInfo().moveID == move.getMoveInfo().moveID) {
                return;
            }
        }
        GameObject refButton = getMarchBtnRef(move.getMoveInfo());

        GameObject btnGO = GameObject.Instantiate(refButton);
        RectTransform btnTransform = btnGO.GetComponent<RectTransform>();

        GUIMarchButton btnScript = btnGO.GetComponent<GUIMarchButton>();
        _guiMarchBtns.Add(btnScript);
        btnScript.trackMove(move);
        btnTransform.SetParent(transform.Search("BtnsContainer"));
        btnTransform.localScale = Vector3.one;
        sortAndRepresent();
    }

    #region unity get down
    private void OnDestroy() {
        if (StartGameFlow.reLoading || GameApplication.quitting) {
            // we dont need to check this if the game is closing
            return;
        }
        Client.getGameUpates().OnMovesLoaded -= onMovesWhereLoaded;
    }
    #endregion
}
