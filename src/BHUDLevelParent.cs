/*
 * Binds the level label to a building while it is selected. On deselection it hides the label,
 * drops the label's listeners and forgets the building, so getBattleMapEntity returns null.
 */
using UnityEngine;

public class BHUDLevelParent : MonoBehaviour
{
    public BHUDLevel _bHUDLevel;

    private BattleMapGameEntity _battleMapEntity;

    public void init()
    {
    }

    public void setupWith(BattleMapGameEntity battleMapEntity, bool selected)
    {
        if (selected)
        {
            _battleMapEntity = battleMapEntity;
            _bHUDLevel.setBuildingAndRegisterListeners(battleMapEntity);
        }
        else
        {
            _bHUDLevel.hide();
            _bHUDLevel.unRegisterAllListeners();
            _battleMapEntity = null;
        }
    }

    public BattleMapGameEntity getBattleMapEntity()
    {
        return _battleMapEntity;
    }

}
