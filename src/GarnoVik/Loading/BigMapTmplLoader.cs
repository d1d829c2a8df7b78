using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarnoVik.Loading
{
	using Constants = global::Constants;
	using Grid = global::Grid;

	/// <summary>
	/// Reads the world map templates (the ground of the map) and keeps the downloaded text, with
	/// its version, in the PlayerPrefs. The text is lines of words, "#" starts a comment:
	/// "size cols rows", then per layer "layer" followed by rows x cols tile kinds (0 = nothing),
	/// row after row. Template cell (x, y) covers the map cells from (x, y) * (1369 / cols, 1369 /
	/// rows). "node" and "village" lines are for the server (the nodes it places on the map).
	/// </summary>
	public class BigMapTmplLoader
	{
		private const string TMPL_KEY = "BIG_MAP_TMPL";
		private const string VERSION_KEY = "BIG_MAP_TMPL_VERSION";

		public bool isEqualVersion(string version)
		{
			return PlayerPrefs.HasKey(TMPL_KEY) && PlayerPrefs.GetString(VERSION_KEY, string.Empty) == version;
		}

		public bool saveBigMapTmplToPPref(string version, string bigMapTmpl)
		{
			try
			{
				PlayerPrefs.SetString(TMPL_KEY, bigMapTmpl);
				PlayerPrefs.SetString(VERSION_KEY, version);
				PlayerPrefs.Save();
				return true;
			}
			catch (Exception e)
			{
				Debug.LogError("Big map template not saved: " + e);
				return false;
			}
		}

		public string getBigMapTmplFromPPref()
		{
			return PlayerPrefs.GetString(TMPL_KEY, string.Empty);
		}

		public Grid[] loadBigMapTmpls(string bigMapTmpl)
		{
			List<Grid> layers = new List<Grid>();
			Grid layer = null;
			int cols = 0, rows = 0, filled = 0;
			foreach (string rawLine in bigMapTmpl.Split('\n'))
			{
				int comment = rawLine.IndexOf('#');
				string line = comment >= 0 ? rawLine.Substring(0, comment) : rawLine;
				string[] words = line.Split(new char[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) continue;
				switch (words[0])
				{
					case "size":
						cols = int.Parse(words[1]);
						rows = int.Parse(words[2]);
						break;
					case "layer":
						layer = new Grid(rows, cols);
						layers.Add(layer);
						filled = 0;
						break;
					case "node":
					case "village":
						break;
					default:
						for (int i = 0; i < words.Length; i++, filled++)
						{
							layer.setValue(filled % cols, filled / cols, int.Parse(words[i]));
						}
						break;
				}
			}
			Constants.BIG_MAP_FILE_TILES_PER_ROW = cols;
			Constants.BIG_MAP_FILE_TILES_PER_COL = rows;
			return layers.ToArray();
		}

		/// <summary>
		/// One grid with a value per sector: the template's tile kind at the sector's centre cell.
		/// </summary>
		public Grid[] loadSectorTmpls(Grid bigMapTmpl)
		{
			GridSpace sectors = Constants.BIG_MAP_SECTOR_GRID_SPACE;
			Grid sectorTmpl = new Grid(sectors.numRows, sectors.numCols);
			int cellsPerTileX = Constants.BIG_MAP_TILES_PER_ROW / bigMapTmpl.nCols;
			int cellsPerTileY = Constants.BIG_MAP_TILES_PER_COL / bigMapTmpl.nRows;
			for (int y = 0; y < sectors.numRows; y++)
			{
				for (int x = 0; x < sectors.numCols; x++)
				{
					int centerX = x * Constants.BIG_MAP_SECTOR_NUM_BIG_TILES_ROW + Constants.BIG_MAP_SECTOR_NUM_BIG_TILES_ROW / 2;
					int centerY = y * Constants.BIG_MAP_SECTOR_NUM_BIG_TILES_COL + Constants.BIG_MAP_SECTOR_NUM_BIG_TILES_COL / 2;
					sectorTmpl.setValue(x, y, bigMapTmpl.getValue(centerX / cellsPerTileX, centerY / cellsPerTileY));
				}
			}
			return new Grid[] { sectorTmpl };
		}
	}
}
