/*
 * Draws an army as a small formation of animated sprites under one new GameObject. create builds
 * the object, stores the armies and endpoints, and lays out one child sprite per represented group
 * in rows of three facing from→to. Each sprite gets its own UnitAnimatorSystem, which the owner
 * advances by calling update(dt). setAnimation re-aims every animator at the stored from→to
 * direction, and OnDestroy releases them unless a reload or app quit is in progress.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SquadRepresentation : MonoBehaviour
{
	private IList<AnimatorSystem> animSys;

	private Vector2 from;
	private Vector2 to;

	private UnitProfiles army;
	private UnitProfiles supportArmy;

	public static SquadRepresentation create(UnitProfiles army, UnitProfiles supportArmy, Vector2 from, Vector2 to, float padFoward = 0.15f, float padSide = 0.21f, string layerName = "Items", int sortingOrder = 0, bool addCaptain = false)
	{
		GameObject go = new GameObject("SquadRepresentation");
		SquadRepresentation srp = go.AddComponent<SquadRepresentation>();
		srp.init(army, supportArmy, from, to, padFoward, padSide, layerName, sortingOrder, addCaptain);
		return srp;
	}

	private void init(UnitProfiles army, UnitProfiles supportArmy, Vector2 from, Vector2 to, float padFoward, float padSide, string layerName, int sortingOrder, bool addCaptain)
	{
		animSys = new List<AnimatorSystem>(1);

		this.army = army;
		this.supportArmy = supportArmy;

		this.from = from;
		this.to = to;
		createSquadRepresentation(from, to, padFoward, padSide, layerName, sortingOrder, addCaptain);
	}

	public void update(float dt)
	{
		for (int i = 0; i < animSys.Count; ++i)
		{
			animSys[i].update(dt);
		}
	}

	/// <summary>
	/// Builds a UnitAnimatorSystem for one sprite from the AnimationModel rows named after the unit
	/// plus "_walk" and "_idle". A UnityException for one key is logged and the next key is still
	/// tried; the animator is added in any case and the method returns true.
	/// </summary>
	public bool loadAnimations(UnitModel unitModel, SpriteInfo spInfo, Transform spriteT)
	{
		//-----animation-----------------
		const int k_TOTAL_SPRITES = 8;
		string eName = unitModel.Name;
		UnitAnimatorSystem uas = new UnitAnimatorSystem(spriteT);
		uas.setTransform(spriteT);
		uas.setSpeed(1.0f);
		string[] sortedAnimKeys = { "walk", "idle" };
		
		for(int ii = 0; ii < sortedAnimKeys.Length; ii++)
		{
			try
			{
				AnimationModel char_a1 = BaseModel<AnimationModel>.findByProperty("Name", eName+"_"+sortedAnimKeys[ii]);
				if(sortedAnimKeys[ii] == "attack" || sortedAnimKeys[ii] == "die")
				{
					uas.loadAnimation(char_a1.ExportName, sortedAnimKeys[ii], spInfo, char_a1.Looping, Utils.Orientation.Or_N, k_TOTAL_SPRITES);
					uas.loadAnimation(char_a1.ExportName, sortedAnimKeys[ii], spInfo, char_a1.Looping, Utils.Orientation.Or_NE, k_TOTAL_SPRITES);
					uas.loadAnimation(char_a1.ExportName, sortedAnimKeys[ii], spInfo, char_a1.Looping, Utils.Orientation.Or_E, k_TOTAL_SPRITES);
					uas.loadAnimation(char_a1.ExportName, sortedAnimKeys[ii], spInfo, char_a1.Looping, Utils.Orientation.Or_SE, k_TOTAL_SPRITES);
					uas.loadAnimation(char_a1.ExportName, sortedAnimKeys[ii], spInfo, char_a1.Looping, Utils.Orientation.Or_S, k_TOTAL_SPRITES);
				}
				else if(sortedAnimKeys[ii] == "death"){}
				else
				{
					bool isLevel1ImageExists;
					string name;
					// Strip names join the export name, a direction letter and the unit level: N
					// and NE share the "_n" strip, SE and S share "_s", and E uses "_e".
					name = char_a1.ExportName+"_n_lvl"+unitModel.Level;
					uas.loadAnimation(name, sortedAnimKeys[ii], spInfo, char_a1.Looping, Utils.Orientation.Or_N, k_TOTAL_SPRITES);
					
					name = char_a1.ExportName+"_n_lvl"+unitModel.Level;
					uas.loadAnimation(name, sortedAnimKeys[ii], spInfo, char_a1.Looping, Utils.Orientation.Or_NE, k_TOTAL_SPRITES);
					
					name = char_a1.ExportName+"_e_lvl"+unitModel.Level;
					isLevel1ImageExists = uas.loadAnimation(name, sortedAnimKeys[ii], spInfo, char_a1.Looping, Utils.Orientation.Or_E, k_TOTAL_SPRITES);
					
					name = char_a1.ExportName+"_s_lvl"+unitModel.Level;
					uas.loadAnimation(name, sortedAnimKeys[ii], spInfo, char_a1.Looping, Utils.Orientation.Or_SE, k_TOTAL_SPRITES);
					
					name = char_a1.ExportName+"_s_lvl"+unitModel.Level;
					uas.loadAnimation(name, sortedAnimKeys[ii], spInfo, char_a1.Looping, Utils.Orientation.Or_S, k_TOTAL_SPRITES);
					
					// The starting animation is walk facing east, set only when the east walk
					// strip loaded.
					if(ii == 0 && isLevel1ImageExists)
					{
						uas.setAnim(sortedAnimKeys[0], Utils.Orientation.Or_E);
					}
				}
			}
			catch(UnityException e){    Debug.LogError(e); }
		}
		animSys.Add(uas);
		return true;
	}

	private void createSquadRepresentation(Vector2 from, Vector2 to, float padFoward, float padSide, string layerName, int sortingOrder, bool addCaptain)
	{
		Transform transform_ = base.transform;
		// Army and support army are merged into one profile; with addCaptain, one flag carrier is
		// added.
		UnitProfiles up = UnitProfiles.join(new UnitProfiles[]{army, supportArmy});
		if (addCaptain) up.addUnits(TID.TID_FLAG_CARRIER, 1, 1);
		const int k_MAX_UNITS_PER_COLUMN = 3;
		bool captainAsSingleUnit = false;

		int nPieces = k_MAX_UNITS_PER_COLUMN;

		up.sortByHousingSpace();

		int nRows; //number of rows
		int nUnits = up.getUnitCount();
		int totalRepresentedUnits = 0;
		if(nUnits > 0)
		{
			// Rows hold three sprites, and any non-empty army gets at least one sprite. Example
			// without captain: 8 represented sprites give nRows 2, nUnitsLastRow 2 and frontOffset
			// 0.2.
			totalRepresentedUnits = getTotalUnitsDependingOnMapRepresentation(up);
			totalRepresentedUnits = Mathf.Max(1, totalRepresentedUnits);
		}
		nRows = totalRepresentedUnits / nPieces;
		if (addCaptain)
		{
			nRows += 1;
		}
		int nUnitsLastRow = totalRepresentedUnits % nPieces;


		// Uses the starting row count to shift every sprite forward along dir by 0.1 per row.
		float frontOffset = nRows / 2f * 0.2f;
		int indxUnit = 0;
		Vector2 dir = (to - from).normalized;
		Vector2 perpendicular = new Vector2(-dir.y, dir.x);
		Vector2 padding = new Vector2(padFoward, padSide);
		IIterator it = up.getIterator();
		while(it.hasNext())
		{
			UnitProfiles.UnitP up_ = (UnitProfiles.UnitP) it.next();
			TID tid = up_.tid;
			int count = (int)up_.count;
			int level = up_.level;
			UnitModel um = UnitModel.getByTID(tid, level);
			SpriteInfo spInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo(um.ExportNameBaseTarget);
			// Each sprite stands for up to MapRepresentation units: 10 units with
			// MapRepresentation 4 give 3 sprites.
			int n = Mathf.CeilToInt((float)count / um.MapRepresentation);
			while(n-->0)
			{
				GameObject spriteGo = new GameObject("Sprite");
				Transform sprite = spriteGo.transform;
				SpriteRenderer spriteR = spriteGo.AddComponent<SpriteRenderer>();
				sprite.SetParent(transform_);

				loadAnimations(um, spInfo, sprite);

				spriteR.sortingLayerName = layerName;
				int mod = 0;
				// Index mod 3 picks the slot in a row: 0 is the centre, 1 one side, 2 the other.
				if(indxUnit % k_MAX_UNITS_PER_COLUMN == 1)
				{
					mod = -1;
				}
				if(indxUnit % k_MAX_UNITS_PER_COLUMN == 0)
				{
					mod = 0;
				}
				if(indxUnit % k_MAX_UNITS_PER_COLUMN == 2)
				{
					mod = 1;
				}
				sprite.localPosition = getPosition(nRows, indxUnit, nUnitsLastRow, dir, padding, perpendicular, mod, frontOffset);
				spriteR.sortingOrder = getSortingOrder(dir, indxUnit, nRows, sortingOrder); 
				// The first sprite created with addCaptain gets a row to itself: indxUnit jumps to
				// 2 and then 3, so the next sprite starts the second row.
				if(addCaptain && !captainAsSingleUnit)
				{
					captainAsSingleUnit = true;
					indxUnit = 2;
				}
				indxUnit++;
				// nRows counts rows still to fill and drops each time a row of three is done;
				// getPosition and getSortingOrder see this running value.
				if(indxUnit % k_MAX_UNITS_PER_COLUMN == 0)
				{
					nRows--;
				}
			}
		}
	}

	//----------render logic-----------------
	private Vector2 getPosition(int nRows, int indxUnit, int nUntisLastRow, Vector2 dir, Vector2 padding, Vector2 perpendicular, int mod, float frontOffset)
	{
		const int k_MAX_UNITS_PER_COLUMN = 3;
		// In full rows a sprite sits indxUnit/3 steps of padding.y behind and is shifted sideways
		// by padding.x times mod, so padFoward sets the sideways spacing and padSide the row
		// spacing.
		if(nRows > 0)
		{
			return ((float)(indxUnit / k_MAX_UNITS_PER_COLUMN) * (-dir * padding.y) + (perpendicular * (padding.x * mod))) + (dir * frontOffset);
		}
		// A final row of two is spread evenly: mod 0 becomes 1 and the side offset is halved, so
		// indexes 6 and 7 of 8 sit at +0.5 and -0.5 of padding.x.
		if(nUntisLastRow == 2)
		{
			if(mod == 0) mod = 1;
			return ((float)(indxUnit / k_MAX_UNITS_PER_COLUMN) * (-dir * padding.y) + (perpendicular * (padding.x * mod) * 0.5f)) + (dir * frontOffset);
		}
		return ((float)(indxUnit / k_MAX_UNITS_PER_COLUMN) * (-dir * padding.y) + (perpendicular * (padding.x * mod))) + (dir * frontOffset);
	}
	
	private int getSortingOrder(Vector2 dir, int indxUnit, int nRows, int defaultOrder)
	{
		const int k_MAX_UNITS_PER_COLUMN = 3;
		int sortingOrder = defaultOrder;
		// Rows still to fill weigh more, so when moving upwards (dir.y > 0) front rows get lower
		// orders. Example: dir (0.6, 0.8), nRows 2, default 0 and index 1 give -6 + 2 = -4.
		int startOrderRow = dir.y > 0f ? -1 : 1;
		if(dir.x >= 0f)
		{
			sortingOrder += startOrderRow * nRows * k_MAX_UNITS_PER_COLUMN + ((indxUnit + 1) % k_MAX_UNITS_PER_COLUMN);
		}
		else
		{
			// Facing left, the order within a row changes so mod 0 gets 1, mod 1 gets 0 and mod 2
			// gets 2, against 1, 2 and 0 when facing right.
			switch(indxUnit % k_MAX_UNITS_PER_COLUMN)
			{
				case 0:
					sortingOrder += startOrderRow * nRows * k_MAX_UNITS_PER_COLUMN + 1;
					break;
				case 1:
					sortingOrder +=  startOrderRow * nRows * k_MAX_UNITS_PER_COLUMN;
					break;
				case 2:
					sortingOrder += startOrderRow * nRows * k_MAX_UNITS_PER_COLUMN + 2;
					break;
			}
		}
		return sortingOrder;
	}

	/// <summary>
	/// Applies the same per-profile ceiling as createSquadRepresentation, summed over all profiles.
	/// </summary>
	public int getTotalUnitsDependingOnMapRepresentation(UnitProfiles uph)
	{
		int count = 0;
		IIterator it = uph.getIterator();
		while (it.hasNext())
		{
			UnitProfiles.UnitP up = (UnitProfiles.UnitP)it.next();
			TID tid = up.tid;
			int level = up.level;
			UnitModel um = UnitModel.getByTID(tid, level);
			count += Mathf.CeilToInt((float)up.count / um.MapRepresentation);
		}
		return count;
	}

	public void setAnimation(string animName)
	{
		// The orientation comes from the stored endpoints; setFromAndTo changes them without
		// moving sprites, so a change shows only on the next setAnimation call.
		Utils.Orientation dir = Unit.getOrientation(from, to);
		for (int i = 0; i < animSys.Count; ++i)
		{
			UnitAnimatorSystem uas = (UnitAnimatorSystem)animSys[i];
			uas.setAnim(animName, dir, 0);
		}
		applyRndStartAnimOffset();
	}

	private void applyRndStartAnimOffset()
	{
		for (int i = 0; i < animSys.Count; ++i)
		{
			animSys[i].rndStartStateTime(2f);
		}
	}

	public void setFromAndTo(Vector2 from, Vector2 to)
	{
		this.from = from;
		this.to = to;
	}

	void OnDestroy()
	{
		// Animators are not finalized during a StartGameFlow reload or while the app quits.
		if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
		{
			return;
		}
		finalize();
	}

	public UnitProfiles getArmy()
	{
		return army;
	}
	
	public UnitProfiles getSupportArmy()
	{
		return supportArmy;
	}

	public Vector2 getFrom()
	{
		return from;
	}
	
	public Vector2 getTo()
	{
		return to;
	}
	
	private void finalize()
	{
		for(int i = 0; i < animSys.Count; ++i)
		{
			animSys[i].finalize();
		}
	}
}
