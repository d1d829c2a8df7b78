/// <summary>
/// A battle mode whose pre-battle and battle lengths are read by name from the global settings, and
/// which captures the last visited big-map node at construction.
/// </summary>
public class BattleScoutMode : BattleMode
{
	protected BigMapNodeInfo nodeInfo;
	
	public BattleScoutMode(BattleManager atkM) : base(atkM, BaseModel<GlobalsModel>.FindByName("PRE_BATTLE_TIME_SECONDS").NumberValue, BaseModel<GlobalsModel>.FindByName("BATTLE_TIME_SECONDS").NumberValue) {
		nodeInfo = SingletonMono<BigMap>.Instance.getLastVisitedNodeInfo();
	}
	
	public BigMapNodeInfo getNodeInfo(){
		
		return this.nodeInfo;
	}
}
