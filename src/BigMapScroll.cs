/*
 * Keeps a fixed pool of sprite renderers and moves it around the camera instead of creating tiles
 * per frame. setup stores the template grids and reports whether both sets are non-empty.
 * setupTilesOnCamera creates the pool lazily under one root, forces a redraw and asks the refresh
 * for nodes at the camera cell. update, called with each camera cell, forwards to the node scroll
 * first and repositions the pool only when the camera enters another tile. onClose destroys the
 * pool so the next setupTilesOnCamera builds it anew.
 */
using UnityEngine;

/// <summary>
/// Draws the world map's ground around the camera from the templates: template tiles (one per
/// template cell, a layer each) and, under them, the sector tiles seen when zoomed out.
/// </summary>
public class BigMapScroll
{
	private const int TILE_RADIUS = 2;
	private const int SECTOR_RADIUS = 1;
	private const int TILES_SORTING_ORDER = -20;

	private Grid[] bigMapTmpls;
	private Grid[] sectorTmpls;
	private BigMapNodeScroll nodeScroll = new BigMapNodeScroll();
	private GameObject tilesRoot;
	private SpriteRenderer[] tiles;
	private SpriteRenderer[] sectorTiles;
	private Point lastTile;

	public bool setup(Grid[] bigMapTmpls, Grid[] sectorTmpls)
	{
		this.bigMapTmpls = bigMapTmpls;
		this.sectorTmpls = sectorTmpls;
		// update reads element 0 of both arrays, so callers must not go on when this returns
		// false.
		return bigMapTmpls.Length > 0 && sectorTmpls.Length > 0;
	}

	public BigMapNodeScroll getBigMapNodeScroll()
	{
		return nodeScroll;
	}

	public void setupTilesOnCamera(BigMapRefresh bigMapRefresh)
	{
		Point cell = GridExtensions.worldSpaceToGridSpace(Camera.main.transform.position, Constants.BIG_MAP_GRID_SPACE);
		if (tilesRoot == null)
		{
			tilesRoot = new GameObject("BigMapTiles");
			int side = 2 * TILE_RADIUS + 1;
			// A radius of 2 gives a 5 by 5 block, so 25 renderers per template layer; three layers
			// would need 75. The sector radius of 1 gives 9 sector renderers.
			tiles = createRenderers(side * side * bigMapTmpls.Length, "Tile");
			int sectorSide = 2 * SECTOR_RADIUS + 1;
			sectorTiles = createRenderers(sectorSide * sectorSide, "SectorTile");
		}
		// Resetting the last tile makes the following update see a new tile and lay out every
		// renderer.
		lastTile = new Point(-1, -1);
		update(cell);
		bigMapRefresh.reqNodesAt(cell);
	}

	private SpriteRenderer[] createRenderers(int count, string name)
	{
		SpriteRenderer[] renderers = new SpriteRenderer[count];
		for (int i = 0; i < count; i++)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(tilesRoot.transform);
			renderers[i] = go.AddComponent<SpriteRenderer>();
		}
		return renderers;
	}

	public void update(Point cameraCell)
	{
		nodeScroll.update(cameraCell);
		Grid tmpl = bigMapTmpls[0];
		// Template 0 sets the tile size for every layer, and its nCols and nRows must not exceed
		// the constants or the integer division yields zero. Say the constant is 200 and the
		// template has 10 columns: each tile then spans 20 cells, and camera cell x 45 falls in
		// tile x 2.
		int cellsPerTileX = Constants.BIG_MAP_TILES_PER_ROW / tmpl.nCols;
		int cellsPerTileY = Constants.BIG_MAP_TILES_PER_COL / tmpl.nRows;
		Point tile = new Point(cameraCell.x / cellsPerTileX, cameraCell.y / cellsPerTileY);
		// While the camera stays inside one tile the renderers keep their sprites and positions;
		// only the node scroll above was updated.
		if (tile == lastTile) return;
		lastTile = tile;

		// r walks the pool in the order it was built, layer by layer, so layer L uses renderers
		// L*25 through L*25+24.
		int r = 0;
		for (int layer = 0; layer < bigMapTmpls.Length; layer++)
		{
			for (int dy = -TILE_RADIUS; dy <= TILE_RADIUS; dy++)
			{
				for (int dx = -TILE_RADIUS; dx <= TILE_RADIUS; dx++, r++)
				{
					int tx = tile.x + dx, ty = tile.y + dy;
					// The middle cell of the tile: with 20 cells per tile, tile x 2 is placed at
					// cell 50.
					Point center = new Point(tx * cellsPerTileX + cellsPerTileX / 2, ty * cellsPerTileY + cellsPerTileY / 2);
					placeTile(tiles[r], bigMapTmpls[layer], tx, ty, center, Constants.BIG_MAP_GRID_SPACE, "bigmap_tile_", TILES_SORTING_ORDER + layer);
				}
			}
		}

		Point sector = cameraCell.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		r = 0;
		for (int dy = -SECTOR_RADIUS; dy <= SECTOR_RADIUS; dy++)
		{
			for (int dx = -SECTOR_RADIUS; dx <= SECTOR_RADIUS; dx++, r++)
			{
				Point s = new Point(sector.x + dx, sector.y + dy);
				// Sectors use only the first sector template and sit one sorting step below the
				// lowest tile layer.
				placeTile(sectorTiles[r], sectorTmpls[0], s.x, s.y, s, Constants.BIG_MAP_SECTOR_GRID_SPACE, "bigmap_sector_", TILES_SORTING_ORDER - 1);
			}
		}
	}

	/// <summary>
	/// Template value 0 (and a cell off the template) draws nothing.
	/// </summary>
	private void placeTile(SpriteRenderer renderer, Grid tmpl, int tx, int ty, Point center, GridSpace gridSpace, string spritePrefix, int sortingOrder)
	{
		// Tiles past the template's edges count as value 0, so a pooled renderer that moves there
		// is cleared instead of keeping its old sprite.
		bool onTmpl = tx >= 0 && ty >= 0 && tx < tmpl.nCols && ty < tmpl.nRows;
		int value = onTmpl ? tmpl.getValue(tx, ty) : 0;
		renderer.sprite = value > 0 ? SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(spritePrefix + value, "Big_Map") : null;
		renderer.sortingOrder = sortingOrder;
		renderer.transform.setPosition(GridExtensions.gridSpaceToWorldSpace(center, gridSpace));
	}

	public void onClose()
	{
		if (tilesRoot != null)
		{
			// Destroying the root also removes every pooled renderer under it.
			Object.Destroy(tilesRoot);
			tilesRoot = null;
		}
		nodeScroll.onClose();
	}
}
