/*
 * Logs in through Client and, when the reply arrives, sorts its outcome. Success completes the
 * task. Not-found shows a modal whose button wipes save data and reloads. A ban shows a notice
 * chosen by the message ID in the response, and any other failure flags a connection error.
 */
using System.Collections.Generic;
using Warlanders.Networking;
using SimpleJSON;

namespace GarnoVik.Loading {
public class LoginTask : Task {

	private ClientAction clientAction;

	public LoginTask(params Task[] taskDependences) : base (TaskState.Login, taskDependences) {
	}

	public override void execute()
	{
		state = State.Doing;
		Client.login(onActionComplete);
	}
	
	private void onActionComplete(ClientAction ca)
	{
		clientAction = ca;
		state = State.ReadyToComplete;
	}
	
	public override void executeComplete()
	{
		if (!clientAction.success())
		{
			state = State.Fail;
			if (clientAction.notFound())
			{
				string title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_USER_NOT_FOUND_TITLE_TEXT);
				string body = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_USER_NOT_FOUND_BODY_TEXT);
				string button = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_USER_NOT_FOUND_BTN_TEXT);
				SingletonMono<ModalPanel>.Instance.Choice(title, body, button, () => OnConnectTryAgain(), false);
			}
			else if (clientAction.userBanned())
			{
				string title = null;
				string body = null;
				string button = null;
				JSONNode banParams = clientAction.getResponse();
				// The response's "t" field holds the ban message ID. Only the offensive-language
				// ban is handled; any other ID throws NotImplementedException.
				TID banMsgId = (TID)banParams["t"].AsInt;
				switch (banMsgId)
				{
					case TID.TID_NOTIFICATION_BAN_OFFENSIVE_LAN:
						int banStamp = banParams["ct"].AsInt;
						int count = banParams["c"].AsInt;
						// remainingTimeSec gives the time left until the "ct" stamp, and "c" is
						// shown in the text as the count.
						float remainingTimeSec = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(banStamp);
						if (remainingTimeSec > 0)
						{
							// Seconds become whole days, rounded up. For example, 90000 s / 86400
							// ≈ 1.04, which gives 2 days.
							int days = UnityEngine.Mathf.CeilToInt(remainingTimeSec / (60 * 60 * 24));
							var daysPairName = new KeyValuePair<string, string>("<number>", days.ToString());
							var countPairName = new KeyValuePair<string, string>("<count>", count.ToString());
							body = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_BAN_OFFENSIVE_LAN_BODY_TEXT, daysPairName, countPairName);
						}
						// If the remaining time is zero or less, body stays null and is passed to
						// the modal that way.
						title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_BAN_OFFENSIVE_LAN_TITLE_TEXT);
						button = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_BAN_OFFENSIVE_LAN_BTN_TEXT);
						SingletonMono<ModalPanel>.Instance.Choice(title, body, button, () => SingletonMono<StartGameFlow>.Instance.reload(), false);
						break;
					default:
						throw new System.NotImplementedException("The type of ban notification is not implemented: " + banMsgId);
				}
			}
			else
			{
				Client.NetworkStatus.setState(GameClientStatus.State.connectionError);
			}
		}
		else
		{
			state = State.Completed;
		}
	}

	/// <summary>
	/// Clearing every saved value before the reload means the next start runs without stored data.
	/// </summary>
	private void OnConnectTryAgain()
	{
		Singleton<SaveSys>.Instance.deleteAll();
		SingletonMono<StartGameFlow>.Instance.reload();
	}
}
}
