/*
 * Creates area-of-effect hits on the battle map. Each static helper fills a circular trigger
 * profile anchored at a dying unit's cell or a projectile's impact cell, wraps it in an AOE and
 * plays a matching visual effect. The AOE constructor gets a game trigger from the map's trigger
 * factory, attaches its handler, and only then registers the trigger with the map, so the handler
 * is in place before the map can fire it. When the trigger fires for an entity, the handler sends
 * the stored message type and payload to that entity through the message dispatcher.
 */
using UnityEngine;

public class AOE
{
    int damage;
    MessageType msg;
    object extraInfo;

    public GameTrigger gameTrigger;

    public AOE(BattleMapGameEntity entity, GameTrigger.TriggerProfile profile ,MessageType msg, object extraInfo)
    {
        this.msg = msg;
        this.extraInfo = extraInfo;
        gameTrigger = entity.battleMap.map.getTriggerFactory().createGameTrigger(profile);
        gameTrigger.OnTrigger += onTriggerHandler;
        entity.battleMap.map.registerGameTrigger(gameTrigger);
    }

    protected virtual void onTriggerHandler(BattleMapGameEntity entity)
    {
        // Dispatches with zero delay to the entity the trigger reported. The payload object passes
        // through unchanged.
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0,
										      0,                        
										      entity.getID(), 
                                              msg, 
                                              extraInfo, //damage is passed along the message
                                              true,
                                              true);
    }

    public static void createDieAOE(Unit unit)
    {
        GameTrigger.TriggerProfile profile;
        profile = new GameTrigger.TriggerProfile();
        // Both branches affect units and buildings. Only the team differs, and it follows the
        // dying unit's own team action.
        if (unit.getTeamAction() == TeamAction.Attacker)
        {
            profile.affectTeam = AffectToTeam.Attacker;
            profile.affectEntities = AffectToEntities.UnitAndBuilding;
        }
        else
        {
            profile.affectTeam = AffectToTeam.Defender;
            profile.affectEntities = AffectToEntities.UnitAndBuilding;
        }

        profile.shared = true;
        profile.TID = TID.TID_TRIGGER_AOE;
        profile.targetPerSec = 0;
        profile.startDelay = 0;
        profile.durationActive = 0;
        // The radius in tiles comes from the unit model, and the footprint from the unit's cell
        // plus its model width and height.
        profile.tileRange = unit.unitModel.DamageRadius;
        profile.entityLowerLeft = unit.cell;
        profile.entityWidth = unit.unitModel.Width;
        profile.entityHeight = unit.unitModel.Height;
        profile.shape = GameTriggerRegion.Shape.Circular;

        new AOE(unit, profile, MessageType.Msg_TakeHitPoints, (object)unit.unitModel.Damage);

        EffectManager.Instance.addEffectAndPlay("AOE Projectile", 0.2f, unit.getCenter().x, unit.getCenter().y, unit.unitModel.DamageRadius, 0, null);
    }

    public static void createProjectileAOE(Projectile projectile, MessageType msg, object extraInfo)
    {
        GameTrigger.TriggerProfile profile;
        profile = new GameTrigger.TriggerProfile();
        // Unlike createDieAOE, an attacker's projectile affects only units, while a defender's
        // projectile affects units and buildings.
        if (projectile.shooter.getTeamAction() == TeamAction.Attacker)
        {
            profile.affectTeam = AffectToTeam.Attacker;
            profile.affectEntities = AffectToEntities.Unit;
        }
        else
        {
            profile.affectTeam = AffectToTeam.Defender;
            profile.affectEntities = AffectToEntities.UnitAndBuilding;
        }

        profile.shared = true;
        profile.TID = TID.TID_TRIGGER_AOE;
        profile.targetPerSec = 0;
        profile.startDelay = 0;
        profile.durationActive = 0;
        profile.entityLowerLeft = projectile.impactCell;
        // The impact footprint is fixed at 2 by 2 tiles, whatever the shooter's size.
        profile.entityWidth = 2;
        profile.entityHeight =  2;
        profile.tileRange = projectile.damageRadius;
        profile.shape = GameTriggerRegion.Shape.Circular;

        new AOE(projectile.shooter, profile, msg, extraInfo);

        // The effect is drawn at the impact cell converted to world space and shifted right by a
        // small fixed offset.
        Vector2 vPosition = GridExtensions.gridSpaceToWorldSpace(projectile.impactCell, Constants.BATTLE_MAP_GRID_SPACE);
        vPosition += new Vector2(0.1375f, 0.0f);//this helps to see correctly the boom haha

        EffectManager.Instance.addEffectAndPlay("AOE Projectile", 0.2f, vPosition.x, vPosition.y, projectile.damageRadius, 0, null);
    }
}
