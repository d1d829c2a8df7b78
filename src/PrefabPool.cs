/*
 * Recycles instances of one prefab on a last-in-first-out stack. Idle instances are parked
 * inactive under an optional container, newObject reactivates one or instantiates a fresh copy,
 * and free either parks an instance or destroys it when the pool is full.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/* Implemented as a stack LIFO*/
public class PrefabPool
{
    private Stack<GameObject> freeObjects;
    private GameObject prefabRef;
    private int maxSize;
    private Transform poolContainer;

    public PrefabPool(GameObject prefabRef, int maxSize, int numStartObjects = 0, Transform container = null)
    {
        this.prefabRef = prefabRef;
        // Unlike Pool, a size of zero or below becomes 0, so free then destroys every object it
        // gets.
        this.maxSize = (maxSize > 0) ? maxSize : 0;
        this.freeObjects = new Stack<GameObject>(this.maxSize);
        this.poolContainer = container;
        if (numStartObjects > 0)
        {
            // The prewarmed count is capped at maxSize; add itself has no cap.
            add(numStartObjects > maxSize ? maxSize : numStartObjects);
        }
    }

    public void add(int numStartObjects = 1)
    {
        while (numStartObjects-- > 0)
        {
            GameObject go = UnityEngine.Object.Instantiate(prefabRef);
            go.transform.SetParent(poolContainer);
            go.SetActive(false);
            this.freeObjects.Push(go);
        }
    }

    public GameObject newObject()
    {
        GameObject go = null;

        if (this.freeObjects.Count == 0)
        {
            go = UnityEngine.Object.Instantiate(prefabRef);
            // Fresh instances are parented only when a container exists; pooled ones were already
            // placed under it by add or free.
            if (poolContainer != null)
            {
                go.transform.SetParent(poolContainer);
            }
        }
        else
        {
            go = this.freeObjects.Pop();
            go.SetActive(true);
        }

        return go;
    }

    public bool hasAvaliableObjects()
    {
        return this.freeObjects.Count > 0;
    }

    public bool isFull()
    {
        // Counts only idle instances, so it is true when maxSize instances are parked, not when
        // that many are in use.
        return this.freeObjects.Count == this.maxSize;
    }

    public GameObject getRefPrefab()
    {
        return this.prefabRef;
    }

    public void free(GameObject ob)
    {
        if (this.freeObjects.Count < this.maxSize)
        {
            this.freeObjects.Push(ob);

            if (poolContainer != null)
            {
                ob.transform.SetParent(poolContainer);
            }

            ob.SetActive(false);
        }
        else 
        {
            GameObject.Destroy(ob);
        }
    }

    public void clear()
    {
        // Only empties the stack; the parked GameObjects are not destroyed here.
        this.freeObjects.Clear();
    }
}
