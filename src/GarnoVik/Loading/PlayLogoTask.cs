/*
 * Waits through StartGameFlow.waitThenCallFunc with a zero delay, then becomes ReadyToComplete. It
 * has no dependencies and passes null to the base constructor.
 */
using UnityEngine;

namespace GarnoVik.Loading {
public class PlayLogoTask : Task {

	public PlayLogoTask() : base(TaskState.PlayLogoScene, null) {
	}

	public override void execute() {
		state = State.Doing;
		SingletonMono<StartGameFlow>.Instance.waitThenCallFunc(0f, logoEnd);
	}

	public override void executeComplete() {
		state = State.Completed;
	}

	private void logoEnd() {
		state = State.ReadyToComplete;
	}
}
}
