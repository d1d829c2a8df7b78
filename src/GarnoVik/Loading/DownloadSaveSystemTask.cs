/*
 * Fetches save-system values with the saveSysGet command and, on success, loads them into SaveSys
 * before completing. On failure the task fails. Only an internal server error also flags a
 * connection error; other failures just leave the task in Fail.
 */
using Warlanders.Networking;

namespace GarnoVik.Loading {
using SimpleJSON;

public class DownloadSaveSystemTask : DownloadTask {

	public DownloadSaveSystemTask(params Task[] taskDependences) : base (TaskState.DownloadSaveSys, taskDependences) {
	}

	public override void execute() {
		state = State.Doing;

		clientAction = Client.sendCmd(CMD.saveSysGet, onActionComplete);
		trackDownloadProgress();
	}

	private void onActionComplete(ClientAction ca) {
		this.clientAction = ca;
		state = State.ReadyToComplete;
	}

	public override void executeComplete()
	{
		if (clientAction.success())
		{
			Singleton<SaveSys>.Instance.setValuesFromServer(clientAction.getResponse());
			state = State.Completed;
		}
		else
		{
			state = State.Fail;
			if (clientAction.internalServerError())
			{
				Client.NetworkStatus.setState(GameClientStatus.State.connectionError);
			}
		}
	}
}
}
