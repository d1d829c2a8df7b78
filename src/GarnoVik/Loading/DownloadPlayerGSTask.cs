/*
 * Requests the player's game state from the server and, when the reply arrives, sorts its outcome.
 * Success completes the task. Not-found or internal-server-error shows a modal whose button wipes
 * all save data and reloads. Any other failure sets the client's network status to connection
 * error.
 */
using Warlanders.Networking;
using SimpleJSON;

namespace GarnoVik.Loading {
public class DownloadPlayerGSTask : DownloadTask {

	public DownloadPlayerGSTask(params Task[] taskDependences) : base (TaskState.DownloadPlayerGameState, taskDependences) {
	}

	public override void execute() {
		state = State.Doing;

		clientAction = Client.sendCmd(CMD.GetPlayerGameState, CMDExtensions.saredObjCMD, onActionComplete, string.Empty);
		trackDownloadProgress();
	}

	private void onActionComplete(ClientAction ca) {
		this.clientAction = ca;
		state = State.ReadyToComplete;
	}

	public override void executeComplete()
	{
		if (!clientAction.success())
		{
			state = State.Fail;
			if (clientAction.notFound() || clientAction.internalServerError())
			{
				string title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_USER_NOT_FOUND_TITLE_TEXT);
				string body = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_USER_NOT_FOUND_BODY_TEXT);
				string button = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_USER_NOT_FOUND_BTN_TEXT);
				SingletonMono<ModalPanel>.Instance.Choice(title, body, button, () => OnConnectTryAgain(), false);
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
	/// Clearing every saved value before the reload means the next start runs without any stored
	/// local data.
	/// </summary>
	private void OnConnectTryAgain()
	{
		Singleton<SaveSys>.Instance.deleteAll();
		SingletonMono<StartGameFlow>.Instance.reload();
	}
}
}
