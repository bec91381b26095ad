/*
 * Decides when to show the rate prompt from two PlayerPrefs values: a count of playthroughs left
 * before the first showing, and a saved time string. Awake reads the time, PlaythroughComplete
 * counts down, ShouldShow uses up a trigger, and ScheduleNextPopup stores a later time.
 */
using UnityEngine;
using System;

public class RateUsPanel : MonoBehaviour
{
    public static RateUsPanel instance;

    [SerializeField]
    int playthroughsBeforeFirstShowing;
    [SerializeField]
    int hoursAfterPressingLater;
    DateTime timeToDisplayNext;

    private void Awake()
    {
        instance = this;
        // A missing key leaves timeToDisplayNext at DateTime.MinValue. The string is parsed with
        // the invariant culture, the same culture ToString uses in ScheduleNextPopup.
        string nextDt = PlayerPrefs.GetString("TimeForNextRateUsPopup", string.Empty);
        if (!string.IsNullOrEmpty(nextDt))
        {
            timeToDisplayNext = DateTime.Parse(nextDt, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public void PlaythroughComplete()
    {
        int playthroughsComplete = PlayerPrefs.GetInt("PlaysUntilRateUsShows", playthroughsBeforeFirstShowing);
        // The count stops at 0, and the -1 written by ShouldShow also stays, so the count-down
        // triggers only once. For example, a playthroughsBeforeFirstShowing of 3 reaches 0 after
        // three calls.
        if (playthroughsComplete > 0)
        {
            --playthroughsComplete;
            PlayerPrefs.SetInt("PlaysUntilRateUsShows", playthroughsComplete);
            PlayerPrefs.Save();
        }

    }

    public bool ShouldShow()
    {
        // Writing -1 makes this branch true only once. If playthroughsBeforeFirstShowing is 0 and
        // nothing is saved, it is true on the first call.
        if (PlayerPrefs.GetInt("PlaysUntilRateUsShows", playthroughsBeforeFirstShowing) == 0)
        {
            PlayerPrefs.SetInt("PlaysUntilRateUsShows", -1);
            PlayerPrefs.Save();
            return true;
        }

        else if (timeToDisplayNext != DateTime.MinValue && TimeValidator.Instance.GetRealTime().Subtract(timeToDisplayNext).TotalSeconds > 0)
        {
            timeToDisplayNext = DateTime.MaxValue;
            PlayerPrefs.DeleteKey("TimeForNextRateUsPopup");
            return true;
        }

        return false;
    }

    public void Rate()
    {
        Application.OpenURL("market://details?id=com.sysalio.fishybits2");
    }

    public void ScheduleNextPopup()
    {
        // Saved without PlayerPrefs.Save and without updating timeToDisplayNext; the new time is
        // only read back in the next Awake.
        PlayerPrefs.SetString("TimeForNextRateUsPopup", TimeValidator.Instance.GetRealTime().Add(TimeSpan.FromHours(hoursAfterPressingLater)).ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
}
