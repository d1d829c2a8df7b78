namespace GarnoVik.Loading
{
	/// <summary>
	/// Ids of the start-up tasks, in the order the start-up flow runs them.
	/// </summary>
	public enum TaskState
	{
		Empty,
		PlayLogoScene,
		LoadLoadScene,
		LoadPreDebug,
		DebugConsole,
		LoadAssets,
		LoadCSVAssets,
		LoadSpecialCredential,
		GetDomain,
		ServerStatusCheck,
		DecideToSignUpOrLoging,
		SignUp,
		Login,
		SetupSocket,
		DownloadSaveSys,
		LoadSaveSysState,
		DownloadBigMapTmpl,
		DownloadPlayerGameState,
		LoadPlayerGameState,
		UpdateNodeProps,
		DownLoadMovesAndTurnMovesOnTask,
		LoadScenes,
		CheckTutorial,
		SaveTutorialDebug,
		LoadPostDebug,
		UnLoadLoadScene
	}
}
