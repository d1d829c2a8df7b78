/*
 * Gets the big-map template text either by downloading it, when StartGameFlow.downloadBigMapTmpls
 * is set, or from local storage. It then builds grids from the text and hands them to BigMap. A
 * downloaded template is saved under StartGameFlow.bmVersion. A failed download or a failed save
 * sets Fail and shows a modal whose button reloads the game.
 */
using Warlanders.Networking;

namespace GarnoVik.Loading {
public class DownloadBigMapTmplTask : DownloadTask {
	public DownloadBigMapTmplTask(params Task[] taskDependences) : base (TaskState.DownloadBigMapTmpl, taskDependences) {
	}

	public override void execute() {
		if (SingletonMono<StartGameFlow>.Instance.downloadBigMapTmpls)
		{
			state = State.Doing;
			clientAction = Client.downloadBigMapTmpl(onActionComplete);
			trackDownloadProgress();
		}
		else
		{
			// No download is needed, so executeComplete reads the stored template instead.
			state = State.ReadyToComplete;
		}
	}
	
	private void onActionComplete(ClientAction ca) {
		this.clientAction = ca;
		state = State.ReadyToComplete;
	}

	public override void executeComplete() {
		state = State.Completed;
		BigMapTmplLoader loader = new BigMapTmplLoader();
		string bigMapTmpl = null;
		if (SingletonMono<StartGameFlow>.Instance.downloadBigMapTmpls)
		{
			if (clientAction.success())
			{
				bigMapTmpl = clientAction.getResponseStr();
				bool saveResult = loader.saveBigMapTmplToPPref(SingletonMono<StartGameFlow>.Instance.bmVersion, bigMapTmpl);
				if (!saveResult)
				{
					state = State.Fail;
					string title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SAVE_FILES_FAIL_TITLE_TEXT);
					string body = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SAVE_FILES_FAIL_BODY_TEXT);
					string button = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SAVE_FILES_FAIL_BTN_TEXT);
					SingletonMono<ModalPanel>.Instance.Choice(title, body, button, () => SingletonMono<StartGameFlow>.Instance.reload(), false);
					return;
				}
			}
			else
			{
				state = State.Fail;
				string title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_DOWNLOAD_FILES_FAIL_TITLE_TEXT);
				string body = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_DOWNLOAD_FILES_FAIL_BODY_TEXT);
				string button = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_DOWNLOAD_FILES_FAIL_BTN_TEXT);
				SingletonMono<ModalPanel>.Instance.Choice(title, body, button, () => SingletonMono<StartGameFlow>.Instance.reload(), false);	
			}
		}
		else
		{
			bigMapTmpl = loader.getBigMapTmplFromPPref();
		}

		// Grids are built only when nothing failed, from either the downloaded or the stored text.
		if (state != State.Fail)
		{
			Grid[] bigMapTmpls = loader.loadBigMapTmpls(bigMapTmpl);
			// Sector templates come from the first big-map grid, so the loader must return at
			// least one grid.
			Grid[] sectorTmpls = loader.loadSectorTmpls(bigMapTmpls[0]);
			SingletonMono<BigMap>.Instance.setup(bigMapTmpls, sectorTmpls);
		}
	}
}
}
