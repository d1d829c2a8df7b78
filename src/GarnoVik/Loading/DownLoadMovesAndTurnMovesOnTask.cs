/*
 * Subscribes to the moves start and finish events, turns big-map move notifications on and emits
 * the AllMoves command. It then waits for OnMovesLoaded to make it ReadyToComplete. A 60-second
 * timer fails the task with a connection error if loading has not started by then, and each
 * handler unsubscribes itself after its first call.
 */
using Warlanders.Networking;

namespace GarnoVik.Loading
{
	public class DownLoadMovesAndTurnMovesOnTask : Task
	{
		private bool movesStartLoading = false;

		public DownLoadMovesAndTurnMovesOnTask(params Task[] taskDependences) : base (TaskState.DownLoadMovesAndTurnMovesOnTask, taskDependences)
		{
		}

		public override void execute()
		{
			state = State.Doing;
			Client.getGameUpates().OnMovesStartLoading += movesStartLoadingFunc;
			Client.getGameUpates().OnMovesLoaded += movesLoadedFunc;
			Client.turnBigMapMovesNotificationsOn(true);
			Client.emitCmd(CMD.AllMoves);

			SingletonMono<StartGameFlow>.Instance.waitThenCallFunc(60f, failIfDoing);
		}
		
		private void failIfDoing()
		{
			// Only the start event is checked. Once moves have begun loading, the timer no longer
			// fails the task, even if OnMovesLoaded has not fired yet.
			if (!movesStartLoading)
			{
				state = State.Fail;
				Client.NetworkStatus.setState(GameClientStatus.State.connectionError);
			}
		}

		public override void executeComplete()
		{
			state = State.Completed;
		}

		public void movesStartLoadingFunc()
		{
			Client.getGameUpates().OnMovesStartLoading -= movesStartLoadingFunc;
			movesStartLoading = true;
		}
		
		public void movesLoadedFunc()
		{
			Client.getGameUpates().OnMovesLoaded -= movesLoadedFunc;

			state = State.ReadyToComplete;
		}
	}
}
