/*
 * Sets StartGameFlow.hasToSignUp to false only when the social platform reports a successful
 * authentication and a set user, and to true otherwise. It then becomes ReadyToComplete in the
 * same call, with no Doing phase.
 */
namespace GarnoVik.Loading {
public class DecideToSignUpOrLogingTask : Task {
	
	public DecideToSignUpOrLogingTask(params Task[] taskDependences) : base (TaskState.DecideToSignUpOrLoging, taskDependences) {
	}
	
	public override void execute()
	{
		if (SingletonMono<SocialPlatform>.Instance.IsAuthenticatedSuccess() && SingletonMono<SocialPlatform>.Instance.GetUserSocial().IsSet())
		{
			SingletonMono<StartGameFlow>.Instance.hasToSignUp = false;
		}
		else
		{
			SingletonMono<StartGameFlow>.Instance.hasToSignUp = true;
		}
		state = State.ReadyToComplete;
	}
	
	public override void executeComplete() {
		state = State.Completed;
	}
}
}
