
/*
 * Task with no work of its own: execute passes through Doing straight to ReadyToComplete, then
 * executeComplete sets Completed.
 */
namespace GarnoVik.Loading {
public class LoadSaveSysTask : Task {

	public LoadSaveSysTask(params Task[] taskDependences) : base (TaskState.LoadSaveSysState, taskDependences) {
	}

	public override void execute() {
		state = State.Doing;

		state = State.ReadyToComplete;
	}

	public override void executeComplete()
	{
		state = State.Completed;
	}
}
}
