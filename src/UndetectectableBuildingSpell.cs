/*
 * Makes detectable buildings touched by the trigger undetectable and raises path costs around the
 * first of them on the hierarchy navigation grid, saving the old values. A coroutine started in
 * init sends the make-detectable messages after StartDelay plus DurationActive. destroy sends
 * those messages at once and writes the saved grid values back. Setting canceled through
 * enableInmediateAllBuildings stops further triggers from adding buildings.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class UndetectectableBuildingSpell : Spell {
	private List<Building> _undetecBuildings;
	private Grid extraHrchCost;
	private bool canceled;

	public override bool init( BattleMap world, SpellModel spellModel, Point centerCell, BattleMapGameEntity entityTarget, GameTrigger gameTrigger, Effect effect ) {
		base.init( world, spellModel, centerCell, entityTarget, gameTrigger, effect );

		base.StartCoroutine( enableBuildingsDetection( spellModel.StartDelay + spellModel.DurationActive ) );

		return true;
	}

	public void enableInmediateAllBuildings() {
		canceled = true;
		destroy();

        base.StopCoroutine(enableBuildingsDetection(0.1f));
        base.StartCoroutine(enableBuildingsDetection(0.1f));
	}

	private void changeHrchCost( bool recoverPreviousTID, Building target ) {
		var grid = battleMap.map.hrchyNavGrid;
        // Converts the building cell to the coarser hierarchy grid and its size to big tiles; the
        // loops cover that footprint plus a one-cell ring, offset by -1, so wmax 2 and hmax 2 give
        // a 4 by 4 block.
        Point p = GridExtensions.gridSpaceToGridSpace(target.cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		int x = p.x;
		int y = p.y;
        int wmax = target.buildingModel.Width / Constants.SMALL_TILE_PER_BIG_TILE;
        int hmax = target.buildingModel.Height / Constants.SMALL_TILE_PER_BIG_TILE;

		if ( !recoverPreviousTID ) {
            // The saved block is sized to the same ring, so restoring writes each value back at
            // the same offsets.
            extraHrchCost = new Grid( wmax + 2, hmax + 2 );
		}

        for (int dy = 0; dy < hmax + 2; ++dy)
        {
            for (int dx = 0; dx < wmax + 2; ++dx)
            {
                int gridX = x + dx - 1;
                int gridY = y + dy - 1;
                if (recoverPreviousTID)
                {
                    int pathFindingVal = extraHrchCost.getValue(dx, dy);
                    grid.setValue(gridX, gridY, pathFindingVal);
                }
                else
                {
                    bool isFringe = (dx == 0 || dy == 0 || dx == (wmax + 1) || dy == (hmax + 1));
                    int pathFindingVal = grid.getValue(gridX, gridY);
                    extraHrchCost.setValue(dx, dy, pathFindingVal);

                    // Inner cells always take 15; ring cells take it only where the grid held 0,
                    // and nonzero ring values are left as they were.
                    if (isFringe) { if (pathFindingVal == 0) grid.setValue(gridX, gridY, 15); }
                    else grid.setValue(gridX, gridY, 15);
                }
            }
        }
	}

	protected override void onTriggerHandler( BattleMapGameEntity mapGameEntity ) {
		if ( canceled ) {
			return;
		}

		var element = ( (Building) mapGameEntity );

		if ( element.isDetectable() ) {
			// Only the first building creates the list and changes the grid, so destroy restores
			// around _undetecBuildings[0], the same building.
			if ( _undetecBuildings == null ) {
				_undetecBuildings = new List<Building>( 1 );
				changeHrchCost( false, element );
			}
			_undetecBuildings.Add( element );

            SingletonMono<MessageDispatcher>.Instance.DispatchMsg( 0, 0, element.getID(), MessageType.Msg_MakeBuildingUndetectable, null, true, true );
		}
	}

	private IEnumerator enableBuildingsDetection( float waitTime ) {
		yield return new WaitForSeconds( waitTime );

		if ( _undetecBuildings != null ) {
			for ( int i = 0; i < _undetecBuildings.Count; i++ ) {
                SingletonMono<MessageDispatcher>.Instance.DispatchMsg( 0, 0, _undetecBuildings[i].getID(), MessageType.Msg_MakeBuildingDetectable, null, true, true );
			}
		}
	}

	public override void render() {
	}

	public override void destroy() {
		base.StartCoroutine( enableBuildingsDetection( 0f ) );

		if ( _undetecBuildings != null ) {
			changeHrchCost( true, _undetecBuildings[0] );
		}

		base.destroy();
	}

	public int getBuildingIgnoredAmount() {
		if ( _undetecBuildings != null ) {
			return _undetecBuildings.Count;
		}

		return 0;
	}
	public List<Building> getBuildingIgnored() {
		return _undetecBuildings;
	}
}
