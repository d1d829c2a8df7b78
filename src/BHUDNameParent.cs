/*
 * Holds one BHUDName and, on selection, binds it to the given entity. On deselection it hides the
 * label, detaches its listeners and forgets the entity.
 */
using UnityEngine;

public class BHUDNameParent : MonoBehaviour
{
    public BHUDName _bHUDName;

    private BattleMapGameEntity _battleMapEntity;

    public void init()
    {
    }


    public void setupWith(BattleMapGameEntity battleMapEntity, bool selected)
    {
        if (selected)
        {
            _battleMapEntity = battleMapEntity;
            _bHUDName.setBuildingAndRegisterListeners(battleMapEntity);
        }
        else
        {
            _bHUDName.hide();
            _bHUDName.unRegisterAllListeners();
            // After a deselection getBattleMapEntity returns null until the next selection.
            _battleMapEntity = null;
        }
    }

    public BattleMapGameEntity getBattleMapEntity()
    {
        return _battleMapEntity;
    }

    public BHUDName getBHUDName()
    {
        return _bHUDName;
    }



}
