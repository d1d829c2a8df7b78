/*
 * Scrolls this renderer's material texture sideways between offsets 0 and 0.5: TurnOn jumps to 0
 * and slides up at 0.3 per second, while TurnOff jumps to 0.5 and slides back at 0.002 per second.
 */
using UnityEngine;

public class MoveOffsetTextTest : MonoBehaviour
{
    private float scrollSpeed;
    private float offset;
    private Material _material;

    public bool on = true;

    // Use this for initialization
    void Awake()
    {
        // Awake must run before TurnOn or TurnOff, because both write to this material.
        _material = GetComponent<Renderer>().material;
        if (on)
        {
            TurnOn();
        }
        else
        {
            TurnOff();
        }
    }

    // Update is called once per frame
    void Update()
    {
        var movement = scrollSpeed * Time.deltaTime;
        if (on && offset <= 0.5f)
        {
            // The offset is clamped at 0.5, which takes about 1.7 seconds from 0.
            offset = Mathf.Min(0.5f, offset + movement);
            _material.mainTextureOffset = new Vector2(offset, _material.mainTextureOffset.y);
        }
        else if (!on && offset > 0f)
        {
            // Starting from 0.5 at 0.002 per second, reaching 0 takes 250 seconds.
            offset = Mathf.Max(0f, offset - movement);
            _material.mainTextureOffset = new Vector2(offset, _material.mainTextureOffset.y);
        }
    }

    public void TurnOn()
    {
        on = true;
        offset = 0f;
        scrollSpeed = 0.3f;
        _material.mainTextureOffset = new Vector2(0f, 0.5f);
    }

    public void TurnOff()
    {
        on = false;
        offset = 0.5f;
        scrollSpeed = 0.002f;
        _material.mainTextureOffset = new Vector2(0.5f, 0.5f);
    }
}
