/*
 * Loads the saved JSON for every big-map sector cell into a dictionary keyed by "bm_cell_id" plus
 * a five-digit index. Each file is fetched synchronously, and when the text is empty or contains
 * "could", a minimal template with that cell's id and an empty "n" array is used instead.
 */
using SimpleJSON;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class BigMapReadAll {

	public IDictionary<string, string> cellID = new Dictionary<string, string>();
	public BigMapReadAll () {
		string example =  "{" +'"' + "i" + '"' + ":" + '"' + "<id>" + '"' + "," + '"' + "t" + '"' 
			+ ":" + '"' + "230001" + '"' + "," + '"' + "n" + '"' + ":[]}";
		for(int i = 0; i < Constants.BIG_MAP_SECTOR_TILES_PER_ROW * Constants.BIG_MAP_SECTOR_TILES_PER_COL; i++) {

			string fileName = "/level/bigmap/" + "bm_cell_id" + 
				i.ToString("00000")+ ".json";

			string path = InputOutputString.getConcatPath(fileName.Substring(1));
			WWW www = new WWW(path);
			// This busy-waits, blocking the calling thread until the request finishes.
			while (!www.isDone) { }
			string tmp = www.text;
			
			if(tmp.Contains("could") || string.IsNullOrEmpty(tmp)) {

				tmp = example.Replace("<id>", i.ToString());

				Debug.Log(tmp);
			}
			
			// Each index is used once, so Add never meets a duplicate key.
			string key = "bm_cell_id" + i.ToString("00000");
			cellID.Add(key, tmp);				
			
		}
	}
}
