/*
 * Opens the attack panel for a map node and sends the main player's units to it on request. The
 * constructor stores the node, finds the panel object by its scene name, resets two of the events
 * and hands itself to the panel through showInfo.
 */
using UnityEngine;

public class PVEBigMapNodeAttack {
    public delegate void SendUnits();
    public delegate void SelectChanged(int indx, bool sel);
    public delegate void SelectAll();
    
    public event SelectAll OnSelectAll;
    public event SelectAll OnUnselectAll;
    public event SelectChanged OnSelectChanged;

    private const string PVEBigMapNodeAttackGUI = "PVEBigMapNodeAttackGUI";
    private BigMapGraphNode node;
    
    public PVEBigMapNodeAttack(BigMapGraphNode node) {
        this.node = node;
        this.populateUnitsPacksInMainPlayerBase();
        // The named GUI object must exist in the scene, because Find's result is used without a
        // null check.
        PVEBigMapNodeAttackGUI attackGUI = GameObject.Find(PVEBigMapNodeAttack.PVEBigMapNodeAttackGUI).GetComponent<PVEBigMapNodeAttackGUI>();

        this.OnSelectAll = null;
        this.OnSelectChanged = null;
        
        attackGUI.showInfo(this);
    }
    
    private void populateUnitsPacksInMainPlayerBase() {
    }
    
    
    /// <summary>
    /// Tells the main player's attack system to send units to this node, then hides the panel.
    /// </summary>
    public void sendUnitsHandler() {
        Debug.Log("AAAAAAAAAAAAAAADDD CAMERA FOLLOW");
        string nodeId = node.getNodeID();
        Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        AttackSys attackSys = mainPlayer.getAttackSys();
        attackSys.sendUnitsTo(nodeId);
        
        
        PVEBigMapNodeAttackGUI attackGUI = GameObject.Find(PVEBigMapNodeAttack.PVEBigMapNodeAttackGUI).GetComponent<PVEBigMapNodeAttackGUI>();
        attackGUI.hide();
    }
    
    public void onSelectAllHandler() {

    }
    
    public void onUnselectAllHandler() {

    }
    
    public void onSelectHandler(int indx) {
    
    }
    
    public void onSelectHandler(string indx) {
    
    }
    
    public BigMapGraphNode getNnode() {
        return node;
    }
    
    public BigMapUnitMoveInfo getUnitsInMainPlayerBase() {
        return null;
    }
}
