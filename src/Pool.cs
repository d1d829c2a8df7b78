/*
 * Recycles objects of type T on a last-in-first-out stack and creates new ones through the
 * supplied factory whenever the stack is empty.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/* Implemented as a stack LIFO*/
public class Pool<T> where T : class
{
    public interface PoolObjectFactory<U>
    {
        U createObject();
    }

    private Stack<T> freeObjects;
    private PoolObjectFactory<T> factory;
    int maxSize;

    public Pool(PoolObjectFactory<T> factory, int maxSize, int numStartObjects = 0)
    {
        this.factory = factory;

        // A size of zero or below becomes 10.
        this.maxSize = (maxSize > 0) ? maxSize : 10;
        this.freeObjects = new Stack<T>(this.maxSize);
        // The start count is clamped against the raw maxSize argument, so maxSize 0 with 5 start
        // objects creates none.
        init((numStartObjects > maxSize) ? maxSize : numStartObjects);
    }

    void init(int numStartObjects)
    {
        for (int i = 0; i < numStartObjects; i++)
        {
            this.freeObjects.Push(factory.createObject());
        }
    }

    public T newObject()
    {
        T ret = null;

        if (this.freeObjects.Count == 0)
        {
            ret = factory.createObject();
        }
        else
        {
            ret = this.freeObjects.Pop();
        }

        return ret;
    }

    public void free(T ob)
    {
        // Once maxSize objects are held, a freed object is not kept by the pool.
        if (this.freeObjects.Count < this.maxSize)
        {
            this.freeObjects.Push(ob);
        }
    }
}
