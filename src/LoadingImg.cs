using System.Collections;
using Cocos2D;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spinning "loading" image shown while something is awaited. show can wait a moment first, so quick
/// answers never flash it.
/// </summary>
public class LoadingImg : MonoBehaviour
{
	public float _delayToShow = 0.5f;
	public float _secondsPerTurn = 1f;

	private Image _image;
	private bool _showing;

	private Image getImage()
	{
		if (_image == null)
		{
			_image = GetComponent<Image>();
		}
		return _image;
	}

	public void show(float delay = 0f)
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		StopAllCoroutines();
		_showing = true;
		StartCoroutine(showCo(delay));
	}

	private IEnumerator showCo(float delay)
	{
		getImage().enabled = false;
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		getImage().enabled = true;
		SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(transform);
		SingletonMono<CCActionManager>.Instance.AddAction(new CCRepeatForever(new CCRotateBy(_secondsPerTurn, -360f)), transform, false);
	}

	public void hide()
	{
		_showing = false;
		StopAllCoroutines();
		if (SingletonMono<CCActionManager>.Instance != null)
		{
			SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(transform);
		}
		getImage().enabled = false;
		transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Called when the battle map is torn down for a new one: the image comes up after the usual delay
	/// and stays until the scene transition hides it.
	/// </summary>
	public void register()
	{
		if (!_showing)
		{
			show(_delayToShow);
		}
	}
}
