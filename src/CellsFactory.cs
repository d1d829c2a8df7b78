/*
 * Builds the visual footprint of a battle-map entity: a grid of pooled cell sprites, one per 4x4
 * block of grid cells, plus one ground sprite sized to the footprint. createCells builds the grid
 * and registers each renderer with a CellsController. updateCellPos later walks the same loops to
 * move those renderers to the entity's current cell. createGround creates or reuses a
 * "GroundSprite" child and picks its sprite and offset from the footprint size.
 */
using UnityEngine;
using System.Collections.Generic;


public class CellsFactory {

    public const string hrchy_ground_1x1 = "hrchy_ground_1x1";
    public const string hrchy_ground_2x2 = "hrchy_ground_2x2";
    public const string hrchy_ground_3x3 = "hrchy_ground_3x3";
    public const string hrchy_ground_4x4 = "hrchy_ground_4x4";
    public const string hrchy_ground_5x5 = "hrchy_ground_5x5";
    public const string hrchy_env_ground_2x2 = "hrchy_env_ground_2x2";
    public const string hrchy_env_ground_3x3 = "hrchy_env_ground_3x3";
    public const string hrchy_env_ground_5x5 = "hrchy_env_ground_5x5";

    /// <summary>
    /// Only acts when a "Cells" child exists; it creates nothing itself. The child is reparented
    /// directly under the entity and its controller's listeners are hooked up.
    /// </summary>
    public static void createCellController(BattleMapGameEntity entity) {
        Transform cellsT = entity.transform.Search("Cells");
        if (cellsT != null) {
            cellsT.parent = entity.gameObject.transform;
            CellsController cellsController = cellsT.GetComponent<CellsController>();
            cellsController.initListeners();
        }
    }

    public static void createCells(BattleMapGameEntity entity, CellsController cellController) {
        Point cellCurrent = entity.cell;
        int cellsCollW = entity.width;
        int cellsCollH = entity.height;
        Sprite sprite = loadSprite();
        Transform cellTransform;
        // Steps of 4 give one cell sprite per 4x4 block, rounding up. A 10x8 entity gets x = 0, 4,
        // 8 and y = 0, 4, so six sprites. The first sprite created, at offset (0,0), becomes the
        // controller's pivot.
        for (int y =  0; y < cellsCollH; y+=4) {
            for (int x = 0; x < cellsCollW; x+=4) {
                bool isPivot = (y == 0) && (x == 0);
                cellTransform = createCell(sprite, isPivot);
                if (isPivot) {
                    cellController.setPivot(cellTransform);
                }
				// The offset point is built as (y, x) and added to the entity's current cell
				// before it is converted to world space.
				Vector2 pos = (cellCurrent + new Point(y, x)).gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE) + new Vector2(0.41250001f, 0.0f); //Corrige el offset que hay con la grilla, metodo provisorio
                cellTransform.setPosition(pos);
                cellController.addCellSpriteRenderer(cellTransform.GetComponent<SpriteRenderer>());
            }
        }

	}

	/// <summary>
	/// Must loop in exactly the same order and step as createCells, because renderers are matched
	/// to positions by the running index cont. cells needs at least as many entries as createCells
	/// added, or the indexing fails.
	/// </summary>
	public static void updateCellPos(BattleMapGameEntity entity, CellsController cellController,List<SpriteRenderer> cells) {
		Point cellCurrent = entity.cell;
		int cellsCollW = entity.width;
		int cellsCollH = entity.height;
		Transform cellTransform;
		int cont = 0;
		for (int y = 0; y < cellsCollH; y+=4) {
			for (int x = 0; x < cellsCollW; x+=4) {
				cellTransform = cells[cont++].transform;
				Vector2 pos = (cellCurrent + new Point(y, x)).gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE) + new Vector2(0.41250001f, 0.0f); //Corrige el offset que hay con la grilla, metodo provisorio
				cellTransform.setPosition(pos);
			}
		}
	}

    private static Transform createCell(Sprite sprite, bool isPivot) {
        // Takes a cell transform from the shared building cell pool.
        return PoolSystem.buildingCellPrefabPool.newObject().transform;
    }

    private static Sprite loadSprite() {
        var assetFilename = "textures/buildings";

        // Looks up the "hrchy_cell" frame in the textures/buildings sheet through the sprite
        // cache.
        return SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName("hrchy_cell", assetFilename); 

    }

    /// <summary>
    /// Creates an empty "Pivot" object under parent and places it at localPos in the parent's local
    /// space.
    /// </summary>
    private static Transform createAndAddPivot(Vector3 localPos,Transform parent){
        Transform pivot = new GameObject("Pivot").transform;
        pivot.parent = parent;
        pivot.localPosition = localPos;
        return pivot;
    }

    /// <summary>
    /// Ground size is the footprint in 4-cell blocks using integer division, so 8x8 and 10x11 both
    /// resolve to 2x2. Only square sizes from 1 to 5 are accepted; anything else throws. A repeat
    /// call reuses the existing "GroundSprite" child instead of adding another.
    /// </summary>
    public static Transform createGround(BattleMapGameEntity entity, bool envGround = false) {
        
        // Entidad del building
        int w = entity.getWidth();
        int h = entity.getHeight();

        Transform _tG = entity.gameObject.transform.Find("GroundSprite");
        GameObject tp = null;
        SpriteRenderer sp = null;

        if (_tG == null) {
			tp = new GameObject("GroundSprite");
			sp = tp.AddComponent<SpriteRenderer>();
			tp.transform.parent = entity.transform;         
		}else{
			tp = _tG.gameObject;
			sp = tp.GetComponent<SpriteRenderer>();
		}
		  
        int widthInCells = w/4;
        int heightInCells = h/4;

        Vector2 pos = (entity.cell).gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE)  + new Vector2(0.41250001f, 0.0f); 
        string spriteGround = string.Empty;
        if (widthInCells == 1 && heightInCells == 1) {
			spriteGround = hrchy_ground_1x1;
            tp.transform.setPosition(pos);
	    } else if (widthInCells == 2 && heightInCells == 2) {
            spriteGround = envGround ? hrchy_env_ground_2x2 : hrchy_ground_2x2;
            tp.transform.setPosition(pos + new Vector2(0.55f, 0f));
		} else if (widthInCells == 3 && heightInCells == 3) {
            spriteGround = envGround ? hrchy_env_ground_3x3 : hrchy_ground_3x3;
            tp.transform.setPosition(pos  + new Vector2(1.1f, 0f));
		} else if (widthInCells == 4 && heightInCells == 4) {
            spriteGround = hrchy_ground_4x4;
            tp.transform.setPosition(pos + new Vector2(1.6500001f, 0f));
		} else if (widthInCells == 5 && heightInCells == 5){
            spriteGround = envGround ? hrchy_env_ground_5x5 : hrchy_ground_5x5;
            // At 5x5 the plain and env ground sprites use different offsets, and the plain one
            // also drops slightly.
            if (!envGround) {
				tp.transform.setPosition(pos + new Vector2(2.2f, -0.09f));
			} else {
				tp.transform.setPosition(pos + new Vector2(2.179483f, 0f));
			}
        } else {
            throw new UnityException("Wrong Ground Path");
        }

        var assetFilename = "textures/buildings";
        sp.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(spriteGround, assetFilename); 
        // The sorting layer separates env ground from building ground, and the order within that
        // layer comes from the entity's cell.
        sp.sortingLayerName = envGround ? "EnvGround" : "BuildingGround";
        sp.sortingOrder = TileUtils.calculateLayerSortingOrder(entity.cell, 160);

        return tp.transform;
    }
}
