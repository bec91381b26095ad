/*
 * Vouches for the current time. The device clock is the time source: a check succeeds when the
 * clock can be read and gives a plausible date. Until a check has succeeded GetRealTime returns
 * DateTime.MinValue, and TimeBasedAction holds its actions (optionally behind the waiting popup)
 * until one does; a failed check is retried on the owner given to CheckTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimeValidator
{
    static TimeValidator instance;

    public static TimeValidator Instance
    {
        get
        {
            if (instance == null) instance = new TimeValidator();
            return instance;
        }
    }

    const float RetrySeconds = 5f;
    static readonly DateTime EarliestPlausibleTime = new DateTime(2000, 1, 1);

    bool timeValid;
    bool waitingIconShown;
    MonoBehaviour owner;
    Coroutine retryRoutine;
    readonly List<Action> pendingActions = new List<Action>();

    /// <summary>
    /// The validated local time, or DateTime.MinValue while the time is not validated.
    /// </summary>
    public DateTime GetRealTime()
    {
        DateTime now;
        return timeValid && ReadClock(out now) ? now : DateTime.MinValue;
    }

    public void CheckTime(MonoBehaviour _owner, Action _onSuccess, Action _onFail)
    {
        if (_owner != null) owner = _owner;

        DateTime now;
        timeValid = ReadClock(out now);

        if (timeValid)
        {
            RunPendingActions();
            if (_onSuccess != null) _onSuccess();
        }
        else
        {
            Debug.LogWarning("Time check failed: the device clock could not be read");
            ScheduleRetry();
            if (_onFail != null) _onFail();
        }
    }

    /// <summary>
    /// Runs the action now if the time is valid, else once a check succeeds; meanwhile the waiting
    /// popup shows if asked for.
    /// </summary>
    public void TimeBasedAction(Action _action, bool _showWaitingIcon = true)
    {
        if (timeValid)
        {
            _action();
            return;
        }

        pendingActions.Add(_action);
        CheckTime(owner, null, null);

        if (!timeValid && _showWaitingIcon && !waitingIconShown && PopupWindowUI.instance != null)
        {
            waitingIconShown = true;
            PopupWindowUI.instance.PopupOrQueue(PopupWindowContainer.PopupIDs.WaitingIcon);
        }
    }

    static bool ReadClock(out DateTime _now)
    {
        try
        {
            _now = DateTime.Now;
            return _now >= EarliestPlausibleTime;
        }
        catch (Exception)
        {
            _now = DateTime.MinValue;
            return false;
        }
    }

    void RunPendingActions()
    {
        if (waitingIconShown)
        {
            waitingIconShown = false;
            if (PopupWindowUI.instance != null) PopupWindowUI.instance.Dismiss(PopupWindowContainer.PopupIDs.WaitingIcon);
        }

        Action[] actions = pendingActions.ToArray();
        pendingActions.Clear();
        for (int i = 0; i < actions.Length; i++)
        {
            actions[i]();
        }
    }

    void ScheduleRetry()
    {
        if (retryRoutine != null || owner == null || !owner.isActiveAndEnabled) return;
        retryRoutine = owner.StartCoroutine(Retry());
    }

    IEnumerator Retry()
    {
        yield return new WaitForSeconds(RetrySeconds);
        retryRoutine = null;
        CheckTime(owner, null, null);
    }
}
