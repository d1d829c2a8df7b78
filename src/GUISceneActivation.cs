using System.Collections.Generic;
using GarnoVik.Loading;
using UnityEngine;

public class GUISceneActivation : MonoBehaviour
{
	public List<EScene> _whereActive;
	public bool inQuest;

	// Use this for initialization
	protected virtual void Awake()
	{
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += this.sceneLoaded;
		SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded += this.sceneLoaded;
		SingletonMono<SceneManager>.Instance.OnQuestGuySceneWasLoaded += this.sceneLoaded;
	}

	/// <summary>
	/// Tutorial skips the update, leaving the widget in whatever active state it already had.
	/// </summary>
	public virtual void sceneLoaded()
	{
		if (SingletonMono<GameInfo>.Instance.playingTutorial)
			return;

		this.gameObject.SetActive(this.showInCurrentScene());
	}

	/// <summary>
	/// To override if the parent one is not valid
	/// </summary>
	/// <returns>true if the GUI must activate when current scene is loaded, false if not</returns>
	protected virtual bool showInCurrentScene()
	{
		bool res = false;
		// Scout mode is shared: in the quest scene the inQuest flag decides, otherwise the
		// _whereActive list does, as for every other mode.
		EScene mode = SingletonMono<SceneManager>.Instance.getCurScene().getOpenMode();
		if (mode == EScene.Scout)
		{
			if (SingletonMono<SceneManager>.Instance.isQuestGuy())
				res = this.inQuest;
			else
				res = this._whereActive.Contains(mode);
		}
		else{
			res = this._whereActive.Contains(mode);
		}
		return (res);
	}

	/// <summary>
	/// Removes the listeners on destroy
	/// </summary>
	protected virtual void OnDestroy()
	{
		// Skipped during reload or quit; the null check below covers a scene manager already
		// destroyed.
		if (StartGameFlow.reLoading || GameApplication.quitting)
			return;

		if (SingletonMono<SceneManager>.Instance != null)
		{
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.sceneLoaded;
			SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded -= this.sceneLoaded;
			SingletonMono<SceneManager>.Instance.OnQuestGuySceneWasLoaded -= this.sceneLoaded;
		}
	}
}
