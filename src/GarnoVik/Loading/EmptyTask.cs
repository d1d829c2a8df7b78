
/*
 * Task with no work: execute sets ReadyToComplete at once, and executeComplete sets Completed.
 */
namespace GarnoVik.Loading {
public class EmptyTask : Task {
	public EmptyTask(params Task[] taskDependences) : base (TaskState.Empty, taskDependences) {
	}

	public override void execute() {
		state = State.ReadyToComplete;
	}

	public override void executeComplete() {
		state = State.Completed;
	}
}
}
