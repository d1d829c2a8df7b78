using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Full-screen cover on the "SceneTransition" object: it fades in, runs the scene loaders while it
/// covers the screen and fades out once SceneManager reports that nothing is loading any more. A load
/// asked for while the cover is up, such as home then the big map, runs under the same cover.
/// </summary>
public class ScenesTransition : MonoBehaviour
{
	public float _fadeTime = 0.3f;
	public LoadingImg _loadingImg;

	private CanvasGroup _cover;
	private bool _transitionOn;
	private Queue<SceneLoader> _pendingLoaders = new Queue<SceneLoader>();

	private void Awake()
	{
		_cover = GetComponent<CanvasGroup>();
		if (_loadingImg == null)
		{
			_loadingImg = GetComponentInChildren<LoadingImg>();
		}
	}

	public void playTransition(IScene oldScene, IScene newScene, SceneLoader loader)
	{
		// During start-up the loading screen already covers everything, so the loader runs at once
		// and the cover is lifted later by playForFirstTime.
		if (SingletonMono<SceneManager>.Instance.isLoadingForTheFirstTime())
		{
			loader.load();
			return;
		}
		_pendingLoaders.Enqueue(loader);
		if (!_transitionOn)
		{
			_transitionOn = true;
			StartCoroutine(transitionCo());
		}
	}

	public void playForFirstTime()
	{
		_transitionOn = true;
		setCoverAlpha(1f);
		StartCoroutine(uncoverCo());
	}

	private IEnumerator transitionCo()
	{
		yield return fadeCo(0f, 1f);
		_loadingImg.show(_fadeTime);
		SceneManager sceneManager = SingletonMono<SceneManager>.Instance;
		bool loading = true;
		while (loading)
		{
			while (_pendingLoaders.Count > 0)
			{
				_pendingLoaders.Dequeue().load();
			}
			yield return null;
			if (!sceneManager.isLoadingScene() && _pendingLoaders.Count == 0)
			{
				// One more frame lets a chained load ask for its next scene before the cover lifts.
				yield return null;
				loading = sceneManager.isLoadingScene() || _pendingLoaders.Count > 0;
			}
		}
		_loadingImg.hide();
		yield return uncoverCo();
	}

	private IEnumerator uncoverCo()
	{
		yield return fadeCo(1f, 0f);
		_transitionOn = false;
		SingletonMono<SceneManager>.Instance.onTransistionComplete();
	}

	private IEnumerator fadeCo(float from, float to)
	{
		float time = 0f;
		while (time < _fadeTime)
		{
			setCoverAlpha(Mathf.Lerp(from, to, time / _fadeTime));
			yield return null;
			time += Time.unscaledDeltaTime;
		}
		setCoverAlpha(to);
	}

	private void setCoverAlpha(float alpha)
	{
		_cover.alpha = alpha;
		// The cover only catches touches while it is showing.
		_cover.blocksRaycasts = alpha > 0f;
	}

	public bool isTransitionOn()
	{
		return _transitionOn;
	}

	public LoadingImg getLoadingImg()
	{
		return _loadingImg;
	}
}
