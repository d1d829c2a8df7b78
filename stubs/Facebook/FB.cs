// Stand-in for the Facebook SDK's FB: nobody is logged in; app events are only written to the log.
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	public static class FB
	{
		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			string args = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
			UnityEngine.Debug.Log("FB.LogAppEvent " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + " {" + args + "}");
		}
	}
}
