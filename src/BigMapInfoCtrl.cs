/*
 * Keeps a flat list of big-map node infos and answers lookups by id, by cell and by name or TID
 * query with linear scans. A query is built as key/value pairs in BigMapQueryBuilder, turned into
 * a dictionary in BigMapQuery, and matched against each stored info's model.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class BigMapInfoCtrl
{
    public IList<BigMapNodeInfo> nodeInfos;  

    public BigMapInfoCtrl()
    {
        nodeInfos = new List<BigMapNodeInfo>();    
    }

    public void clearAll()
    {
        nodeInfos.Clear();       
    }

    /// <summary>
    /// Returns the first match by id and throws when none exists, while the cell lookup below
    /// returns null instead.
    /// </summary>
    public BigMapNodeInfo getGraphNodeSavedInfo(string nodeID)
    {
        for (int indx = 0; indx < nodeInfos.Count;indx++)
        {
            if (nodeInfos[indx].ID == nodeID)
            {
                return nodeInfos[indx];
            }
        }
        throw new UnityException("GraphNodeSavedInfo not found with nodeID " + nodeID);
    }

    public BigMapNodeInfo getGraphNodeSavedInfo(int cx, int cy)
    {
        for (int indx = 0; indx < nodeInfos.Count; indx++)
        {
            if (nodeInfos[indx].cell.x == cx && nodeInfos[indx].cell.y == cy)
            {
                return nodeInfos[indx];
            }
        }
        return null;
    }

    /// <summary>
    /// Duplicates are not checked, so an id or cell can appear more than once and lookups return
    /// the earliest.
    /// </summary>
    public void addNodeInfo(BigMapNodeInfo nodeInfo)
    {
        this.nodeInfos.Add(nodeInfo);
    }

    public bool removeNodeInfo( BigMapNodeInfo nodeInfo )
    {
        return this.nodeInfos.Remove(nodeInfo);
    }

    /// <summary>
    /// The index advances only when nothing was removed, because RemoveAt shifts the next item into
    /// position i.
    /// </summary>
    public void removeAllNodeInfo(string ID)
    {
        int i = 0;
        while( i < this.nodeInfos.Count )
        {
            if( this.nodeInfos[i].ID == ID )
            {
                this.nodeInfos.RemoveAt( i );
                continue;
            }
            i++;
        }
    }

    public IList<BigMapNodeInfo> processQuery(BigMapQuery query) {
        IList<BigMapNodeInfo> foundInfos = new List<BigMapNodeInfo>();

        string tidStr = null;
        string nameStr = null;
        bool nameFlag = query.tryGetValue("Name", out nameStr);
        bool tidFlag = query.tryGetValue("TID", out tidStr);

        // tid is compared only when the TID key was present.
        TID tid = ParseUtils.parseEnum<TID>(tidStr, TID.TID_NONE + "");

        for (int indx = 0; indx < nodeInfos.Count; indx++) {
            // An absent key applies no filter, so an empty query returns every stored info.
            if(nameFlag && !nodeInfos[indx].model.Name.Equals(nameStr)) {
                continue;
            }
            if(tidFlag && nodeInfos[indx].model.TID != tid) {
                continue;
            }
            foundInfos.Add(nodeInfos[indx]);
        }
        return foundInfos;
    }
}

public class BigMapQuery {
    public IDictionary<string, string> parameters;
    public BigMapQuery(Dictionary<string, string> parameters) {
        this.parameters = parameters;
    }

    public bool tryGetValue(string key, out string value) {
        return parameters.TryGetValue(key, out value);
    }
}

public class BigMapQueryBuilder {
    IList<KeyValuePair<string, string>> tmp = new List<KeyValuePair<string, string>>();

    public BigMapQueryBuilder(string key, string value) {
        append(key, value);
    }

    public BigMapQueryBuilder() {
    }

    public BigMapQuery getQuery() {
        // Dictionary.Add throws on a repeated key, so appending the same key twice makes getQuery
        // throw.
        Dictionary<string, string> d = new Dictionary<string, string>(tmp.Count);
        for (int i = 0; i < tmp.Count; i++) {
            d.Add(tmp[i].Key, tmp[i].Value);
        }
        return new BigMapQuery(d);
    }

    public BigMapQueryBuilder append(string key, string value) {
        tmp.Add(new KeyValuePair<string, string>(key, value));
        return this;
    }
}
