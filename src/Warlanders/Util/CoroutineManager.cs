using System.Collections;
using UnityEngine;

namespace Warlanders.Util
{
	/// <summary>
	/// Runs coroutines for plain classes on a hidden object that outlives scene loads.
	/// </summary>
	public class CoroutineManager : MonoBehaviour
	{
		private static CoroutineManager instance;

		public static Coroutine StartRoutine(IEnumerator routine)
		{
			if (instance == null)
			{
				GameObject go = new GameObject("CoroutineManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<CoroutineManager>();
			}
			return instance.StartCoroutine(routine);
		}
	}
}
