/*
 * Implements an in-game entity inspector. The toggle key shows or hides it, and while it is shown
 * a left click picks the unit or building nearest to the click point. Update then keeps the
 * selection sprites on the entity and its target, and refreshes a text label from the entity's
 * ToString at most once every updateFreq seconds. The onlyDefUnits, onlyAttUnits and onlyBuildings
 * flags choose which lists are searched. isTestingSingle and isTestingEntity expose the shown
 * state and the current selection to DebugConstants.drawIt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

public class DebugEntityStates : SingletonMono<DebugEntityStates>
{
	public 		KeyCode 		toggleKey 					= KeyCode.B;
	private 	Rect 			titleBarRect 				= new Rect (0, 0, 10000, 20);
	private 	GUIContent 		collapseLabel 				= new GUIContent ("Collapse", "Hide repeated messages.");
	const 		int 			margin 						= 20;
	private 	string 			label 						= "";
	/// <summary>
	/// Seconds between label refreshes: Update counts updateFreqCount down by frame time and resets
	/// it to this value once it reaches zero or below.
	/// </summary>
	private		float 			updateFreq 					= 0.2f;
	private 	Vector2  		scrollPosition;
	public 		bool 			show 						= false;
	public 		bool 			collapse;
	public 		Transform 		selectionSprite;
	public 		Transform 		selectionTargetSprite;
	private 	BaseGameEntity 	baseGameEntity 				= null;
	public 		bool 			onlyAttUnits 				= false;
	public 		bool 			onlyDefUnits 				= false;
	public 		bool 			onlyBuildings 				= false;
	private 	float 			updateFreqCount 			= 0;
	public 		bool 			selectedAnyInThisTouch 		= false;
	                           	
	public GUIStyle myBox;

	public override void Awake()
	{
	    // Does not call base.Awake; Unity destroys this component's GameObject at the end of the
	    // current frame.
	    Destroy(gameObject);
	}
	
	private void Start () 
	{

	}
	
	private void Update ()
	{
		if (Input.GetKeyDown (toggleKey)) 
		{
			show = !show;
		}
		
		// While hidden, no selection, sprite or label update takes place, and the countdown
		// pauses.
		if(!show) return;
		
		if(Input.GetMouseButtonDown(0))
		{
			selectedAnyInThisTouch = false;
			scanForSelection();
		}
		
		// Counts down on every shown frame even with nothing selected, so a newly selected entity
		// usually gets its label refreshed on its first frame.
		updateFreqCount -= Time.deltaTime;		
	
		// Update Sprite selection
		if(baseGameEntity != null)
		{			
			if(baseGameEntity is BattleMapGameEntity)
			{
				BattleMapGameEntity localBaseGameEntity = (BattleMapGameEntity) baseGameEntity;
				selectionSprite.transform.position = localBaseGameEntity.getCenter();

				try {

					if(localBaseGameEntity.getTargetSys().isTargetPresent())
					{
						selectionTargetSprite.transform.position = localBaseGameEntity.getTargetSys().getTarget().getCenter();
					}
					else
					{
						// Moves the target sprite to (-100,-100) when the entity has no target.
						selectionTargetSprite.transform.position = new Vector3(-100,-100);
					}
                }
                catch (UnityException e)
                {
                    Debug.Log("catch " + e.ToString());
                }

            }
			else
			{
				// For entities that are not BattleMapGameEntity, only the target sprite moves, to
				// the entity's position; selectionSprite stays where it was.
				selectionTargetSprite.transform.position = baseGameEntity.getPos();
			}
			
			// Update String
            if (updateFreqCount <= 0)
            {
                updateFreqCount = updateFreq;
				label = baseGameEntity.ToString();
            }
		}
	}
	
	/// <summary>
	/// Clears the selection, converts the mouse position to world space with the main camera, and
	/// keeps the closest center across the enabled lists by squared distance. A minimum above 1.5
	/// squared units, about 1.22 world units, discards the pick: a center 1.0 away gives 1.0 and is
	/// kept, while one 1.3 away gives 1.69 and is dropped. With all three only-flags false, nothing
	/// is searched and the selection stays null.
	/// </summary>
	private void scanForSelection ()
	{
		// De seleccionar para comprobar que sigue cerca
		baseGameEntity = null;
		
		Vector2 positionInMap = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		bool foundPos = false;
		float minDist = float.MaxValue;
		
		if(onlyDefUnits)
		{
			IList<Unit> newUnits = SingletonMono<BattleMap>.Instance.getDefenderTeam().getUnits();
			for(int i = 0; i < newUnits.Count && !foundPos; i++)
			{
				float curDist = newUnits[i].getCenter().distanceSq(positionInMap);
                if(curDist < minDist)
				{
					minDist = curDist;
					baseGameEntity = newUnits[i];
				}
			}
		}
		
		if(onlyAttUnits)
		{
			IList<Unit> newUnits = SingletonMono<BattleMap>.Instance.getAttackerTeam().getUnits();
			for(int i = 0; i < newUnits.Count && !foundPos; i++)
			{
				float curDist = newUnits[i].getCenter().distanceSq(positionInMap);
                if (curDist < minDist)
				{
					minDist = curDist;
					baseGameEntity = newUnits[i];
				}
			}
		}
		
		if(onlyBuildings)
		{
			IList<Building> newBuildings = SingletonMono<BattleMap>.Instance.getAllBuidings();
			for(int i = 0; i < newBuildings.Count && !foundPos; i++)
			{
				float curDist = newBuildings[i].getCenter().distanceSq(positionInMap);
                if (curDist < minDist)
				{
					minDist = curDist;
					baseGameEntity = newBuildings[i];
				}
			}
		}


        if (minDist > 1.5f)
        {
            baseGameEntity = null;
        }


		foundPos = (baseGameEntity != null);
		

		// Records whether this click selected anything.
		selectedAnyInThisTouch = foundPos;
	}
	
	/// <summary>
	/// Window body that draws a fixed 700 by 700 box, the current label inside a scroll view, and
	/// the collapse toggle.
	/// </summary>
	private void ConsoleWindow (int windowID)
	{
		Rect fooBox = new Rect(0,0,700,700);
		GUI.Box(fooBox, "Hi there", myBox);
		
		scrollPosition = GUILayout.BeginScrollView (scrollPosition);
		GUILayout.Label (label);
		GUILayout.EndScrollView ();
	
		// We show "Collapse" for the messages
		collapse = GUILayout.Toggle (collapse, collapseLabel, GUILayout.ExpandWidth (false));

		// Always leave this as the last line in the window function.
		// Otherwise other windows that are on top of this one will not receive 
		// input in the area that overlaps them.
		GUI.DragWindow (titleBarRect);
	}
	
	public void setBuilding (Building b)
	{
	}
	
	/// <summary>
	/// Sets a public property by name through reflection, and does nothing when no such property
	/// exists or it has no setter.
	/// </summary>
	static void PropertySet (object p, string propName, object value)
	{
		System.Type type = p.GetType ();
		PropertyInfo info = type.GetProperty (propName);
		if (info == null)
			return;
		if (!info.CanWrite)
			return;
		info.SetValue (p, value, null);
	}
	
	/// <summary>
	/// Has the same effect by scanning every public property, so any writable property named
	/// propName gets set.
	/// </summary>
	static void PropertySetLooping (object p, string propName, object value)
	{
		System.Type type = p.GetType ();
		foreach (PropertyInfo info in type.GetProperties()) {
			if (info.Name == propName && info.CanWrite)
				info.SetValue (p, value, null);
		}
	}
	
	/// <summary>
	/// Appends one "name: value" line for each field that GetFields returns for p's runtime type
	/// with instance, static, public and non-public flags. Returns the builder's entire text,
	/// including anything it held before the call.
	/// </summary>
	static string PropertyGetLooping (StringBuilder sb, object p)
	{
		
		BindingFlags bindingFlags =  BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

		FieldInfo[] someFieldInfo = p.GetType().GetFields(bindingFlags);
			
		for(int x=0;x <someFieldInfo.Length ; x++)
		{
			sb.Append(someFieldInfo[x].Name).Append(": ").Append(someFieldInfo[x].GetValue(p)).AppendLine();    
				
		}
		
		return sb.ToString ();
	}
	
	public bool isTestingEntity(BaseGameEntity entity)
	{
		// True only while the inspector is shown and entity is the current selection; a null
		// entity matches when nothing is selected.
		return show && baseGameEntity == entity;
	}
	
	public bool isTestingSingle()
	{
		return show;
	}
}
