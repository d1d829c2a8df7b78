/*
 * Holds the game's object pools as static state in three groups. Typed pools of pathing stacks,
 * goals, animator and steering objects are built from small factories. Prefab pools sit in named
 * fields, and a registry holds prefab pools looked up by string. Every prefab pool is built
 * through createPrefabPool, and some are also handed to LoadPoolsAsync. Callers init a pool before
 * taking objects, return objects with free, call clear to empty the pools and call dispose to drop
 * the references.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PoolSystem
{
    /// <summary>
    /// Each factory gives its pool a newly constructed instance whenever the pool asks for one; the
    /// factories hold no state.
    /// </summary>
    private class StackFactory : Pool<Stack<PathEdge>>.PoolObjectFactory<Stack<PathEdge>>
    {
        public Stack<PathEdge> createObject()
        {
            return new Stack<PathEdge>();
        }
    }

    private class GFPathCheckingToAttackFactory : Pool<GoalFollowPathCheckingToAttack>.PoolObjectFactory<GoalFollowPathCheckingToAttack>
    {
        public GoalFollowPathCheckingToAttack createObject()
        {
            return new GoalFollowPathCheckingToAttack();
        }
    }

    private class GoalAttackTargetFactory : Pool<GoalAttackTarget>.PoolObjectFactory<GoalAttackTarget>
    {
        public GoalAttackTarget createObject()
        {
            return new GoalAttackTarget();
        }
    }

    private class UnitAnimatorSystemFactory : Pool<UnitAnimatorSystem>.PoolObjectFactory<UnitAnimatorSystem>
    {
        public UnitAnimatorSystem createObject()
        {
            return new UnitAnimatorSystem(null);
        }
    }

    private class SteeringBehaviorFactory : Pool<SteeringBehavior2>.PoolObjectFactory<SteeringBehavior2>
    {
        public SteeringBehavior2 createObject()
        {
            return new SteeringBehavior2(null);
        }
    }

    private class GoalMoveCloseToTargetPoolFactory : Pool<GoalMoveCloseToTarget>.PoolObjectFactory<GoalMoveCloseToTarget>
    {
        public GoalMoveCloseToTarget createObject()
        {
            return new GoalMoveCloseToTarget();
        }
    }

    private class GoalWaitPoolFactory : Pool<GoalWait>.PoolObjectFactory<GoalWait>
    {
        public GoalWait createObject()
        {
            return new GoalWait();
        }
    }

    /// <summary>
    /// Unlike the other factories it is public, and it produces a new GameObject named
    /// PoolGameObject in the active scene, typed as UnityEngine.Object.
    /// </summary>
    public class GameObjectFactory : Pool<Object>.PoolObjectFactory<Object>
    {
        public Object createObject()
        {
            return new GameObject("PoolGameObject");
        }
    }

    /// <summary>
    /// Typed pools are built by static field initializers before first use; the two numbers are
    /// passed to Pool unchanged.
    /// </summary>
    public static Pool<Stack<PathEdge>> stacksPool = new Pool<Stack<PathEdge>>(new StackFactory(), 100, 100);

    public static Pool<GoalFollowPathCheckingToAttack> GFPathCheckAttackPool = new Pool<GoalFollowPathCheckingToAttack>(new GFPathCheckingToAttackFactory(), 200, 200);

    public static Pool<GoalAttackTarget> GAttackTargetPool = new Pool<GoalAttackTarget>(new GoalAttackTargetFactory(), 200, 200);

    public static Pool<GoalMoveCloseToTarget> GMoveCloseToTargetPool = new Pool<GoalMoveCloseToTarget>(new GoalMoveCloseToTargetPoolFactory(), 200, 200);

    public static Pool<GoalWait> GoalWaitPool = new Pool<GoalWait>(new GoalWaitPoolFactory(), 300, 300);

    public static Pool<UnitAnimatorSystem> unitAnimSysPool = new Pool<UnitAnimatorSystem>(new UnitAnimatorSystemFactory(), 300, 300);

    public static Pool<SteeringBehavior2> steeringBehPool = new Pool<SteeringBehavior2>(new SteeringBehaviorFactory(), 300, 300);

    /// <summary>
    /// Prefab pools in named fields stay null until their init method runs, so a caller must init
    /// one before using it.
    /// </summary>
    public static PrefabPool unitPrefabPool;

    public static PrefabPool floatingElementPrefabPool;

    public static PrefabPool imageFloatingElementPrefabPool;

    public static PrefabPool criticalDamageFloatingNumberPrefabPool;

    public static PrefabPool movableItemLinePrefabPool;

    public static PrefabPool animSysPrefabPool;

    public static PrefabPool audioSourcePrefabPool;

    public static PrefabPool buildingCellPrefabPool;

    public static PrefabPool buildingConstructionPolesPrefabPool;

    public static PrefabPool guiInventoryActiveItemPrefabPool;

    public static PrefabPool guiInventoryItemPrefabPool;

    public static PrefabPool guiRouletteInventoryItemPrefabPool;

    public static PrefabPool guiMessagesPrefabPool;

    public static PrefabPool guiChatMessagesPrefabPool;

    public static PrefabPool guiGUIShopBuildingPrefabPool;

    public static PrefabPool guiGUIShopResourcePrefabPool;

    public static PrefabPool guiGUIShopBillingPrefabPool;

    public static PrefabPool guiGUIShopShieldPrefabPool;

    public static PrefabPool guiGUIChatPosButtonPrefabPool;

    /// <summary>
    /// Registry for pools created through initPrefabPool, keyed by the caller's pool names.
    /// </summary>
    private static IDictionary<string, PrefabPool> prefabPools = new Dictionary<string, PrefabPool>();

    public static PrefabPool getPool(string poolRefName)
    {
        // Indexes the registry directly: an unregistered name throws KeyNotFoundException, and
        // after dispose the null registry throws NullReferenceException.
        PrefabPool poolByName = prefabPools[poolRefName];
        return poolByName;
    }

    public static void free(string poolRefName, GameObject gameObj)
    {
        // Returns gameObj to the pool registered under poolRefName, with the same lookup rule as
        // getPool.
        prefabPools[poolRefName].free(gameObj);
    }

    public static GameObject newObject(string poolRefName)
    {
        return prefabPools[poolRefName].newObject();
    }

    public static bool hasAvaliableObjects(string poolRefName)
    {
        // Lets a caller check a named pool before newObject, with the same lookup rule.
        return prefabPools[poolRefName].hasAvaliableObjects();
    }

    public static void initUnitPrefabPool(GameObject refPrefab, Transform container, int maxSize, int numStartsObjects)
    {
        // Replaces any earlier unit pool; maxSize is passed before numStartsObjects, matching
        // createPrefabPool.
        unitPrefabPool = createPrefabPool(refPrefab, maxSize, numStartsObjects, container);
    }

    /// <summary>
    /// The parameters here run start count then maximum, the reverse of createPrefabPool, and the
    /// call below swaps them back.
    /// </summary>
    public static PrefabPool initPrefabPool(string poolRefName, GameObject refPrefab, Transform container, int numStartObjs, int maxObjs)
    {
        PrefabPool prefabPool = null;
        // A name already registered returns the existing pool and ignores the new prefab,
        // container and sizes, so repeated calls are idempotent.
        if (!prefabPools.TryGetValue(poolRefName, out prefabPool))
        {
            prefabPool = createPrefabPool(refPrefab, maxObjs, numStartObjs, container);
            prefabPools.Add(poolRefName, prefabPool);
        }
        return prefabPool;
    }

    public static void initFloatingElementPrefabPool(GameObject refPrefab, Transform container)
    {
        // Created with a maximum of 5 and no starting objects, then handed to LoadPoolsAsync along
        // with two further counts.
        floatingElementPrefabPool = createPrefabPool(refPrefab, 5, 0, container);
        Singleton<LoadPoolsAsync>.Instance.addPool(floatingElementPrefabPool, 5, 2);
    }

    public static void initImageFloatingElementPrefabPool(GameObject refPrefab, Transform container)
    {
        imageFloatingElementPrefabPool = createPrefabPool(refPrefab, 5, 0, container);
        Singleton<LoadPoolsAsync>.Instance.addPool(imageFloatingElementPrefabPool, 5, 2);
    }

    public static void initCriticalDamageFloatingNumberPrefabPool(GameObject refPrefab, Transform container)
    {
        // Starts with no objects and, unlike its neighbours, is not handed to LoadPoolsAsync.
        criticalDamageFloatingNumberPrefabPool = createPrefabPool(refPrefab, 10, 0, container);
    }

    public static void initMovableItemLinesPrefabPool(GameObject refPrefab, Transform container)
    {
        movableItemLinePrefabPool = createPrefabPool(refPrefab, 20, 0, container);
        Singleton<LoadPoolsAsync>.Instance.addPool(movableItemLinePrefabPool, 5, 1);
    }

    public static void initAnimSysPool(GameObject refPrefab, Transform container)
    {
        animSysPrefabPool = createPrefabPool(refPrefab, 20, 0, container);
        Singleton<LoadPoolsAsync>.Instance.addPool(animSysPrefabPool, 5, 0);
    }

    public static void initAudioSourcePrefabPool(GameObject refPrefab, Transform container)
    {
        // The largest of these pools, with a maximum of 80, given to LoadPoolsAsync with the
        // counts 40 and 5.
        audioSourcePrefabPool = createPrefabPool(refPrefab, 80, 0, container);
        Singleton<LoadPoolsAsync>.Instance.addPool(audioSourcePrefabPool, 40, 5);
    }

    public static void initBuildingCellPrefabPool(GameObject refPrefab, Transform container)
    {
        buildingCellPrefabPool = createPrefabPool(refPrefab, 25, 0, container);
        Singleton<LoadPoolsAsync>.Instance.addPool(buildingCellPrefabPool, 16, 1);
    }

    public static void initBuildingConstructionPolesPrefabPool(GameObject refPrefab, Transform container)
    {
        buildingConstructionPolesPrefabPool = createPrefabPool(refPrefab, 16, 0, container);
        Singleton<LoadPoolsAsync>.Instance.addPool(buildingConstructionPolesPrefabPool, 8, 1);
    }

    public static void initGUIInventoryActiveItemPrefabPool(GameObject refPrefab, Transform container)
    {
        // GUI pools are created only on the first call, and later calls keep the existing pool
        // with its prefab and container. The floating, line, anim, audio and building init methods
        // above instead build a new pool on each call.
        if (guiInventoryActiveItemPrefabPool == null)
        {
            // Starts with 50 objects and has a maximum of 200, the same as the other two inventory
            // pools.
            guiInventoryActiveItemPrefabPool = createPrefabPool(refPrefab, 200, 50, container);
        }
    }

    public static void initGUIInventoryItemPrefabPool(GameObject refPrefab, Transform container)
    {
        if (guiInventoryItemPrefabPool == null)
        {
            guiInventoryItemPrefabPool = createPrefabPool(refPrefab, 200, 50, container);
        }
    }

    public static void initGUIRouletteInventoryItemPrefabPool(GameObject refPrefab, Transform container)
    {
        if (guiRouletteInventoryItemPrefabPool == null)
        {
            guiRouletteInventoryItemPrefabPool = createPrefabPool(refPrefab, 200, 50, container);
        }
    }

    public static void initGUIMessagesPrefabPool(GameObject refPrefab, Transform container)
    {
        if (guiMessagesPrefabPool == null)
        {
            guiMessagesPrefabPool = createPrefabPool(refPrefab, 20, 0, container);
        }
    }

    public static void initGUIChatMessagesPrefabPool(GameObject refPrefab, Transform container)
    {
        if (guiChatMessagesPrefabPool == null)
        {
            // Chat messages allow a maximum of 200 but start empty, unlike the inventory pools.
            guiChatMessagesPrefabPool = createPrefabPool(refPrefab, 200, 0, container);
        }
    }

    public static void initGUIShopBuildingPrefabPool(GameObject refPrefab, Transform container)
    {
        if (guiGUIShopBuildingPrefabPool == null)
        {
            guiGUIShopBuildingPrefabPool = createPrefabPool(refPrefab, 20, 0, container);
            Singleton<LoadPoolsAsync>.Instance.addPool(guiGUIShopBuildingPrefabPool, 10, 4);
        }
    }

    public static void initGUIShopResourcePrefabPool(GameObject refPrefab, Transform container)
    {
        if (guiGUIShopResourcePrefabPool == null)
        {
            guiGUIShopResourcePrefabPool = createPrefabPool(refPrefab, 20, 0, container);
            Singleton<LoadPoolsAsync>.Instance.addPool(guiGUIShopResourcePrefabPool, 10, 4);
        }
    }

    public static void initGUIShopBillingPrefabPool(GameObject refPrefab, Transform container)
    {
        if (guiGUIShopBillingPrefabPool == null)
        {
            guiGUIShopBillingPrefabPool = createPrefabPool(refPrefab, 20, 0, container);
            Singleton<LoadPoolsAsync>.Instance.addPool(guiGUIShopBillingPrefabPool, 10, 4);
        }
    }

    public static void initGUIShopShieldPrefabPool(GameObject refPrefab, Transform container)
    {
        if (guiGUIShopShieldPrefabPool == null)
        {
            // The shield shop pool has a maximum of 10, half that of the other shop pools, and is
            // given LoadPoolsAsync counts of 5 and 4.
            guiGUIShopShieldPrefabPool = createPrefabPool(refPrefab, 10, 0, container);
            Singleton<LoadPoolsAsync>.Instance.addPool(guiGUIShopShieldPrefabPool, 5, 4);
        }
    }

    public static void initGUIChatPosButtonPrefabPool(GameObject refPrefab, Transform container)
    {
        if (guiGUIChatPosButtonPrefabPool == null)
        {
            // Created with a maximum and a starting count of zero.
            guiGUIChatPosButtonPrefabPool = createPrefabPool(refPrefab, 0, 0, container);
        }
    }

    private static PrefabPool createPrefabPool(GameObject refPrefab, int maxSize, int numStartObjects, Transform container)
    {
        // Single construction point for prefab pools; every init method passes the maximum first,
        // then the starting count.
        return new PrefabPool(refPrefab, maxSize, numStartObjects, container);
    }

    public static void clear()
    {
        // Clears each field pool checked below that is non-null, then every registered pool. It
        // then empties the registry, so names must be registered again before lookup.
        if (unitPrefabPool != null)
        {
            unitPrefabPool.clear();
        }
        if (floatingElementPrefabPool != null)
        {
            floatingElementPrefabPool.clear();
        }
        if (imageFloatingElementPrefabPool != null)
        {
            imageFloatingElementPrefabPool.clear();
        }
        if (criticalDamageFloatingNumberPrefabPool != null)
        {
            criticalDamageFloatingNumberPrefabPool.clear();
        }
        if (movableItemLinePrefabPool != null)
        {
            movableItemLinePrefabPool.clear();
        }
        if (audioSourcePrefabPool != null)
        {
            audioSourcePrefabPool.clear();
        }
        if (guiInventoryActiveItemPrefabPool != null)
        {
            guiInventoryActiveItemPrefabPool.clear();
        }
        if (guiInventoryItemPrefabPool != null)
        {
            guiInventoryItemPrefabPool.clear();
        }
        if (guiRouletteInventoryItemPrefabPool != null)
        {
            guiRouletteInventoryItemPrefabPool.clear();
        }
        if (guiMessagesPrefabPool != null)
        {
            guiMessagesPrefabPool.clear();
        }
        if (guiGUIShopBuildingPrefabPool != null)
        {
            guiGUIShopBuildingPrefabPool.clear();
        }
        if (guiGUIShopResourcePrefabPool != null)
        {
            guiGUIShopResourcePrefabPool.clear();
        }
        if (guiGUIShopBillingPrefabPool != null)
        {
            guiGUIShopBillingPrefabPool.clear();
        }
        if (guiGUIShopShieldPrefabPool != null)
        {
            guiGUIShopShieldPrefabPool.clear();
        }
        if (guiChatMessagesPrefabPool != null)
        {
            guiChatMessagesPrefabPool.clear();
        }
        // The registry is null after dispose, hence this check.
        if (prefabPools != null)
        {
            foreach (PrefabPool value in prefabPools.Values)
            {
                value.clear();
            }
            prefabPools.Clear();
        }
    }

    public static void dispose()
    {
        // Only sets references to null and clears nothing. Static initializers do not run again,
        // so the typed pools stay null afterwards. initPrefabPool and the named lookups then throw
        // on the null registry.
        stacksPool = null;
        GFPathCheckAttackPool = null;
        GAttackTargetPool = null;
        GMoveCloseToTargetPool = null;
        GoalWaitPool = null;
        unitAnimSysPool = null;
        steeringBehPool = null;
        unitPrefabPool = null;
        floatingElementPrefabPool = null;
        imageFloatingElementPrefabPool = null;
        criticalDamageFloatingNumberPrefabPool = null;
        movableItemLinePrefabPool = null;
        audioSourcePrefabPool = null;
        guiInventoryActiveItemPrefabPool = null;
        guiInventoryItemPrefabPool = null;
        guiRouletteInventoryItemPrefabPool = null;
        guiMessagesPrefabPool = null;
        guiGUIShopBuildingPrefabPool = null;
        guiGUIShopResourcePrefabPool = null;
        guiGUIShopBillingPrefabPool = null;
        guiGUIShopShieldPrefabPool = null;
        guiChatMessagesPrefabPool = null;
        prefabPools = null;
    }
}
