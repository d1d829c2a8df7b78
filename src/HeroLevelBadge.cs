/*
 * Sets a TextMeshPro label's text by lookup name and hides the badge's game object.
 */
using UnityEngine;
using TMPro;

public class HeroLevelBadge : MonoBehaviour {	
	void Awake() {
		// Disabling the component stops per-frame callbacks; the public methods still work when
		// called.
		enabled = false;
		useGUILayout = false;
	}

	public void setNameSprite(string text) {
		transform.Search<TextMeshProUGUI>("NameSprite").text = text;
	}

	public void hide() {
		gameObject.SetActive(false);
	}
}
