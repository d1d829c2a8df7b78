/*
 * Runs a fixed test of the user-data and lock endpoints on a test server when the scene starts,
 * and logs each response. Each request coroutine is awaited with yield return StartCoroutine, so
 * requests run one after another and each step sees the server state left by the one before.
 */
using System.Collections;
using UnityEngine;

public class TestCalls : MonoBehaviour 
{
	/// <summary>
	/// Base path that each request adds a script name to.
	/// </summary>
	string rootUrl = "http://192.168.0.139/server/";

	void Start() 
	{
		StartCoroutine(TestApi());
	}
	
	void Update() 
	{
	}

	IEnumerator TestApi()
	{
		// User 2 is written twice and read back after each write, so the log shows whether the
		// second value replaced the first.
		yield return StartCoroutine(SetUserData(2,"content 1"));
		yield return StartCoroutine(GetUserData(2));
		
		yield return StartCoroutine(SetUserData(2,"new content 1"));
		yield return StartCoroutine(GetUserData(2));
		
		for(int i = 3 ;i < 10 ; ++i)
		{
			yield return StartCoroutine(SetUserData(i,"content "+i));
		}
		
		for(int i = 2 ;i < 10 ; ++i)
		{
			yield return StartCoroutine(UnlockUser(i));
		}
		
		Debug.Log("Expecting 2 3 4 5 6 7 8 9");
		yield return StartCoroutine(GetUnlockedUsers());
		
		// Locks the even ids 2, 4, 6 and 8, which leaves 3, 5, 7 and 9 unlocked.
		for(int i = 2 ;i < 10 ; i+=2)
		{
			yield return StartCoroutine(LockUser(i));
		}
		
		Debug.Log("Expecting 3 5 7 9");
		yield return StartCoroutine(GetUnlockedUsers());
		
		// Unlocks 6 and 8 again, so the unlocked set becomes 3, 5, 6, 7, 8 and 9.
		for(int i = 6 ;i < 10 ; i+=2)
		{
			yield return StartCoroutine(UnlockUser(i));
		}
		
		Debug.Log("Expecting 3 5 6 7 8 9");
		yield return StartCoroutine(GetUnlockedUsers());
	}

	IEnumerator SetUserData(int userId, string data)
	{
		WWWForm form = new WWWForm();
		form.AddField("userId", userId);
		form.AddField("data", data);
		// Passing a WWWForm makes this a POST. GetUnlockedUsers passes no form, so it sends a GET.
		WWW www = new WWW (rootUrl + "set_user_data.php",form);
		yield return www;
		
		// A successful response is ignored. Only a non-empty error is logged, as a warning.
		if( string.IsNullOrEmpty(www.error) )
		{
		}
		else
		{
			Debug.LogWarning(www.error);
		}
	}
	
	IEnumerator GetUserData(int userId)
	{
		WWWForm form = new WWWForm();
		form.AddField("userId", userId);
		WWW www = new WWW (rootUrl + "get_user_data.php",form);
		yield return www;
		
		if( string.IsNullOrEmpty(www.error) )
		{
			Debug.Log("Good: "+www.text);
		}
		else
		{
			Debug.LogWarning(www.error);
		}
	}
	
	IEnumerator LockUser(int userId)
	{
		WWWForm form = new WWWForm();
		form.AddField("userId", userId);
		WWW www = new WWW (rootUrl + "lock_user.php",form);
		yield return www;
		
		if( string.IsNullOrEmpty(www.error) )
		{
		}
		else
		{
			Debug.LogWarning(www.error);
		}
	}
	IEnumerator UnlockUser(int userId)
	{
		WWWForm form = new WWWForm();
		form.AddField("userId", userId);
		WWW www = new WWW (rootUrl + "unlock_user.php",form);
		yield return www;
		
		if( string.IsNullOrEmpty(www.error) )
		{
		}
		else
		{
			Debug.LogWarning(www.error);
		}
	}
	
	IEnumerator GetUnlockedUsers()
	{
		WWW www = new WWW (rootUrl + "get_unlocked_users.php");
		yield return www;
		
		if( string.IsNullOrEmpty(www.error) )
		{
			Debug.Log("Good: "+www.text);
		}
		else
		{
			Debug.LogWarning(www.error);
		}
	}
}
