/*
 * Fades an Image's alpha between 0 and 1 over a set time and keeps the colour's RGB. startFading
 * records the endpoints and the colour, and Update advances the blend each frame. Awake can start
 * a fade from the inspector fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIFade : MonoBehaviour
{
    [System.Serializable]
    public enum FADE
    {
        FADE_IN,
        FADE_OUT
    }

    public bool _fadeOnStart;
    public FADE _fadeTypeOnStart;
    public float _fadeTimeOnStart;
    private Color _color;
    public Image _image;
    private float _currentAlpha;
    private float _alphaStart;
    private float _alphaEnd;
    private float _currentTime;
    private float _totalTime;
    private bool _fading;

    private void Awake()
    {
        if (_image == null)
        {
            _image = GetComponentInChildren<Image>();
        }

        if (_fadeOnStart)
        {
            startFading(_fadeTimeOnStart, _fadeTypeOnStart);
        }
    }

    public void startFading(float totalTime, FADE fade)
    {
        _totalTime = totalTime;
        _currentTime = 0;

        if(fade == FADE.FADE_IN)
        {
            _alphaStart = 0f;
            _alphaEnd = 1f;
        }
        else // FADE_OUT
        {
            _alphaStart = 1f;
            _alphaEnd = 0f;
        }

        _fading = true;

        // RGB is read only here, so colour changes made during a fade are overwritten by Update.
        _color = _image.color;
    }

    private void Update()
    {
        if(!_fading) { return; }

        _currentTime += Time.deltaTime;

        // Mathf.Lerp clamps its fraction, so alpha holds at the end value. Fading out over 2 s,
        // the fraction after 0.5 s is 0.25 and alpha is 0.75.
        _currentAlpha = Mathf.Lerp(_alphaStart, _alphaEnd, _currentTime / (_totalTime));

        _image.color = new Color(_color.r, _color.g, _color.b, _currentAlpha);
      
    }

}
