/*
 * Starts social-platform authentication and becomes ReadyToComplete in the same call, without
 * waiting for the authentication result.
 */
using Facebook.Unity;
using UnityEngine;

namespace GarnoVik.Loading {
public class LoadSpecialCredentials : Task {
	public LoadSpecialCredentials(params Task[] taskDependences) : base (TaskState.LoadSpecialCredential, taskDependences) {
	}
	
	public override void execute() {
		SingletonMono<SocialPlatform>.Instance.Authenticate();
		state = State.ReadyToComplete;
	}

	public override void executeComplete() {
		state = State.Completed;
	}
}
}
