/*
 * Builds game triggers for the battle map. Each trigger is instantiated from one prefab loaded
 * from Resources, given a LimitedLifeTimeTrigger component, and placed under a shared container. A
 * trigger is first initialised around a centre cell, and then one tile region of the requested
 * shape is added around the entity's footprint. One public overload takes a ready-made
 * TriggerProfile; the other takes the same values as separate arguments.
 */
using UnityEngine;

public class TriggerFactory {

    private GameObject triggerRef;
    private BattleMap world;
    private Transform triggerContainer;

    public TriggerFactory(BattleMap world, Transform container)
    {
        this.world = world;
        triggerContainer = container;
        // The prefab is loaded once per factory and then cloned for every trigger.
        triggerRef = Resources.Load<GameObject>("items/triggers/Trigger");
    }

    private GameTrigger createGameTrigger(AffectToTeam affectTeam, AffectToEntities affectEntities, bool shared, TID TID, float targetPerSec, float startDelay, float durationActive, Point centerCell)
    {
        // Every trigger built here is a LimitedLifeTimeTrigger, initialised with a start delay and
        // an active duration.
        LimitedLifeTimeTrigger trigger = createObjectAndAddComponent<LimitedLifeTimeTrigger>("Trigger");
        trigger.init(world, affectTeam, affectEntities, shared, TID, targetPerSec, centerCell, startDelay, durationActive);
        return trigger;
    }

    public GameTrigger createGameTrigger(GameTrigger.TriggerProfile triggeProf)
    {
        // The centre cell is the lower-left cell offset by half the width and height, using
        // integer division. A 3×2 entity therefore adds (1, 1), and a 1×1 entity stays on its own
        // cell.
        GameTrigger trigger = createGameTrigger(triggeProf.affectTeam, triggeProf.affectEntities, triggeProf.shared, triggeProf.TID, triggeProf.targetPerSec, triggeProf.startDelay, triggeProf.durationActive, triggeProf.entityLowerLeft + new Point(triggeProf.entityWidth / 2, triggeProf.entityHeight / 2));
        // Cone regions also use the profile's direction and angle. A shape with no matching case
        // leaves the trigger without a region.
        switch (triggeProf.shape)
        {
            case GameTriggerRegion.Shape.Circular:
                trigger.addCircularTileRegion(triggeProf.entityLowerLeft, triggeProf.entityWidth, triggeProf.entityHeight, triggeProf.tileRange);
                break;
            case GameTriggerRegion.Shape.Cone:
                trigger.addConeTileRegion(triggeProf.entityLowerLeft, triggeProf.entityWidth, triggeProf.entityHeight, triggeProf.tileRange, triggeProf.dir, triggeProf.angleD);
                break;
            case GameTriggerRegion.Shape.Rect:
                trigger.addRectTileRegion(triggeProf.entityLowerLeft, triggeProf.entityWidth, triggeProf.entityHeight, triggeProf.tileRange);
                break;
        }

        return trigger;
    }

    public GameTrigger createGameTrigger(AffectToTeam affectTeam, AffectToEntities affectEntities, bool shared, TID TID, float targetPerSec, float startDelay, float durationActive, int tileRange, Point entityLowerLeft, int entityWidth = 1, int entityHeight = 1, GameTriggerRegion.Shape shape = GameTriggerRegion.Shape.Circular)
    {
        GameTrigger trigger = createGameTrigger(affectTeam, affectEntities, shared, TID, targetPerSec, startDelay, durationActive, entityLowerLeft + new Point(entityWidth / 2, entityHeight / 2));
        // This overload handles only Circular and Rect; any other shape returns the trigger with
        // no tile region added.
        switch (shape)
        {
            case GameTriggerRegion.Shape.Circular:
                trigger.addCircularTileRegion(entityLowerLeft, entityWidth, entityHeight, tileRange);
                break;
            case GameTriggerRegion.Shape.Rect:
                trigger.addRectTileRegion(entityLowerLeft, entityWidth, entityHeight, tileRange);
                break;
        }

        return trigger;
    }

    private T createObjectAndAddComponent<T>(string name) where T : MonoBehaviour
    {
        // The component is added to a fresh clone of the trigger prefab, which is then parented to
        // the container given to the constructor.
        GameObject go = Object.Instantiate(triggerRef);
        go.name = name;
        T component = go.AddComponent<T>();
        go.transform.SetParent(triggerContainer);
        return component;
    }
}
