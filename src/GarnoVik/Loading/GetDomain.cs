/*
 * execute sets the server host and port from URL.HOST and URL.PORT and marks the task Completed
 * directly, skipping ReadyToComplete. executeComplete handles a GetDomainAction result, which
 * either sets the host from the action's URL or fails with a connection error.
 */
using Warlanders.Networking;

namespace GarnoVik.Loading {
public class GetDomain : DownloadTask {
	public GetDomain(params Task[] taskDependences) : base (TaskState.GetDomain, taskDependences) {
	}

	public override void execute() {
		state = State.Doing;

		bool inDevelopment = true;
		inDevelopment = false;

		if (inDevelopment)
		{
		}
		else
		{
			URL.initHostAndPort(URL.HOST, URL.PORT);
			state = State.Completed;
		}
	}
	
	private void onActionComplete(ClientAction ca) {
		this.clientAction = ca;
		state = State.ReadyToComplete;
	}

	public override void executeComplete()
	{
		if (clientAction.success())
		{
			// The cast assumes the stored action is a GetDomainAction; any other type throws
			// InvalidCastException.
			GetDomainAction domainAction = (GetDomainAction)clientAction;
		    string url = domainAction.getURL();
		    URL.initHostAndPort(url);
			state = State.Completed;
		}
		else
		{
			state = State.Fail;
			Client.NetworkStatus.setState(GameClientStatus.State.connectionError);
		}
	}
}
}
