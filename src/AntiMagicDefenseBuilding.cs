/*
 * An anti-magic tower that stays in the inactive state, shows its attack range in its own colour
 * once an attack or replay map has loaded, and hides that range when it is destroyed while active.
 * It also answers whether a spell may be placed at a cell. initDefense subscribes to the
 * scene-loaded event only in attack or replay scenes. The handler removes itself after its first
 * run, and desactivateDefense removes the subscription under the same scene test.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class AntiMagicDefenseBuilding : DefenseBuilding
{
    //--------------------------------------------------------------------
    public AntiMagicDefenseBuilding() {}

    //--------------------------------------------------------------------
    public override void initDefense ()
    {
        base.initDefense ();

        // This is set after base.initDefense, so this state is the one in effect when
        // initialisation returns.
        this.stateMachine.setCurrentState (InactiveState.Instance);

        // The range is shown only in attack or replay scenes, and desactivateDefense checks the
        // same condition before unsubscribing, so the add and the remove stay paired.
        if (SingletonMono<SceneManager>.Instance.isAttackOrReplay ()) {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += this.handleOnBattleMapSceneWasLoadedded;
        }
    }

    //--------------------------------------------------------------------
    protected override void desactivateDefense ()
    {
        base.desactivateDefense ();

        if (SingletonMono<SceneManager>.Instance.isAttackOrReplay ()) {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.handleOnBattleMapSceneWasLoadedded;
        }
    }

    //--------------------------------------------------------------------
    protected override void takeHitPoints (int val)
    {
        // The guard skips hits on a tower already at zero or below, so the range is hidden at most
        // once, on the hit that takes hit points to zero or below.
        if (this.hitPoints > 0) {
            base.takeHitPoints (val);

            // Only an active defence hides its range; when defenseActive is false the range
            // display is left as it is.
            if (this.hitPoints <= 0 && this.defenseActive) {
                this.battleMapEntityController.getAttackRangeRef ().show (false);
            }
        }
    }

    //--------------------------------------------------------------------
    private void handleOnBattleMapSceneWasLoadedded ()
    {
        // This runs once after the battle map loads: it shows the range, recolours it, then
        // unsubscribes so later loads do not call it again.
        this.battleMapEntityController.getAttackRangeRef ().show (true);
        this.battleMapEntityController.getAttackRangeRef ().setColor (Colors.ColorExtensions.AntiMagicRangeColor);

        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.handleOnBattleMapSceneWasLoadedded;
    }

    //--------------------------------------------------------------------
    public bool canSpawnSpellAt(Point p) {
        // True when the defence is inactive or the spell cell lies outside its attack range, so an
        // active tower never allows a cell inside its range.
        return !this.defenseActive || !this.sensoryMem.getCombatRangeBehavior ().isTargetDetectable (this.getBlockingPivotCell (), this.cellsCollW, this.cellsCollH, p, 1, 1, this.buildingModel.AttackRange);
    }
}
