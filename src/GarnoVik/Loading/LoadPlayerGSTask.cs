
/*
 * Asks the game's SceneManager to load the main player's game state. It becomes ReadyToComplete
 * when the battle-map-loaded event fires, and the handler unsubscribes itself.
 */
namespace GarnoVik.Loading {
public class LoadPlayerGSTask : Task {

	public LoadPlayerGSTask(params Task[] taskDependences) : base (TaskState.LoadPlayerGameState, taskDependences) {
	}

	public override void execute() {
		state = State.Doing;
		// The handler is subscribed before the load call, so an event raised during that call is
		// not missed.
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onActionComplete;
		SingletonMono<SceneManager>.Instance.loadMainPlayerGameState();
	}

	private void onActionComplete() {
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onActionComplete;
		state = State.ReadyToComplete;
	}

	public override void executeComplete()
	{
		state = State.Completed;
	}
}
}
