/*
 * Loading task that reads the saved tutorial step and, if the tutorial is unfinished, additively
 * loads the tutorial scene. The task moves from Doing to ReadyToComplete either at once or, for
 * the enterTutorial step, only after the game's SceneManager raises its battle-map-loaded event.
 * executeComplete then marks it Completed.
 */
using UnityEngine.SceneManagement;

namespace GarnoVik.Loading
{
	public class CheckPlayTutorialTask : Task
	{
		private TutorialDirector.TutorialStates tutStep;
		private bool init = false;

		public CheckPlayTutorialTask(params Task[] taskDependences) : base(TaskState.CheckTutorial, taskDependences)
		{
		}

		public override void execute()
		{
			state = State.Doing;
			checkTutorial();
		}

		public override void executeComplete()
		{
			state = State.Completed;
		}

		private void checkTutorial()
		{
			// The init flag makes the check run only once, so a repeated execute call cannot load
			// the tutorial scene twice or subscribe the handler twice.
			if (init == false)
			{
				init = true;
				tutStep = getTutStep();
				if (needToPlayTutorial(tutStep))
				{
					UnityEngine.SceneManagement.SceneManager.LoadScene("TutorialScene", LoadSceneMode.Additive);

					switch (tutStep)
					{
						case TutorialDirector.TutorialStates.enterTutorial:

							// For this step, completion waits until the battle map scene has
							// loaded. The handler removes itself on its first call.
							SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += handleOnBattleMapSceneWasLoaded;
							break;
						default:
							state = State.ReadyToComplete;
							break;
					}
				}
				else
				{
					state = State.ReadyToComplete;
				}
			}
		}

		private void handleOnBattleMapSceneWasLoaded()
		{
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= handleOnBattleMapSceneWasLoaded;

			state = State.ReadyToComplete;
		}

		private static TutorialDirector.TutorialStates getTutStep()
		{
			// If no step is saved, the default -5 is parsed. int.Parse throws if the stored string
			// is not an integer.
			int defValue = -5;
			return (TutorialDirector.TutorialStates)int.Parse(Singleton<SaveSys>.Instance.getString("TUTURIAL_STEPS", defValue.ToString(), SaveSys.Mode.Local));
		}

		public bool needToPlayTutorial(TutorialDirector.TutorialStates tutStep)
		{
			// Any step ordered below FinishTutorial counts as unfinished.
			return (int)tutStep < (int)TutorialDirector.TutorialStates.FinishTutorial;
		}

		/// <summary>
		/// Static form for callers without an instance. It reads the saved step again each time.
		/// </summary>
		public static bool needToPlayTutorial()
		{
			TutorialDirector.TutorialStates tutorialStep = getTutStep();
			return (int)tutorialStep < (int)TutorialDirector.TutorialStates.FinishTutorial;
		}
	}
}
