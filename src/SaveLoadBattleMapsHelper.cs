using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Static helpers for battle-map bookkeeping. They cover a lazily initialised ID counter, a scan of
/// level directories that builds one NPCModel per unique file name, and writing a list of
/// BattleMapInfo entries to battle_maps.json. There is also an in-place add-or-replace by ID.
/// BattleMapInfo is a struct, so list entries are copied values and must be written back to change
/// them.
/// </summary>
public class SaveLoadBattleMapsHelper {
	
	static bool reseted = false;

	public static int nextValidID = 0;
	public struct BattleMapInfo {
		
		public string name;
		public string fileName;
		public string ID;
		public bool isPVE;
		
		public static string DEFAULT_MAP_ID = "0";
		public static string TEST_MAP_ID = "tmpMap";
	}

	/// <summary>
	/// On the first call, resetNextValidID runs once. Each call then returns the current value and
	/// increments it, giving 0, 1, 2, and so on.
	/// </summary>
	public static int getNextValidID() {
		if(!reseted) {
			reseted = true;
			resetNextValidID();
		}

		int result = nextValidID;
		nextValidID++;
		return result;
	}

	static void resetNextValidID () {
		Debug.Log("no use");
	}

	public static BattleMapInfo readDefaultBattleMap() {
		// The default map uses ID "0", which matches DEFAULT_MAP_ID.
		return new BattleMapInfo() {name = "Default Map", ID = "0", fileName = "0.json", isPVE = true };
	}

	//read all the levels under the folder path
	public static IList<NPCModel> readBattleMaps(params string[] paths) {
		
		// Any file whose name contains "meta" is skipped. The name is the text before the first
		// dot, so "castle.v2.json" becomes "castle" with TID "TID_CASTLE". When two files share a
		// name, the first one found, in path order, wins.
		IList<NPCModel> mapInfos = new List<NPCModel>();
		
		
		
		for(int j = 0; j < paths.Length; j++) {
			string path = paths[j];
			
			FileInfo[] levels = InputOutputString.getDirFiles(path);
			
			foreach(FileInfo file in levels) {
				
				if(file.Name.Contains("meta")) {
					continue;
				}
				
				NPCModel info = new NPCModel();

				info.Name = file.Name.Split('.')[0];
				info.TID =  "TID_" + info.Name.ToUpper();
				info.LevelFile = file.FullName;

				
				// This is a linear search, so the scan costs time proportional to files times maps
				// already found.
				bool isContained = false;
				for (int i = 0; i < mapInfos.Count; i++) {
					if(mapInfos[i].Name == info.Name) {
						isContained = true;
						break;
					}
				}

				if(!isContained) {
					mapInfos.Add(info);
				}
			}
		}
		
		return mapInfos;
		
	}
	
	public static void saveBattleMaps(IList<BattleMapInfo> mapInfos) {
		//save the level edits under the battle_maps.json
		JSONClass root = new JSONClass();
		JSONArray battleMaps = new JSONArray();
		for(int i = 0; i < mapInfos.Count; i++) {
			
			JSONClass map = new JSONClass();
			
			BattleMapInfo mapInfo = mapInfos[i];
			
			// The short keys "n" and "i" sit alongside the long keys "FileName" and "IsPVE", and
			// IsPVE is stored as the string "True" or "False".
			map["n"] = mapInfo.name;
			map["i"] = mapInfo.ID.ToString();
			map["FileName"] = mapInfo.fileName;
			map["IsPVE"] = mapInfo.isPVE.ToString();
			
			battleMaps.Add(map);
		}
		root["BattleMaps"] = battleMaps;
		InputOutputString.saveFile("/Levels/BattleMaps/battle_maps.json", root.ToString());
	}
	
	public static BattleMapInfo getBattleMap(string mapID) {
		
		
		return new BattleMapInfo();
	}
	
	/// <summary>
	/// An entry with the same ID is replaced in place; otherwise the new entry is appended. An
	/// existing entry whose ID is null makes Equals throw.
	/// </summary>
	public static void addBattleMap(IList<BattleMapInfo> mapInfos, BattleMapInfo mapInfo) {
		
		for (int i = 0; i < mapInfos.Count; i++) {
			if(mapInfos[i].ID.Equals(mapInfo.ID)) {
				mapInfos[i] = mapInfo;
				return;
			}
		}

		
		mapInfos.Add(mapInfo);
	}
	
	public static void addBattleMap(BattleMapInfo mapInfo) {		
		
	}
	
	public static void addBattleMap(string name, string ID, string fileName, bool isPVE) {
		
	}
	
	public static void deleteBattleMap(string mapID) {
		
	}
	
	public static void addBattleMap(IList<BattleMapInfo> mapInfos, string name, string ID, string fileName, bool isPVE) {
	}
	
}
