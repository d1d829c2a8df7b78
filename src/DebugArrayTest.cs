/*
 * Demonstrates that an array returned from a method is the same object: ten seconds after Start,
 * test changes element 0 through getArray's result, and both its own log and showArray then print
 * 8 first.
 */
using UnityEngine;

public class DebugArrayTest : MonoBehaviour {

	int[] array;

	public DebugArrayTest () {	}

	// Use this for initialization
	void Start () 
	{
		array = new int[]{1,2,3,4,5,6,7,8,9,10};
		
		Invoke("test", 10f);
	}
	
	public int[] getArray ()
	{
		return array;
	}

	public void showArray () 
	{
		string outputTxt = string.Empty;
		for(int i = 0; i < array.Length; i++)
		{
			outputTxt += array[i].ToString() + ",";
		}
		Debug.Log(outputTxt);
	}

	public void test ()
	{
		int[] localArray = getArray ();

		localArray[0] = 8;

		string outputTxt = string.Empty;
		for(int i = 0; i < localArray.Length; i++)
		{
			outputTxt += localArray[i].ToString() + ",";
		}
		Debug.Log(outputTxt);

		showArray ();
	}
}
