/*
 * Shows a planner's remaining time in a TextMeshPro label, placed between a fixed prefix and
 * suffix. trackPlanner hooks updateGUI into the planner's onTimeChanged, makes the hierarchy
 * visible and draws once right away; each later tick redraws the label. unTrackPlanner hides the
 * hierarchy and drops the planner.
 */
using UnityEngine;
using TMPro;

public class TimePlanGUI : MonoBehaviour
{
    public struct TextWrapper
    {
        public string preText;
        public string postText;

        public TextWrapper(string preText, string postText = null)
        {
            this.preText = preText != null ? preText : string.Empty;
            this.postText = postText != null ? postText : string.Empty;
        }

        public string getText(TimePlanner timePlanner)
        {
            return preText + TimeUtils.getTimeString(timePlanner.remainingTotalTimeSec, false, 2) + postText;
        }
    }

    TextWrapper textWrapper;
    TextMeshProUGUI timeText;
    TimePlanner timePlanner;
  
    void Awake()
    {
        Transform me = this.transform;
        timeText = me.Search("TimeText").GetComponent<TextMeshProUGUI>();
        // Starts hidden until a planner is tracked.
        SwapVisibilityHelper.setVisibleRecursive(me, false);
    }

    public void setTextWraper(TextWrapper textWrapper)
    {
        this.textWrapper = textWrapper;
    }

    public void trackPlanner(TimePlanner timePlanner)
    {
        this.timePlanner = timePlanner;
        // This assignment replaces any other onTimeChanged callback on the planner. After
        // unTrackPlanner the planner still calls updateGUI, which then returns early.
        this.timePlanner.onTimeChanged = updateGUI;

        SwapVisibilityHelper.setVisibleRecursive(transform, true);
        enabled = true;
        // Draws right away instead of waiting up to a second for the first tick.
        updateGUI(timePlanner.remainingTotalTimeSec);
    }

    public void unTrackPlanner()
    {
        this.timePlanner = null;
        SwapVisibilityHelper.setVisibleRecursive(transform, false);
        enabled = false;
    }

    void updateGUI(double t)
    {
        if (this.timePlanner == null)
            return;
        this.timeText.text = this.textWrapper.getText(this.timePlanner);

    }


}
