// Stand-in for the Helpshift support SDK: no support service; showing FAQs or a conversation is only logged.
using System.Collections.Generic;

namespace Helpshift
{
	public class HelpshiftSdk
	{
		private static HelpshiftSdk sInstance;

		public static HelpshiftSdk getInstance()
		{
			return sInstance ?? (sInstance = new HelpshiftSdk());
		}

		private Dictionary<string, object> metaData = new Dictionary<string, object>();

		public void install(string apiKey, string domainName, string appId, Dictionary<string, object> config)
		{
			UnityEngine.Debug.Log("Helpshift install " + domainName + " " + appId);
		}

		// No support service answers, so the delegates never get a callback.
		public void registerDelegates()
		{
		}

		// There are never unread messages.
		public int getNotificationCount(bool isAsync)
		{
			return 0;
		}

		public void showFAQs()
		{
			UnityEngine.Debug.Log("Helpshift showFAQs");
		}

		public void showConversation()
		{
			UnityEngine.Debug.Log("Helpshift showConversation (" + metaData.Count + " metadata fields)");
		}

		public void updateMetaData(Dictionary<string, object> metaData)
		{
			this.metaData = metaData;
		}
	}
}
