/// <summary>
/// Reacts only to single-touch releases that are not part of a camera pan or a building drag; began
/// and moved never claim the touch. A raycast on the Caravan layer from the mouse position hands
/// the hit caravan to the main player's caravan manager. Otherwise the manager is asked whether any
/// caravan lies near the touch's world point, and it is given _distanceToDetect squared. The
/// release returns true when a caravan was clicked.
/// </summary>
public class TouchOnCaravan : TouchDelegate {
		
	public float _distanceToDetect;
	
	public override bool onTouchBegan (TouchData[] touch, TouchController.TouchState state, int numberTouches)
	{
		return false;
	}
	
	public override bool onTouchMoved (TouchData[] touch, TouchController.TouchState state, int numberTouches)
	{		
		return false;
	}
	
	public override bool onTouchReleased (TouchData[] touch, TouchController.TouchState state, int numberTouches)
	{				
        bool feedback = false;
		if (numberTouches == 1 && state != TouchController.TouchState.MOVING && state != TouchController.TouchState.MOVING_BUILDING) {
			UnityEngine.Ray		 ray = UnityEngine.Camera.main.ScreenPointToRay (UnityEngine.Input.mousePosition);
			
			UnityEngine.RaycastHit2D hit = UnityEngine.Physics2D.Raycast (ray.origin, ray.direction, 20f, 1 << UnityEngine.LayerMask.NameToLayer ("Caravan"));           
			if (hit.collider != null) {
				Caravan check = hit.transform.GetComponentInParent<Caravan> ();
				
				Singleton<DataPersistent>.Instance.getMainPlayer ().getCaravanM ().clickInCaravan (check);
				
				feedback = true;
			} else {
				UnityEngine.Vector3 touchWorldPos = UnityEngine.Camera.main.ScreenToWorldPoint (touch [0].position);
				
				if (Singleton<DataPersistent>.Instance.getMainPlayer ().getCaravanM () != null) {
					feedback = Singleton<DataPersistent>.Instance.getMainPlayer ().getCaravanM ().clickInAnyCaravan (touchWorldPos, _distanceToDetect * _distanceToDetect);
				}
			}
		}
		
		return feedback;
	}
}
