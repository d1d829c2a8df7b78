/*
 * Drives game start-up as a dependency graph of Task objects run by one MonoBehaviour singleton.
 * prepareForLoad builds the graph and fills the task list. Each Update then walks that list and
 * moves every task one step: a NotStarted task whose dependencies are all Completed gets
 * execute(), a ReadyToComplete one gets executeComplete(), and a Completed one is counted,
 * reported through the events and removed. A failed task disables the component, while an
 * exception thrown during a pass triggers reload(), which tears down shared game state and
 * restarts from the logo scene. Tasks run their coroutines on this same instance, so
 * StopAllCoroutines here stops them too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using GarnoVik.Loading;
using Warlanders.Networking;
namespace GarnoVik.Loading
{
	public class StartGameFlow : SingletonMono<StartGameFlow>
	{
		/// <summary>
		/// Set from the list size at the end of prepareForLoad and compared against taskDoneCount
		/// to tell when loading is over.
		/// </summary>
		private short totalTasksToDoCount;
		/// <summary>
		/// Incremented once per task removed as Completed; loading counts as running while this is
		/// below totalTasksToDoCount.
		/// </summary>
		private short taskDoneCount;
		private IList<Task> tasks = new List<Task>(15);
		/// <summary>
		/// Static, and true while clearAndReload runs; DownloadTask.trackProgress and
		/// SquadRepresentation.OnDestroy read it to skip work during teardown, and reload() reads
		/// it to avoid starting a second teardown.
		/// </summary>
		public static bool reLoading;

		public delegate void TaskChanged(Task state);
		public event TaskChanged OnTaskCompleted;
		public event TaskChanged OnTaskStarted;

		public delegate void TaskCountChanged(short taskDoneCount, short totalTasksToDoCount);
		public event TaskCountChanged OnTaskCountChanged;

		public bool hasToSignUp;
		public bool downloadBigMapTmpls;
		public string bmVersion;

		public GameObject logoAndLoadingScreenCamera;
		public GameObject eventSystemGo;

		void Start()
		{
			prepareForLoad();
		}

		/// <summary>
		/// A pause during loading stops the whole flow: coroutines stop and the list empties.
		/// taskDoneCount is left as is, so isStartingTheGame and needsToReloadOnUnpause keep
		/// returning true afterwards.
		/// </summary>
		private void handleOnAppPauseEvent(object sender, GameApplication.GameAppEventArgs args)
		{
			if(args.pause && isStartingTheGame())
			{
				enabled = false; //avoid some exceptions
				StopAllCoroutines();
				tasks.Clear();
			}
		}

		/// <summary>
		/// Each constructor's arguments are the tasks it waits for. The loading scene comes first,
		/// then CSV data, domain and server status. Login waits on server status directly when
		/// stored credentials exist, otherwise on a sign-up-or-login decision and a sign-up step.
		/// Sockets, save data, player state and map templates then fan in until the loading scene
		/// is unloaded last.
		/// </summary>
		private void prepareForLoad()
		{
			bool needToPlayTutorial = CheckPlayTutorialTask.needToPlayTutorial();
			tasks.Clear();
			Task lt = new LoadLoadingSceneTask();
			Task loadCSVAssets = new LoadCSVAssetsTask(lt);
			Task getDomain = new GetDomain(loadCSVAssets);
			Task serverStatus = new GetServerStatusTask(getDomain);

			Task loadSpecialCredentials = new LoadSpecialCredentials(lt, getDomain, serverStatus);
			
			Task login = null;
			// Without stored credentials two extra tasks are listed, so the total is 15 with
			// credentials and no tutorial, 17 without credentials, and one more in either case
			// when the tutorial branch is taken.
			if(Warlanders.Networking.Client.hasCredentials())
			{
				login = new LoginTask(serverStatus);
			}
			else
			{
				Task decideSingupOrLogin = new DecideToSignUpOrLogingTask(loadSpecialCredentials);
				Task TaskSignUp = new SignUpTask(serverStatus, decideSingupOrLogin);
				login = new LoginTask(TaskSignUp);
				tasks.Add(decideSingupOrLogin);
				tasks.Add(TaskSignUp);

			}

			Task loadAssets = new LoadAssetsTask(loadCSVAssets);
			Task loadScenes = new LoadScenesTask(loadAssets);

			Task downloadBM = new DownloadBigMapTmplTask(serverStatus, loadScenes);

			Task connectSoctket = new ConnectSocketTask(login, loadScenes);
			Task downloadSys = new DownloadSaveSystemTask(login, loadScenes);
			Task loadPlayerGS = new LoadPlayerGSTask(downloadSys, downloadBM);
			Task getActions = new DownLoadMovesAndTurnMovesOnTask(connectSoctket, loadPlayerGS);
			Task updateNodeProps = new UpdateNodeProps(connectSoctket, loadPlayerGS);
			
			// List order changes only timing, not what waits for what: Update walks from the end,
			// so when a later-listed task completes in a pass, a dependent listed before it can
			// start in that same pass.
			tasks.Add(getActions);
			tasks.Add(updateNodeProps);

			if(needToPlayTutorial)
			{
				Task checkPlayTutorial = new CheckPlayTutorialTask(updateNodeProps, getActions);
				Task unloadLoadingScene = new UnLoadLoadingSceneTask(checkPlayTutorial);
				tasks.Add(checkPlayTutorial);
				tasks.Add(unloadLoadingScene);
			}
			else
			{
				Task unloadLoadingScene = new UnLoadLoadingSceneTask(updateNodeProps, getActions, loadPlayerGS);
				tasks.Add(unloadLoadingScene);
			}

			tasks.Add(downloadSys);
			tasks.Add(loadPlayerGS);
			tasks.Add(loadCSVAssets);
			tasks.Add(getDomain);
			tasks.Add(loadAssets);
			tasks.Add(serverStatus);
			tasks.Add(downloadBM);
			tasks.Add(lt);
			tasks.Add(loadScenes);
			tasks.Add(loadSpecialCredentials);
			tasks.Add(login);
			tasks.Add(connectSoctket);
			taskDoneCount = 0;

			// Set once here; addTask does not change it.
			totalTasksToDoCount = (short)tasks.Count;
			// Turns Update back on after a previous pause, failure or finish has turned it off.
			enabled = true;
		}

		//------------------TASK----------------
		void Update()
		{
			// One pass per frame; an exception from any task is caught and logged, and it leads to
			// a full reload after the pass ends.
			bool fatalError = false;
			try
			{
				int taskCount = tasks.Count;
				// Walking backwards means RemoveAt on the current index does not shift the tasks
				// still to be visited. The else-if chain gives each task at most one transition
				// per pass, so a task that execute() makes ReadyToComplete is completed in a later
				// frame.
				while (taskCount-- > 0)
				{
					Task task = tasks[taskCount];
					if (task.canExecute())
					{
						task.execute();
						if (OnTaskStarted != null)
						{
							OnTaskStarted.Invoke(task);
						}
					}
					else
					if (task.isReadyToComplete())
					{
						task.executeComplete();
					}
					else
					if (task.isCompleted())
					{
						// isCompleted also requires every dependency to be Completed. Example:
						// with a total of 15, the 15th removal makes isFinished true.
						bool isFinished = (++taskDoneCount) >= totalTasksToDoCount;
						if (OnTaskCompleted != null)
						{
							OnTaskCompleted.Invoke(task);
						}
						if (OnTaskCountChanged != null)
						{
							OnTaskCountChanged.Invoke(taskDoneCount, totalTasksToDoCount);
						}
						tasks.RemoveAt(taskCount);
						// After the last removal the component turns itself off and input is
						// re-enabled, so Update no longer runs.
						if (isFinished)
						{
							reLoading = false;
							enabled = false;
							eventSystemGo.SetActive(true);

						}
					}
					else if (task.isFail())
					{
						// Everything stops at the first failed task found and the rest of the pass
						// is skipped; any retry has to come from the task itself, as SignUpTask
						// does with its reload button.
						StopAllCoroutines();
						enabled = false; //avoid some exceptions
						eventSystemGo.SetActive(true);
						break;
					}
				}
			}catch(System.Exception e)
			{
				fatalError = true;
				UnityEngine.Debug.LogError("e " + e);
			}
			if(fatalError)
			{
				reload();
			}
		}

		public void printUncompletedTasks()
		{
			// The shared builder is cleared before reuse. ReadyToComplete tasks are not listed,
			// and Completed ones have already been removed.
			Utils.sharedSB.Length = 0;
			for (int i = 0; i < tasks.Count; ++i)
			{
				if (tasks[i].state == Task.State.Doing || tasks[i].state == Task.State.NotStarted)
				{
					Utils.sharedSB.AppendLine(tasks[i].GetType().Name + "  " + tasks[i].state);
				}
			}
			UnityEngine.Debug.Log(Utils.sharedSB.ToString());
		}

		public void addTask(Task task)
		{
			tasks.Add(task);
		}

		public short getTotalTasksToDoCount()
		{
			return totalTasksToDoCount;
		}

		public short getTaskDoneCount()
		{
			return taskDoneCount;
		}

		public bool isStartingTheGame()
		{
			return (taskDoneCount < totalTasksToDoCount);
		}

		bool isTaskInDoingState(TaskState id)
		{
			int idx = indexOf(id);
			if (idx >= 0)
			{
				return tasks[idx].state == Task.State.Doing;
			}
			return false;
		}

		/// <summary>
		/// Linear search returning the first task with that id, or -1; completed tasks are gone
		/// from the list, so they are reported as not found.
		/// </summary>
		int indexOf(TaskState id)
		{
			for (int i = 0; i < tasks.Count; ++i)
			{
				if (tasks[i].id == id)
				{
					return i;
				}
			}
			return -1;
		}

		public bool needsToReloadOnUnpause()
		{
			return isStartingTheGame();
		}

		public void reload()
		{
			Debug.Log("RELOADD!");
			enabled = false; //avoid some exceptions
			// Only one teardown runs at a time: while reLoading is set, further calls only disable
			// the component.
			if (!reLoading)
			{
				StartCoroutine(clearAndReload());
			}
		}

		IEnumerator clearAndReload()
		{
			// reLoading stays true through the frame between teardown and loading the logo scene.
			reLoading = true;
			eventSystemGo.SetActive(false);
			BattleController.BATTLE_STARTED = false;
			BattleMapGameEntity.resetListeners();
			PoolSystem.clear();
			AdminID.resetNextValidID();
			EffectManager.Instance.dispose();
			if (SingletonMono<BattleBatchUpdate>.Instance != null)
			{
				SingletonMono<BattleBatchUpdate>.Instance.clear();
			}

			// Each named scene is unloaded in turn before the singletons and the network client
			// are released.
			string[] scenes = new string[]{"LoadingScene", "PostDebugScene", "PreDebugScene", "BattleMapScene", "BigMapScene", "QuestGuyScene", "StartScene","TutorialScene", "VillageScene", "ReplayScene","AttackScene"};
			for(int i=0; i < scenes.Length; i++)
			{
				UnityEngine.SceneManagement.SceneManager.UnloadScene(scenes[i]);
			}
			Singleton<BuildingManager>.Free();
			Singleton<DataPersistent>.Free();
			Singleton<EntityManager>.Free();
			Singleton<LoadPoolsAsync>.Free();
			Singleton<Requirements>.Free();
			Warlanders.Networking.Client.dispose();
			
			// After one frame, reLoading is cleared and Z.LogoScene loads in single mode, which
			// replaces whatever scenes remain.
			yield return null;
			reLoading = false;
			UnityEngine.SceneManagement.SceneManager.LoadScene("Z.LogoScene");
		}

		public void waitThenCallFunc(float waitSec, Action callFunc)
		{
			StartCoroutine(waitThenCallFuncCo(waitSec, callFunc));
		}

		public void waitFramesThenCallFunc(float waitFrames, Action callFunc)
		{
			StartCoroutine(waitFramesThenCallFuncCo(waitFrames, callFunc));
		}

		public IEnumerator waitThenCallFuncCo(float waitSec, Action callFunc)
		{
			yield return new WaitForSeconds(waitSec);
			callFunc();
		}

		public IEnumerator waitFramesThenCallFuncCo(float waitFrames, Action callFunc)
		{
			// The count is a float decremented once per frame. With 2 it yields twice, with 0 it
			// calls callFunc at once, and with 1.5 it yields twice because 1.5 and then 0.5 are
			// both above zero.
			while(waitFrames-- > 0)
			{
				yield return null;
			}
			callFunc();
		}

		public void logoAndLoadingSceneCameraActive(bool active)
		{
			logoAndLoadingScreenCamera.SetActive(active);
		}

		void OnDestroy()
		{
			// All subscribers are dropped so the destroyed singleton holds no handlers.
			OnTaskCompleted = null;
			OnTaskStarted = null;
			OnTaskCountChanged = null;
		}
	}

	/// <summary>
	/// A single step of the start-up graph. Subclasses move state from NotStarted to Doing or
	/// ReadyToComplete in execute() and to Completed or Fail in executeComplete();
	/// StartGameFlow.Update polls the state and calls these.
	/// </summary>
	public abstract class Task
	{
		public const float SOCKET_TIME_OUT = 60f;

		public TaskState id;
		private IList<Task> taskDependences;

		public enum State
		{
			NotStarted,
			Doing,
			ReadyToComplete,
			Completed,
			Fail
		}

		public State state;
		public float progress;
		public delegate void TaskProgressChanged(float progress);
		public event TaskProgressChanged OnTaskProgressChanged;
		
		/// <summary>
		/// With no dependencies, params yields an empty array, so canExecute and isCompleted then
		/// look only at this task's own state.
		/// </summary>
		public Task(TaskState id, params Task[] taskDependences)
		{
			this.id = id;
			this.taskDependences = taskDependences;
		}

		public void addTaskDependence(Task t)
		{
			// params gives a fixed-size array, so it is copied into a list before adding.
			if (!(taskDependences is List<Task>))
			{
				taskDependences = taskDependences != null ? new List<Task>(taskDependences) : new List<Task>();
			}
			taskDependences.Add(t);
		}
		
		/// <summary>
		/// True only when this task has not started and every dependency is Completed; the loop
		/// stops at the first dependency that is not.
		/// </summary>
		public bool canExecute()
		{
			bool can = (state == State.NotStarted);
			if (can && taskDependences != null)
			{
				int taskDependenceCount = taskDependences.Count;
				while (can && taskDependenceCount-- > 0)
				{
					can = taskDependences[taskDependenceCount].state == State.Completed;
				}
			}
			return can;
		}

		/// <summary>
		/// Same test as canExecute but on Completed, so a task is not counted finished until its
		/// dependencies also are.
		/// </summary>
		public bool isCompleted()
		{
			bool completed = (state == State.Completed);
			if (completed && taskDependences != null)
			{
				int taskDependenceCount = taskDependences.Count;
				while (completed && taskDependenceCount-- > 0)
				{
					completed = taskDependences[taskDependenceCount].state == State.Completed;
				}
			}
			return completed;
		}


		public abstract void execute();
		public abstract void executeComplete();

		public bool isReadyToComplete()
		{
			return (state == State.ReadyToComplete);
		}

		public bool isDoing()
		{
			return (state == State.Doing);
		}

		public bool isFail()
		{
			return (state == State.Fail);
		}

		/// <summary>
		/// The exact value 1f is final: listeners hear it once, then the event is cleared and later
		/// calls notify no one.
		/// </summary>
		public void setProgress(float progress)
		{
			this.progress = progress;
			if (OnTaskProgressChanged != null)
			{
				OnTaskProgressChanged(this.progress);
			}
			if (this.progress == 1f)
			{
				OnTaskProgressChanged = null;
			}
		}
	}

	public abstract class DownloadTask : Task
	{
		protected ClientAction clientAction;
		public DownloadTask(TaskState taskState, params Task[] taskDependences):base(taskState, taskDependences)
		{
		}
		
		/// <summary>
		/// clientAction must be set before this call, since the coroutine reads its progress right
		/// away. The coroutine runs on StartGameFlow, so stopping that instance's coroutines ends
		/// tracking.
		/// </summary>
		public void trackDownloadProgress()
		{
			SingletonMono<StartGameFlow>.Instance.StartCoroutine(trackProgress());
		}

		IEnumerator trackProgress()
		{
			if(StartGameFlow.reLoading)
			{
				yield break;
			}
			float progress =  clientAction.getProgress();
			// Polls once per frame and forwards only increases, then forces 1f on exit, which also
			// clears progress listeners. If reLoading was set at start, nothing is reported.
			while (progress < 1f && state != State.Completed)
			{
				if (progress > this.progress)
				{
					setProgress(progress);
				}
				yield return null;
				progress = clientAction.getProgress();
			}
			setProgress(1f);
		}
	}
	
	public class SignUpTask : Task
	{
		private ClientAction clientAction;
		public SignUpTask(params Task[] taskDependences):base(TaskState.SignUp, taskDependences)
		{
		}
		
		/// <summary>
		/// Doing while the sign-up request is in flight, and the callback moves the task to
		/// ReadyToComplete; without a sign-up the task is ready at once.
		/// </summary>
		public override void execute()
		{
			if(SingletonMono<StartGameFlow>.Instance.hasToSignUp)
			{
				state = State.Doing;
				Singleton<SaveSys>.Instance.deleteAll();
				Warlanders.Networking.Client.signUp(onActionComplete);
			}
			else
			{
				state = State.ReadyToComplete;				
			}
		}

		private void onActionComplete(ClientAction ca)
		{
			clientAction = ca;
			state = State.ReadyToComplete;
		}

		static UnityAction rf;
		public override void executeComplete()
		{
			state = State.Completed;
			// On a failed sign-up, Completed is overwritten with Fail, which halts the flow on the
			// next pass; the modal's button then calls reload.
			if(SingletonMono<StartGameFlow>.Instance.hasToSignUp && !clientAction.success())
			{
				string title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SIGNUP_ERROR_TITLE_TEXT);
				string body =  TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SIGNUP_ERROR_BODY_TEXT);
				string btn_text = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SIGNUP_ERROR_BTN_TEXT);
				SingletonMono<ModalPanel>.Instance.Choice(title, body, btn_text, ()=>
					{
						SingletonMono<StartGameFlow>.Instance.reload();
					}, false);
				state = State.Fail;
			}
		}
	}

	public class PreDebugTask : Task
	{
		public PreDebugTask()
			: base(TaskState.LoadPreDebug)
		{ }

		public override void execute()
		{
			state = State.Doing;
			SingletonMono<StartGameFlow>.Instance.StartCoroutine(loadPreDebugCo());
		}
		
		public override void executeComplete()
		{
			state = State.Completed;
		}

		/// <summary>
		/// Waits one frame, then loads the scene additively and marks the task ready.
		/// </summary>
		IEnumerator loadPreDebugCo()
		{
			yield return null;
			UnityEngine.SceneManagement.SceneManager.LoadScene("PreDebugScene", LoadSceneMode.Additive);
			state = State.ReadyToComplete;
		}
	}

	public class DebugConsoleTask : Task
	{
		public DebugConsoleTask()
			: base(TaskState.DebugConsole)
		{ }

		public override void execute()
		{
			// Marked ready before the console is created; Update completes it only on a later
			// pass.
			state = State.ReadyToComplete;
            GameObject go = Resources.Load<GameObject>("debug/DebugConsole");
            UnityEngine.Object.Instantiate(go);
		}

		public override void executeComplete()
		{
			state = State.Completed;
		}
	}

	public class LoadAssetsTask : Task
	{
		public LoadAssetsTask(params Task[] taskDependences)
			: base(TaskState.LoadAssets, taskDependences)
		{ }

		/// <summary>
		/// Loads synchronously, so the task goes straight to ReadyToComplete.
		/// </summary>
		public override void execute()
		{
			AssetLoaderHelper helper = new AssetLoaderHelper();
			helper.loadTextures();
			helper.loadSounds();
			state = State.ReadyToComplete;
		}

		public override void executeComplete()
		{
			state = State.Completed;
		}
	}

	public class LoadCSVAssetsTask : Task
	{
		public LoadCSVAssetsTask(params Task[] taskDependences)
			: base(TaskState.LoadCSVAssets, taskDependences)
		{ }

		public override void execute()
		{
			state = State.Doing;
			AssetLoaderHelper helper = new AssetLoaderHelper();
			SingletonMono<StartGameFlow>.Instance.StartCoroutine(helper.loadCSV(csvProgress));
		}

		/// <summary>
		/// The CSV loader reports progress here, and only an exact 1f ends the task.
		/// </summary>
		void csvProgress(float progress)
		{
			setProgress(progress);
			if (this.progress == 1f)
			{
				state = State.ReadyToComplete;
			}
		}

		public override void executeComplete()
		{
			state = State.Completed;
		}
	}

	public class PostDebugTask : Task
	{
		public PostDebugTask(params Task[] taskDependences)
			: base(TaskState.LoadPostDebug, taskDependences)
		{ }

		public override void execute()
		{
			state = State.Doing;
			SingletonMono<StartGameFlow>.Instance.StartCoroutine(loadPostDebugCo());
		}

		public override void executeComplete()
		{
			state = State.Completed;
		}

		IEnumerator loadPostDebugCo()
		{
			yield return null;
			UnityEngine.SceneManagement.SceneManager.LoadScene("PostDebugScene", LoadSceneMode.Additive);
			state = State.ReadyToComplete;
		}
	}

	public class ConnectSocketTask : Task
	{
		public ConnectSocketTask(params Task[] taskDependences)
			: base(TaskState.SetupSocket, taskDependences)
		{ }

		public override void execute()
		{
			state = State.Doing;
			Client.registerOnSocketStateChanded(socketStateChanged);
			Client.connectSocketClient();
			// Arms a 60-second timeout that fails the task if no socket state change has arrived
			// by then; it does nothing once the task has moved on.
			SingletonMono<StartGameFlow>.Instance.waitThenCallFunc(SOCKET_TIME_OUT, failIfDoing);

		}

		void failIfDoing()
		{
			if (state == State.Doing)
			{
				this.state = State.Fail;
				Client.NetworkStatus.setState(GameClientStatus.State.connectionError);
			}
		}

		public override void executeComplete()
		{
			state = State.Completed;
		}

		/// <summary>
		/// Unregisters itself so it acts once per execute, and turns server notifications on before
		/// marking the task ready.
		/// </summary>
		void socketStateChanged(bool connected)
		{
			Client.turnServerNotificationsOn(true);
			Client.unRegisterOnSocketStateChanded(socketStateChanged);
			state = State.ReadyToComplete;
		}
	}
}
