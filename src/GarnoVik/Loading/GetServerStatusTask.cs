/*
 * Asks the server for its status. On success it syncs the global clock to server time, then checks
 * first for a maintenance break and then for a version mismatch. Either check blocks loading with
 * a modal that reloads the game; the update modal also opens the store page. Otherwise it records
 * the big-map version and whether the templates must be downloaded. A service-unavailable failure
 * shows the maintenance modal, and other failures flag a connection error.
 */
using Warlanders.Networking;

namespace GarnoVik.Loading {
public class GetServerStatusTask : DownloadTask {
	

	public GetServerStatusTask(params Task[] taskDependences) : base (TaskState.ServerStatusCheck, taskDependences) {
	}

	public override void execute() {
		state = State.Doing;
		clientAction = Client.getServerStatus(onActionComplete);
		trackDownloadProgress();
	}
	
	private void onActionComplete(ClientAction ca) {
		clientAction = ca;
		state = State.ReadyToComplete;
	}

	public override void executeComplete() {
		if (clientAction.success())
		{
			GetServerStatus gss = (GetServerStatus)clientAction;
			SemanticVersion serverVer = new SemanticVersion(gss.getGameVersion());
			int verCompare = serverVer.CompareTo(new SemanticVersion(Constants.gameVersion));
			// The clock is started before the maintenance check, so the remaining time on the next
			// line is measured against server time.
			SingletonMono<GlobalTimePlanner>.Instance.startWithServerTimeSec(gss.getServerTimeSec());
			float maintenanceRemainingTime = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(gss.getServerMaintenanceCT());
			if (maintenanceRemainingTime > 0)
			{
				state = State.Fail;
				// Remaining seconds become whole minutes, rounded up. For example, 90 s gives 1.5,
				// which rounds to 2, and 30 s gives 1.
				int breakMinutes = UnityEngine.Mathf.CeilToInt(maintenanceRemainingTime / 60);
				breakMinutes = breakMinutes == 0 ? 1 : breakMinutes;
				string title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_MAINTENANCE_BREAK_TITLE_TEXT);
				string body = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_MAINTENANCE_BREAK_BODY_TEXT, 
				                                                new System.Collections.Generic.KeyValuePair<string, string>("<count>", breakMinutes.ToString()));
				string button = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_MAINTENANCE_BREAK_BTN_TEXT);
				SingletonMono<ModalPanel>.Instance.Choice(title, body, button, () => SingletonMono<StartGameFlow>.Instance.reload(), false);
			}
			else if (verCompare != 0)
			{
				state = State.Fail;
				string title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_UPDATE_TITLE_TEXT);
				string body = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_UPDATE_BODY_TEXT);
				string button = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_UPDATE_BTN_TEXT);
				SingletonMono<ModalPanel>.Instance.Choice(title, body, button, () =>
				{
					UnityEngine.Application.OpenURL("market://details?id=com.example.warlanders");
					SingletonMono<StartGameFlow>.Instance.reload();
				}, false);
			}
			else
			{
				SingletonMono<StartGameFlow>.Instance.bmVersion = gss.getBigMapVersion();
				// Templates are downloaded only when the locally stored version differs from the
				// server's. DownloadBigMapTmplTask reads both of these fields.
				SingletonMono<StartGameFlow>.Instance.downloadBigMapTmpls = !new BigMapTmplLoader().isEqualVersion(SingletonMono<StartGameFlow>.Instance.bmVersion);
				state = State.Completed;
			}
		}
		else
		{
			state = State.Fail;
			if (clientAction.serviceUnavailable())
			{
				string title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_MAINTENANCE_BREAK_TITLE_TEXT);
				string body = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_MAINTENANCE_BREAK_BODY_TEXT,
				                                                new System.Collections.Generic.KeyValuePair<string, string>("<count>", "0.5"));
				string button = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_MAINTENANCE_BREAK_BTN_TEXT);
				SingletonMono<ModalPanel>.Instance.Choice(title, body, button, () => SingletonMono<StartGameFlow>.Instance.reload(), false);
			}
			else
			{
				Client.NetworkStatus.setState(GameClientStatus.State.connectionError);
			}
		}
	}
}
}
