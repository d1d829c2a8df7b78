
/*
 * Task with no work: execute sets ReadyToComplete, and executeComplete sets Completed.
 */
namespace GarnoVik.Loading {
public class SaveTutorialDebug : Task {
	public SaveTutorialDebug(params Task[] taskDependences) : base (TaskState.SaveTutorialDebug, taskDependences) {
	}
	
	public override void execute() {
		state = State.ReadyToComplete;
	}

	public override void executeComplete() {
		state = State.Completed;
	}
}
}
