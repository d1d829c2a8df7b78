using GarnoVik.Loading;
using UnityEngine;


/// 
/// Responsibilities of this class:
///        - Setting (dis)selections of move
/// 
public class TouchOnBigMap : TouchDelegate {
    //CLASS RESPONSIBILITY:to set in the thouch what can be selected on big map
    //it doesn't have an entity: eighter a node or a move and can't b a combination
    private State _status = State.NoSelection;
    /// <summary>
    /// Holds a MovableItem or a BigMapGraphNode, which one depends on _status; the unselect methods
    /// cast to it without a check.
    /// </summary>
    private BaseGameEntity _entity; //BaseGameEntity Is the entity of the only thing that can selected

    /// <summary>
    /// Set on selection so that unselecting a move-base node also removes it through the move-base
    /// system.
    /// </summary>
    private bool _nodeIsMoveBaseNode ;


    private int _moveId = 0;

    private Point _nodeCell = new Point();

    private void Start() {
        SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded += onBigmapWasLoaded;
    }

    public override bool onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches) {
        return false;
    }

    //If there is an node or move selected we cant move the screen this way
    public override bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches) {
        // A selected move, or one waiting for the map, makes the camera follow it; dragging stops
        // that follow.
        if (_status == State.MovementSelected || _status == State.SelectMoveWhenBigMapOpens) {
            Camera.main.GetComponent<TouchCameraInertiaTest>().stopFollow();
        }

        return false;
    }

    //Here we need to switch between the movement or node selection. If we touch somewhere now isnt selected a nothing will
    //unselect the current. But if we readd the selection here we need to deselect (because the select doesnt deselect
    //automaticly) all other selection. In that maner we can switch between node and movement
    public override bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches) {

        bool isMoving = SingletonMono<TouchController>.Instance.getState() == TouchController.TouchState.MOVING;

        // A release at the end of a drag changes no selection.
        if (isMoving) {
            return false;
        }

        //ok so we need to compensate the touch to the grid position

        Vector2 pos = Camera.main.ScreenToWorldPoint(touch[0].position);

        // Moves are checked before nodes, so a move over a node takes the tap.
        MovableItem move = BigMap.Instance.getMovementAt(pos);

        if (move != null) {

            //We should check here if the selection should be un-readded
            //Question is how
            switch (_status) {
            case State.NoSelection:
                break;
            case State.MovementSelected:
                // Tapping the move that is already selected only sets the camera to follow it
                // again.
                if (move.getID() == _entity.getID()) {
                    Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(move.transform, 0.2f);
                    return false;
                }
                else {
                    unselectMove();
                }
                break;
            case State.NodeSelected:
            // A selection still waiting to load is cancelled before the move is selected.
            case State.SelectNodeWhenLoads:
                removeNodeSelection(_nodeCell);
                break;
            }

            Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(move.transform, 0.2f);
            selectMove(move);
            _status = State.MovementSelected;

            return false;
        }

        Point gridIndex = pos.worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE);

        BigMapGraphNode node = BigMap.Instance.getGraph().getNode(gridIndex);

        if (node != null) {

            //No we check if the same node as neccecary
            switch (_status) {
            case State.NoSelection:
                break;
            case State.MovementSelected:
                unselectMove();
                break;
            case State.NodeSelected:
                BigMapGraphNode tNode = (BigMapGraphNode) _entity;
                // Tapping the selected node again changes nothing.
                if (node.getNodeID() == tNode.getNodeID()) {
                    return false;
                }
                unselectNode();
                break;
            case State.SelectNodeWhenLoads:
                removeNodeSelection(_nodeCell);
                break;
            }

            selectNode(node);
            _status = State.NodeSelected;

            return false;
        }


        //No we change to no selection
        switch (_status) {
        // With nothing selected, a tap on empty ground in a loaded sector with no node info makes
        // a move-base selection node there; in a sector not loaded the tap does nothing.
        case State.NoSelection:
            // check node data of our neighbourhood.
            Point cell = gridIndex.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
            // The tapped cell is turned into its sector's index so the load check covers that
            // whole sector.
            int cellIndex = cell.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
            bool isSectorLoaded = BigMap.Instance.getBigMapRefresh().areTheseCellsLoaded(new int[] {cellIndex});

            if(isSectorLoaded) {
                // check if there is no node info.
                if(BigMap.Instance.getGraph().getNodeInfo(gridIndex) == null) {
                    // ok we could create a node here.
                    BigMapGraphNode newNode = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().createMoveBaseSelectionNode(pos);
                    selectNode(newNode);
                    _status = State.NodeSelected;
                }
            } else {
                Debug.Log(gridIndex + "  sector not loaded");
            }

            break;
        case State.MovementSelected:
            unselectMove();
            _status = State.NoSelection;
            break;
        case State.NodeSelected:
            unselectNode();
            _status = State.NoSelection;
            break;
        // The status is not set here; removeNodeSelection sets it to NoSelection.
        case State.SelectNodeWhenLoads:
            removeNodeSelection(_nodeCell);
            break;
        }
        return false;
    }

    /// <summary>
    /// Pending states have no live object to unselect, so only the two live selections are handled
    /// and callers set _status themselves.
    /// </summary>
    private void unselectAll() {
        switch (_status) {
        case State.NoSelection:
            break;
        case State.MovementSelected:
            unselectMove();
            break;
        case State.NodeSelected:
            unselectNode();
            break;
        }
    }

    private void selectMove(MovableItem moveItem) {
        _entity = moveItem; //BY executing "Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(move.transform);" in "onTouchReleased" the camera know who to follow
        moveItem.setSelected(true);
    }

    private void unselectMove() {
        MovableItem moveItem = (MovableItem) _entity;
        moveItem.setSelected(false);
    }

    private void selectNode(BigMapGraphNode node) {
        _entity = node;
        node.setSelected(true);
        _nodeIsMoveBaseNode = node.getBigMapNodeInfo().model.TID == TID.TID_BIG_MAP_NODE_MOVE_BASE;


    }

    private void unselectNode() {
        BigMapGraphNode node = (BigMapGraphNode) _entity;

        node.setSelected(false);

        if (_nodeIsMoveBaseNode) {
            Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().removeMoveBaseNode();
        }
    }

    private void onBigmapWasLoaded() {
        // A move chosen before the map opened is matched by id once the moves exist; if none
        // matches, the state stays pending.
        if (_status == State.SelectMoveWhenBigMapOpens) { // if we have a move selected we start the selection now
            var moves = BigMap.Instance.getMoveController().getMoves();
            int moveCount = moves.Count;
            while (moveCount-- > 0) {
                if (moves[moveCount].getID() == _moveId) {
                    selectMove(moves[moveCount]);
                    _status = State.MovementSelected;
                    break;
                }
            }

        }
    }

    //This fu calls when the big map is leaving
    public void onBigmapClosses() {
        unselectAll();
        _status = State.NoSelection;
    }

    //The node checks if also this node is predefined for selection
    public void mayISelect(BigMapGraphNode node) {
        // Called as nodes appear, so a pending cell selection takes hold when its node loads.
        if (_status == State.SelectNodeWhenLoads && _nodeCell == node.getBigMapNodeInfo().cell) {
            selectNode(node);
            _status = State.NodeSelected;
        }
    }

    //Removes the movement selection so next time this node can selected
    public void removeMoveSelection(int moveId) {

        if (_status == State.MovementSelected) {
            if (_entity.getID() == moveId) {
                //Unselect
                unselectMove();

                // Clearing _entity keeps a move that no longer exists from being touched again.
                _entity = null;
                _status = State.NoSelection;
            }
        }
        else if (_status == State.SelectMoveWhenBigMapOpens) {
            if (_moveId == moveId) {
                _status = State.NoSelection;
            }
        }
    }

    //We predefine the node selection (we set a cell of the node) so we can only select one
    //node at a time. We save the cell here so we can check if the node thats loaded is also the
    //wanted node.
    public void selectNodeWhenLoads(Point cell) {
        unselectAll();
        _nodeCell = cell;
        _status = State.SelectNodeWhenLoads;
    }

    public void removeNodeSelection(Point cell) {
        if (_status == State.NodeSelected) {
            unselectNode();
            _status = State.NoSelection;
        }
        else if (_status == State.SelectNodeWhenLoads && _nodeCell == cell) {
            // The cell is reset so a later mayISelect cannot match it.
            _nodeCell.x = -1;
            _nodeCell.y = -1;
            _status = State.NoSelection;
        }
    }

    //If we readd a move go back here instantly (the bigmap doesnt even start yet here)
    public void selectMoveWhenBigmapOpen(int moveId) {
        unselectAll();
        _moveId = moveId;
        _status = State.SelectMoveWhenBigMapOpens;
    }

    //If we get one from before (after the bigmapt started)
    public void selectMoveNow(MovableItem moveItem) {

        // Reselecting the current move returns early so it is not unselected and selected again.
        if (_status == State.MovementSelected && _entity.getID() == moveItem.getID()) {
            return;
        }

        unselectAll();
        selectMove(moveItem);
        _status = State.MovementSelected;
    }

    //if we getg one from before (after the bigmapt started)
    public void selectNodeNow(BigMapGraphNode node) {

        if (_status == State.NodeSelected){
            BigMapGraphNode tNode = (BigMapGraphNode) _entity;
            if (node.getNodeID() == tNode.getNodeID()) {
                return;
            }
        }

        unselectAll();
        selectNode(node);
        _status = State.NodeSelected;
    }

    //Needed for the compatibility
    public void replaceMoveId(int oldMoveId, int newMoveId) {
        // A pending selection follows the move when its id changes.
        if (oldMoveId == _moveId) {
            _moveId = newMoveId;
        }
    }

    ///From The Movebase
    public void selectNodeAt(Point cell) {
        // A node already in the graph is selected now; otherwise the cell is kept and selected
        // once its node loads.
        if (BigMap.Instance.getGraph().isRepresented(cell)) {
            BigMapGraphNode graph = BigMap.Instance.getGraph().getNode(cell);
            selectNodeNow(graph);
        }
        else {
            selectNodeWhenLoads(cell);
        }
    }

    private void OnDestroy() {
        //reloading means the scene will be destroyed again, so we dont want to unregister our callbacks twice.
        if(StartGameFlow.reLoading || GameApplication.quitting) {
            return;
        }
        SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded -= onBigmapWasLoaded;
    }

    public BaseGameEntity getEntitySelected() {
        return _entity;
    }
    /// <summary>
    /// The states the selection can be in.
    /// </summary>
    enum State {
        NoSelection,
        MovementSelected,
        NodeSelected,
        SelectNodeWhenLoads,
        SelectMoveWhenBigMapOpens
    }
}
