/*
 * Shows the enter-battle panel for a node at a screen position and loads the battle scene when the
 * player confirms.
 */
using UnityEngine;

public class PVEBigMapNodeEnterBattle {
    public delegate void SendUnits();
    public delegate void SelectChanged(int indx, bool sel);
    public delegate void SelectAll();
    
    private const string PVEBigMapNodeEnterBattleGUI = "PVEBigMapNodeEnterBattleGUI";
    private BigMapGraphNode node;
    
    public PVEBigMapNodeEnterBattle(BigMapGraphNode node, Vector2 pos) {
        this.node = node;
        PVEBigMapNodeEnterBattleGUI attackGUI = GameObject.Find(PVEBigMapNodeEnterBattle.PVEBigMapNodeEnterBattleGUI).GetComponent<PVEBigMapNodeEnterBattleGUI>();
        attackGUI.showInfo(this, pos);
    }
    
    public BigMapGraphNode getNnode() {
        return node;
    }

    public void onEnterBattleHandler() {
        string nodeDest = node.getBigMapNodeInfo().ID;
        string mainPlayerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();

        EScene newScene = EScene.Attack;
        // A node whose ID equals the main player's ID is the player's own village, so the Village
        // scene is loaded instead of Attack.
        if (nodeDest == mainPlayerID) {
            newScene = EScene.Village;
        }
        
        SingletonMono<SceneManager>.Instance.loadScene(new BattleMapScene(nodeDest, newScene));
    }
}
