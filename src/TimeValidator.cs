/*
 * Vouches for the current time. The device clock is the time source and always answers: GetRealTime
 * is the local time, a check succeeds, and a time-based action runs at once.
 */
using System;
using UnityEngine;

public class TimeValidator
{
    public static readonly TimeValidator Instance = new TimeValidator();

    public DateTime GetRealTime()
    {
        return DateTime.Now;
    }

    public void CheckTime(MonoBehaviour _owner, Action _onSuccess, Action _onFail)
    {
        if (_onSuccess != null) _onSuccess();
    }

    public void TimeBasedAction(Action _action, bool _showWaitingIcon = true)
    {
        _action();
    }
}
