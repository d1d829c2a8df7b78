/*
 * Keeps node infos whose model TID marks a destroyed or respawning PVE node in a check list. Each
 * call to addNeedToSpawnAndDestroyedNodeInfos first empties both lists, so only the latest batch
 * is held.
 */
using UnityEngine;
using System.Collections.Generic;
using Warlanders.Networking;

public class BigMapNodeController
{
    List<BigMapNodeInfo> pveInfoToCheck;
    List<BigMapNodeInfo> pveInfosToDelete;

    public BigMapNodeController(BigMap bigMap)
    {
        pveInfoToCheck = new List<BigMapNodeInfo>();
        pveInfosToDelete = new List<BigMapNodeInfo>();
    }

    public void update( float dt )
    {
    }

    private void destroyNode(BigMapNodeInfo pveNodeInfo)
    {
        pveInfosToDelete.Add(pveNodeInfo);
    }

    public void addNeedToSpawnAndDestroyedNodeInfos(IList<BigMapNodeInfo> nodeInfos)
    {
        clear();
        for (int i = 0; i < nodeInfos.Count; i++ )
        {
            BigMapNodeInfo pveNodeInfo = nodeInfos[i];
            // Only these two TIDs are kept; infos with any other TID are ignored.
            if ( pveNodeInfo.model.TID == TID.TID_BIG_MAP_NODE_PVE_DESTROYED || pveNodeInfo.model.TID == TID.TID_BIG_MAP_NODE_PVE_RESPAWN )
            {
                pveInfoToCheck.Add(pveNodeInfo);
            }
        }
    }

    private void clear()
    {
        pveInfoToCheck.Clear();
        pveInfosToDelete.Clear();
    }
}
