/*
 * Draws the coloured grid cells under a building while it is placed or moved. After initListeners,
 * the parent entity controller calls canBuildListener with whether the current spot is valid. The
 * first call builds the cells through CellsFactory, and later calls move them. Cells are tinted
 * green or red while a building is being moved; otherwise they go back to a pool, so the next call
 * builds them again.
 */
using UnityEngine;
using System.Collections.Generic;
using GarnoVik.Loading;

public class CellsController : MonoBehaviour
{
	private List<SpriteRenderer> _spriteRenderers;

	Transform pivot;
	
    BattleMapEntityController battleMapEntityController;
	
	public Color debugColor;

    void Awake()
    {
        // The component needs no Update; it only reacts to listener calls.
        this.enabled = false;
        this.useGUILayout = false;
    }

	public void initListeners()
	{
		battleMapEntityController = this.GetComponentInParent<BattleMapEntityController>();		
        battleMapEntityController.getListeners().addCanBuildListener(canBuildListener, 1);		
	}

    bool canBuildListener(bool canBuild)
    {
		//if children's null -->Building's rotation changed
		//Color cells
		if(_spriteRenderers == null || _spriteRenderers.Count == 0) 
		{
			loadCells();
		}	
		else
		{
			CellsFactory.updateCellPos(battleMapEntityController.getBattleMapGameEntity(), this, _spriteRenderers);
		}
		
		if(!canBuild) //If it's not possible to build there
		{
			setColor(canBuild);
		}
		else //if its possible to build there
		{	
			// Green is shown only while the touch controller is moving a building; a valid spot in
			// any other state returns the cells to the pool.
			if(SingletonMono<TouchController>.Instance.getState() == TouchController.TouchState.MOVING_BUILDING)//when building is created without moving
			{
				setColor(canBuild);
			}
			else 
			{				
				resetColor();
			}
		}
		
		return true;
    }
	
    public void setColor(bool canBuild)
    {
		if(canBuild)
		{
			Color fixedBuildColor = new Color(0.3f, 0.7f, 0.3f); //green
			changeColorCells(fixedBuildColor);
		}
		else
		{
			Color collisionColor = new Color(0.7f, 0.3f, 0.3f); //red
			changeColorCells(collisionColor);
		}
    }

	public void resetColor()
	{		
		if(_spriteRenderers != null && _spriteRenderers.Count > 0)
		{
			// Cells get their debug colour back before going to the pool; the write is skipped
			// when the first cell already has that colour.
			if(_spriteRenderers[0].color != debugColor)
			{				
				changeColorCells(debugColor);
			}
			
			// Freed cells leave the list, so the next canBuildListener call rebuilds them.
			for(int i = _spriteRenderers.Count - 1; i >= 0; --i)		
			{
				PoolSystem.buildingCellPrefabPool.free(_spriteRenderers[i].gameObject);
			}
			
			_spriteRenderers.Clear();
		}
	}
	
	public void addCellSpriteRenderer(SpriteRenderer spRenderer)
	{
		if(_spriteRenderers == null)
		{
			_spriteRenderers = new List<SpriteRenderer>();
		}

		_spriteRenderers.Add(spRenderer);
	}
	
    public void changeColorCells(Color color)
    {
		// Expects the list to exist; addCellSpriteRenderer is what creates it.
		for(int i = 0; i < _spriteRenderers.Count; ++i)
		{
			_spriteRenderers[i].color = color;
		}
    }
	
    public void changeLayerCells(string layer)
    {
    }

    public void setPivot(Transform pivot)
    {
        this.pivot = pivot;
    }

    public Vector2 getPivotPos()
    {
        return pivot.position;
    }

    void loadCells()
    {
		CellsFactory.createCells(battleMapEntityController.getBattleMapGameEntity(), this);
    }

    void OnDestroy()
    {
        // Skipped during reload or quit; otherwise it returns the cells to the pool.
        if (StartGameFlow.reLoading ||  GameApplication.quitting) return;

		resetColor();
    }
}
