using UnityEngine;


/// <summary>
/// Stores a time-scale value, the value before the last change, and a screen rect set in Awake.
/// Nothing here applies the value to Unity's Time.timeScale or clamps it to MAX_TIME_SACALE.
/// </summary>
public class TimeScale : UnityEngine.MonoBehaviour {
    public const float MAX_TIME_SACALE = 4f;
    private float oldTimeScale;

    private float timeScale = 1f;
    public Rect rect;

    void Awake() {
        oldTimeScale = timeScale;
        rect = new Rect(10f, 170f, 100f, 20f);
    }

 

    public void setTimeScale(float newT) {
        oldTimeScale = timeScale;
        timeScale = newT;
    }

    public void setNormalSpeed() {
        // Unlike setTimeScale, this leaves oldTimeScale unchanged.
        timeScale = 1;
    }

    public float getOldTimeScale() {
        return oldTimeScale;
    }

    public float getTimeScale() {
        return timeScale;
    }

}
