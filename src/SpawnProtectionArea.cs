using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws, on the coarse (hierarchy) grid, the cells of the battle map where troops cannot be
/// deployed: shown before the first deploy, flashed red when a deploy is refused there, and made
/// transparent once the first troop is down.
/// </summary>
public class SpawnProtectionArea : MonoBehaviour
{
	private static readonly Color RED = new Color(1f, 0f, 0f, 0.35f);
	private static readonly Color FLASH_RED = new Color(1f, 0f, 0f, 0.6f);
	private static readonly Color TRANSPARENT = new Color(1f, 0f, 0f, 0f);
	private const float FLASH_SEC = 1f;

	private readonly List<Point> protectedCells = new List<Point>();
	private readonly List<Point> permanentCells = new List<Point>();
	private readonly List<SpriteRenderer> squares = new List<SpriteRenderer>();
	private bool firstSpawnDone;

	public void addPermanentProtection(Point hrchyCell)
	{
		if (!permanentCells.Contains(hrchyCell))
		{
			permanentCells.Add(hrchyCell);
		}
	}

	/// <summary>
	/// Reads the protected cells from the map (buildings and their surroundings, plus the
	/// permanent ones).
	/// </summary>
	public void recreateGrid(BattleMap battleMap)
	{
		protectedCells.Clear();
		GridSpace grid = Constants.BATTLE_MAP_HRCHY_GRID_SPACE;
		for (int y = 0; y < grid.numRows; y++)
		{
			for (int x = 0; x < grid.numCols; x++)
			{
				Point cell = new Point(x, y);
				if (battleMap.map.isSpawnProtectionArea(cell))
				{
					protectedCells.Add(cell);
				}
			}
		}
		for (int i = 0; i < permanentCells.Count; i++)
		{
			if (!protectedCells.Contains(permanentCells[i]))
			{
				protectedCells.Add(permanentCells[i]);
			}
		}
		firstSpawnDone = false;
	}

	public void recreateSpriteRenderers()
	{
		freeSquares();
		SquareSpawnProtectionAreaFactory factory = SingletonMono<BattleMap>.Instance.getSPAFactory();
		for (int i = 0; i < protectedCells.Count; i++)
		{
			SpriteRenderer square = factory.create(protectedCells[i]);
			square.color = RED;
			squares.Add(square);
		}
	}

	/// <summary>
	/// Paints the area red; a flash lasts a moment, then the area goes back to how it was.
	/// </summary>
	public void paintRed(bool flash)
	{
		StopAllCoroutines();
		if (flash)
		{
			setColor(FLASH_RED);
			StartCoroutine(endFlash());
		}
		else
		{
			setColor(RED);
		}
	}

	public void paintRedIfSpawnInProcArea()
	{
		paintRed(true);
	}

	private IEnumerator endFlash()
	{
		yield return new WaitForSeconds(FLASH_SEC);
		setColor(firstSpawnDone ? TRANSPARENT : RED);
	}

	public void paintTransparentAfterFirstSpawn()
	{
		if (!firstSpawnDone)
		{
			firstSpawnDone = true;
			setColor(TRANSPARENT);
		}
	}

	private void setColor(Color color)
	{
		for (int i = 0; i < squares.Count; i++)
		{
			squares[i].color = color;
		}
	}

	public void clear()
	{
		StopAllCoroutines();
		freeSquares();
		protectedCells.Clear();
		permanentCells.Clear();
		firstSpawnDone = false;
	}

	private void freeSquares()
	{
		SquareSpawnProtectionAreaFactory factory = SingletonMono<BattleMap>.Instance.getSPAFactory();
		for (int i = 0; i < squares.Count; i++)
		{
			factory.free(squares[i]);
		}
		squares.Clear();
	}
}
