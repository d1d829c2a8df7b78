/*
 * Runs one chain lightning strike from a building. init records the source and first target and
 * fires at once. Each fire draws the bolt, sends a delayed hit from the building to the newest
 * target with a falling share of damage, and schedules a self-addressed Msg_ReActivate. On that
 * message the next eligible unit is appended to hitList and fired at; the chain ends when no
 * target is found or the hit cap is reached. hitList starts with the source building, then targets
 * in hit order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvtaDor.Sfx;

/**
 * This class handles the chain lighting spell effect
 */
public class ChainLighting : Entity {
    private const int MAX_HITS = 15;
    private const float SEC_BETWEEN_HITS = 0.1f;
    /// <summary>
    /// Percentages of the base damage per hit number; hits past the fourth keep using 10.
    /// </summary>
    private static readonly byte[] damageReducedPC = new byte[]{100, 50, 25, 10}; // It can take only 1 hit if no more targets around
    private int damage;
    private LinkedList<BattleMapGameEntity> hitList;
    private byte numHits;
    private int chainLightingRad;
    private BuildingModel buildingModel;

    public ChainLighting()
        : base(AdminID.getNextValidID())
    {
        // Registers itself with the EntityManager under its fresh id, the id that the
        // Msg_ReActivate telegrams are addressed to.
        Singleton<EntityManager>.Instance.registerEntity(this);
        this.hitList = new LinkedList<BattleMapGameEntity>();
    }

    /**
     * @param from The entity doing the chain lighting spell
     * @param to First unit to hit
     */
    public void init(Building from, BattleMapGameEntity to, int damage, int chainLightingRad)
    {
        this.buildingModel = from.buildingModel;
        hitList.Clear();
        hitList.AddLast(from);
        hitList.AddLast(to);
        this.damage = damage;
        this.numHits = 0;
        this.chainLightingRad = chainLightingRad;
        fire();
    }

    public void fire()
    {
        //Set center from where to fire
        Vector2 center = hitList.Last.Previous.Value.getCenter();
        center.y += this.numHits == 0 ? 0.8f : SEC_BETWEEN_HITS;
        LightingSfx.create(center,
            hitList.Last.Value.getCenter() + new Vector2(0, SEC_BETWEEN_HITS),
            true);

        //Calc damage dependind on hit number
        int curDmgRed = damageReducedPC[numHits >= damageReducedPC.Length ? damageReducedPC.Length - 1 : numHits];
        int newDmg = (int)(this.damage * curDmgRed / 100f); // damage * (curr dmg reduced % / 100)

        MessageDispatcher.Instance.DispatchMsg(0.016f,
                                               this.hitList.First.Value.getID(),
                                               this.hitList.Last.Value.getID(),
                                               MessageType.Msg_ChainLightingHit,
                                               newDmg,
                                               true,
                                               true);
        // Post-increment: fires with numHits 0 to 14 schedule another step and the one with 15
        // does not, so at most 16 hits land.
        if (numHits++ < MAX_HITS)
        {
            MessageDispatcher.Instance.DispatchMsg(SEC_BETWEEN_HITS,
                                               this.id,
                                               this.id,
                                               MessageType.Msg_ReActivate,
                                               null,
                                               true,
                                               false);
        }
    }

    /**
     * Find from the last target the next closest
     */
    private bool findNextTarget()
    {
        // Candidates come from the last target's own team and must not be spawning or being
        // possessed. They must also be targetable given the building's smoke detection and lie
        // within chainLightingRad cells, compared squared. An earlier hitList entry blocks a
        // candidate only while that entry is neither dead nor disabled. Returns false, ending the
        // chain, when nothing qualifies.
        BattleMapGameEntity lastTarget = this.hitList.Last.Value;
        //Find the next closest avaliable target that doesn't have yet been hitted
        IList<Unit> otherTargets = lastTarget.getTeam().getUnits();
        Point center = lastTarget.cell; // the position unit should be at time of hitting it, not on battlemap
        int minDistance = int.MaxValue;
        BattleMapGameEntity bestTarget = null;
        for (int i = 0; i < otherTargets.Count; i++) {
            if (!otherTargets[i].isSpawning() && !otherTargets[i].isGettingPossessed() && otherTargets[i].isTargetable(this.buildingModel.DetectSmokeUnits)) {
                int curDist = center.distSq(otherTargets[i].cell);
                if (curDist < minDistance && curDist <= this.chainLightingRad * this.chainLightingRad) {
                    bool matchFound = false;
                    for (LinkedListNode<BattleMapGameEntity> curr = this.hitList.First; curr != null; curr = curr.Next)
                    {
                        if (!curr.Value.isDead() && !curr.Value.isDisabled() && curr.Value.getID() == otherTargets[i].getID())
                        {
                            matchFound = true;
                            break;
                        }
                    }
                    if (!matchFound)
                    {
                        minDistance = curDist;
                        bestTarget = otherTargets[i];
                    }
                }
            }
        }
        if (minDistance != int.MaxValue)
        {
            this.hitList.AddLast(bestTarget);
            return true;
        }
        return false;
    }

    public override bool handleMessage(Telegram msg)
    {
        if (base.handleMessage(msg))
        {
            return true;
        }
        switch (msg.msg)
        {
            case MessageType.Msg_ReActivate:
                if (findNextTarget())
                {
                    fire();
                }
                return true;
        }
        return false;
    }
}
